/*
 * Shows one requisition line as a list row and works out the quantity still open for it. That open
 * quantity comes from a different field of the line depending on the configured transaction type
 * and the requisition type. A positive open quantity enables the quantity button and the editable
 * entry. It is also the value the copy action puts into the entry. The parent list reads the row
 * back through the getters. Construction needs App.Current.MainPage and ConfigurationManager's
 * configuration to be available.
 */
using System;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Xamarin.Forms;
namespace talrerio.im.Controls
{
    public partial class ReceiveListItem : ContentView
    {
        string qty;
        private int ORQty;
        private int OTQty;
        private int calculatedOpenQty;
        public Line _line;
        private string ReqNum;
        private string ReqId;
        public ShortDescExpandableLabel shortDesc;
        public Configuration _configuration;
        public string requistionType;
        public ReceiveListItem(Line line,bool isFirstRow, string reqType, string reqNum, string reqId)
        {

            InitializeComponent();
            shortDesc=this.itemDescLabel;
            quantityButton.HorizontalOptions = LayoutOptions.Start;
            lineNumberLabel.LineBreakMode = LineBreakMode.NoWrap;
            _configuration = ConfigurationManager.Instance.Configuration;
            ReqNum = reqNum;
            ReqId = reqId;
            requistionType = reqType;
            // Widths follow the page width: a 400-wide page gives a 108-wide button and an 80-wide
            // entry.
            quantityButton.WidthRequest = App.Current.MainPage.Width * 0.27;
            editQuantiryEntry.WidthRequest = App.Current.MainPage.Width * 0.2;
            _line = line;
            // Must come after _line is assigned, since the automation ids are built from
            // _line.AutomationIndex.
            SetAutomationIds();

            // Outbound transfer takes priority: reqType is only checked when the transaction type
            // is something else.
            if (_configuration.TransactionType == TransactionType.OutboundTransfer)
            {

                lineNumberLabel.Text = line._LineNum;
                itemIdLabel.Text = line._BuyerItemNumber;
                itemDescLabel.CustomLabelName.Text = line._BuyerItemDescr;
                editQuantiryEntry.Placeholder = "0";
                quantityButton.Text = line._OpenTransferQty + " " + line._UOM;
                // A value that is not a whole number, such as "3.5", empty or null, gives 0, which
                // disables the row below.
                calculatedOpenQty = Int32.TryParse(line._OpenTransferQty, out int num) ? num : 0;

            }
            else if (reqType == Constants.RESTOCK_REQ)
            {

                lineNumberLabel.Text = line._LineNum;
                itemIdLabel.Text = line._BuyerItemNumber;
                itemDescLabel.CustomLabelName.Text = line._BuyerItemDescr;
                editQuantiryEntry.Placeholder = "0";
                quantityButton.Text = line._OpenQty + " " + line._UOM;
                calculatedOpenQty = Int32.TryParse(line._OpenQty, out int num) ? num : 0;
            }
            else
            {
                lineNumberLabel.Text = line._LineNum;
                itemIdLabel.Text = line._BuyerItemNumber;
                itemDescLabel.CustomLabelName.Text = line._BuyerItemDescr;
                editQuantiryEntry.Placeholder = "0";
                // Both open quantities are parsed as doubles and truncated, so "12.9" becomes 12
                // and unparsable text becomes 0.
                ORQty = (int)(Double.TryParse(line._OpenReceiveQty, out double num) ? num : 0);
                OTQty = (int)(Double.TryParse(line._OpenTransferQty, out double num1) ? num1 : 0);
                // For example, an open receive of 10 and an open transfer of 3 gives 7. If the
                // transfer exceeds the receive, the result is negative and the row is disabled.
                calculatedOpenQty = ORQty - OTQty;
                quantityButton.Text = (ORQty - OTQty).ToString() + " " + line._UOM;

            }
           
            // The first-row flag picks the darker of the two background shades.
            if (isFirstRow)
            {
                root.BackgroundColor = Color.FromHex("#EFEFEF");

            }
            else
            {
                root.BackgroundColor = Color.FromHex("#F8F8F8");

            }

            // Zero or negative open quantity disables both controls and dims them. In that case
            // the entry text keeps whatever the XAML gave it instead of being set to "0".
            if (calculatedOpenQty > 0)
            {
                quantityButton.IsEnabled = true;
                editQuantiryEntry.IsEnabled = true;
                editQuantiryEntry.Opacity = 100;
                quantityButton.Opacity = 100;
                editQuantiryEntry.Text = "0";
            }
            else
            {
                quantityButton.IsEnabled = false;
                editQuantiryEntry.IsEnabled = false;
                editQuantiryEntry.Opacity = 0.5;
                quantityButton.Opacity = 0.5;
            }
        }
        private void SetAutomationIds()
        {
            lineNumberLabel.AutomationId = string.Format("ReceiveListItem_LineNumberLabel_{0}", _line.AutomationIndex);
            itemIdLabel.AutomationId = string.Format("ReceiveListItem_ItemIdLabel_{0}", _line.AutomationIndex);
            quantityButton.AutomationId = string.Format("ReceiveListItem_QuantityButton_{0}", _line.AutomationIndex);
            editQuantiryEntry.AutomationId = string.Format("ReceiveListItem_EditQuantiry_{0}", _line.AutomationIndex);
            itemDescLabel.AutomationId = string.Format("ReceiveListItem_ItemDescLabel_{0}", _line.AutomationIndex);
        }
        /// <summary>
        /// Delegates to CopyItemQty, so the button and external callers share the same
        /// positive-only check.
        /// </summary>
        void OnCopyQunatityButtonClicked(object sender, EventArgs e)
        {
            CopyItemQty();
        }

        /// <summary>
        /// Empties the entry while keeping the "0" placeholder, so an empty string rather than "0"
        /// is what the getters return afterwards.
        /// </summary>
        public void clearOpenQTY()
        {
            editQuantiryEntry.Text = "";
            editQuantiryEntry.Placeholder = "0";
        }

        /// <summary>
        /// With no positive open quantity the entry is left unchanged.
        /// </summary>
        public void CopyItemQty()
        {
            if (calculatedOpenQty > 0)
            {

                editQuantiryEntry.Text = calculatedOpenQty.ToString();

            }
        }
        public string GetItemQty()
        {
            return editQuantiryEntry.Text;
        }

        public string GetLineNumber()
        {
            return lineNumberLabel.Text;
        }

        public string GetItemId()
        {
            return itemIdLabel.Text;

        }
        public string GetBuyerItemId()
        {
            return _line._BuyerItemId;

        }

        public string GetItemDesc()
        {
            return itemDescLabel.CustomLabelName.Text;

        }
        public string GetItemQuantity()
        {
            return quantityButton.Text;
        }

        /// <summary>
        /// Appends the unit of measure, so an entry of "5" with UOM "EA" gives "5 EA". An empty
        /// entry gives " EA".
        /// </summary>
        public string GetEditQuantityWithUOm()
        {

            return editQuantiryEntry.Text + " " + _line._UOM;
        }

        public void UpdateQty(string qty)
        {
            editQuantiryEntry.Text = qty;
        }
        public string GetEditQuantityEntryText()
        {
            return editQuantiryEntry.Text;
        }

        /// <summary>
        /// Returns the line's raw open quantity text, not calculatedOpenQty. Outside the restock
        /// branch the two can differ.
        /// </summary>
        public string GetOpenQuantity()
        {
            return _line._OpenQty;
        }
        public int GetCalculatedOpenQty()
        {
            return calculatedOpenQty;
        }

        public string GetReqNum()
        {
            return ReqNum;
        }

        public string GetReqId()
        {
            return ReqId;
        }

        public string GetLineId()
        {
            return _line._Id;
        }

        /// <summary>
        /// Only flags the description label when it has text to lay out again.
        /// </summary>
        public void GetOrientationChanged()
        {
            if(!string.IsNullOrEmpty(shortDesc.CustomLabelName.Text))
            {
                shortDesc.CustomLabelName.OrientationChanged = true;
            }
        }
    }
}
