/*
 * Drives a status panel shown while a scanned item or requisition is processed, switching the
 * header title, status label, item and quantity lines, spinner and success image by the configured
 * transaction type and by batch mode. Callers move it through states: ItemIdentifying starts the
 * spinner while an item is looked up, ItemIssuing shows what is being submitted, and
 * ProcessBatchAdditionSuccess or ProcessTransactionResult ends the cycle by stopping the spinner
 * and playing a sound. The header's title label and left button are fetched once in the
 * constructor and shared by every state method. A successful receive or transfer result lists the
 * lines with a positive entered quantity and starts UpdateReqLinesToDatabase, which writes
 * adjusted open quantities and on-hand changes to the local store.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using talrerio.im.Entity;
using QuasaLio;
using Xamarin.Forms.Xaml;
using talrerio.im.Utility;
using System.Threading.Tasks;
using talrerio.im.Helpers;
using Plugin.Settings;
using talrerio.im.DM;
using talrerio.im;
using Plugin.Multilingual;
using Newtonsoft.Json;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Sync.DAL;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickScanView
    {
        /// <summary>
        /// Read once in the constructor. Its TransactionType picks the texts in every state method,
        /// and its DefaultLocation picks the inventory location in UpdateReqLinesToDatabase.
        /// </summary>
        private Configuration configuration;
        private talrerio.im.Utility.Common common = new talrerio.im.Utility.Common();
        /// <summary>
        /// Header controls kept as fields so each state method writes to the same instances instead
        /// of asking the header again.
        /// </summary>
        private Label titleLabel;
        private Button leftButton;
        /// <summary>
        /// The handler currently attached to leftButton. ProcessTransactionResult detaches it
        /// before attaching a new one; without this, each result that passes a handler would add
        /// another, and one tap would run all of them.
        /// </summary>
        private EventHandler leftClickedHandler;
        /// <summary>
        /// Span size for most formatted lines. Some success spans in ProcessTransactionResult use
        /// 20 instead.
        /// </summary>
        private int fontSize = 16;

		public QuickScanView()
		{
            InitializeComponent();
            configuration = ConfigurationManager.Instance.Configuration;
            var device = DependencyService.Get<IMPDeviceInfo>();
            // The location picker stays disabled for the life of this view; updateLocationPicker
            // refreshes its content but never enables it again.
            pageHeader.GetLocationPicker().IsEnabled = false;
            pageHeader.GetAppHeader().HeaderSetter("", null, null, null, false, false, true);
            // Fetched after HeaderSetter has run, and kept for the state methods below.
            titleLabel = pageHeader.GetAppHeader().GetTitleLabel();
            leftButton = pageHeader.GetAppHeader().GetLeftButton();
        }

		private async void OnSettingsButtonClicked(object sender, EventArgs args)
		{
        }

		private async void OnLogoutButtonClicked(object sender, EventArgs args)
		{
        }

        /// <summary>
        /// Passes through the header's internet-error layout; nothing in this view changes that
        /// layout itself.
        /// </summary>
        public StackLayout getInternetErrorLayout()
        {
            return pageHeader.GetAppHeader().getInternetErrorLayout();
        }

        /// <summary>
        /// First state of a scan cycle: shows the identifying message with the scanned id and
        /// starts the spinner. Types without their own title branch, such as Destock and
        /// CreateTransfer, fall to the issuing title.
        /// </summary>
        public void ItemIdentifying(string itemId)
        {
            // Hides the action left over from a previous result. Its handler stays attached until
            // the next ProcessTransactionResult call swaps it.
            leftButton.IsVisible = false;
            if (configuration.TransactionType == TransactionType.Issue)
            {
                titleLabel.Text = AppResources.IssuingLabel;
            }
            else if (configuration.TransactionType == TransactionType.Return)
            {
                titleLabel.Text = AppResources.ReturningLabel;
            }
            else if (configuration.TransactionType == TransactionType.CycleCount)
            {
                titleLabel.Text = AppResources.GetDetailsTitle;
            }
            else if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                titleLabel.Text = AppResources.GetDetailsTitle;
            }
            else if (configuration.TransactionType == TransactionType.Receive)
            {
                titleLabel.Text = AppResources.ReceiveTitle;
            }
            else if (configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                titleLabel.Text = AppResources.TransferRequisitionLabel;
            }
            else if (configuration.TransactionType == TransactionType.SupplementalRestock)
            {
                titleLabel.Text = AppResources.RestockTitle;
            }
            else
            {
                titleLabel.Text = AppResources.IssuingLabel;
            }
            // The status line is set back to large, bold and gray because the failure path of
            // ProcessTransactionResult shrinks it to fontSize and removes bold.
            issuingLabel.FontSize = 25;
            issuingLabel.FontAttributes = FontAttributes.Bold;
            issuingLabel.TextColor = Constants.GrayColor;
            issuingLabel.Text = AppResources.IdentifyingLabel;
            var itemNamefs = new FormattedString();
            itemNamefs.Spans.Add(new Span { Text = AppResources.ItemNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
            // itemId must not be null here, because Trim is called on it directly; the failure
            // path of ProcessTransactionResult uses ?.Trim instead.
            itemNamefs.Spans.Add(new Span { Text = itemId.Trim(), FontAttributes = FontAttributes.None, FontSize = fontSize });
            itemNameLabel.FormattedText = itemNamefs;
            itemNameLabel.IsVisible = true;
            itemNameLabel.IsVisible = true;
            // Puts the panel in its in-progress look: no quantity, no error, spinner running and
            // success image hidden.
            quantityLabel.IsVisible = false;
            errorLabel.IsVisible = false;
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;
            successImageView.IsVisible = false;

        }

        /// <summary>
        /// Second state: shows what is being submitted. In batch mode, Issue and Return put the
        /// quantity after an items-to-be label on the item-name line, and the quantity line ends
        /// hidden. Outside batch mode, the item-name line shows itemId and the quantity line shows
        /// quantity.
        /// </summary>
        public void ItemIssuing(string itemId, string quantity)
        {
            issuingLabel.TextColor = Constants.GrayColor;
            issuingLabel.FontSize = 25;
            issuingLabel.FontAttributes = FontAttributes.Bold;
            // The Issue and Return branches do not set itemNameLabel visibility, so the line keeps
            // whatever the previous state left it as, which is visible after ItemIdentifying.
            if (configuration.TransactionType == TransactionType.Issue)
            {
                if ((Settings.BatchMode))
                {
                    titleLabel.Text = AppResources.IssuingLabel;
                    issuingLabel.Text = AppResources.IssuingLabel;
                    quantityLabel.IsVisible = true;
                    var qfs = new FormattedString();
                    qfs.Spans.Add(new Span { Text = AppResources.IssueQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
                    // In the batch Issue case, the quantity span uses size 20 rather than
                    // fontSize.
                    qfs.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = 20 });
                    quantityLabel.FormattedText = qfs;
                    quantityLabel.IsVisible = false;
                    var istobeissued = new FormattedString();
                    istobeissued.Spans.Add(new Span { Text = AppResources.ItemsToBeIssued, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
                    istobeissued.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    itemNameLabel.FormattedText = istobeissued;
                }
                else
                {
                    titleLabel.Text = AppResources.IssuingLabel;
                    issuingLabel.Text = AppResources.IssuingLabel;
                    quantityLabel.IsVisible = true;
                    var qfs = new FormattedString();
                    qfs.Spans.Add(new Span { Text = AppResources.IssueQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    qfs.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    quantityLabel.FormattedText = qfs;
                    var itemNamefs = new FormattedString();
                    itemNamefs.Spans.Add(new Span { Text = AppResources.ItemNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    itemNamefs.Spans.Add(new Span { Text = itemId, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    itemNameLabel.FormattedText = itemNamefs;
                }
            }
            else if (configuration.TransactionType == TransactionType.Return)
            {
                if ((Settings.BatchMode))
                {
                    titleLabel.Text = AppResources.ReturningLabel;
                    issuingLabel.Text = AppResources.ReturningLabel;
                    quantityLabel.IsVisible = true;
                    var qfs = new FormattedString();
                    qfs.Spans.Add(new Span { Text = AppResources.ReturnQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    qfs.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    quantityLabel.FormattedText = qfs;
                    quantityLabel.IsVisible = false;
                    var istobeissued = new FormattedString();
                    istobeissued.Spans.Add(new Span { Text = AppResources.ItemsToBeRetruned, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
                    istobeissued.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    itemNameLabel.FormattedText = istobeissued;
                }
                else
                {
                    titleLabel.Text = AppResources.ReturningLabel;
                    issuingLabel.Text = AppResources.ReturningLabel;
                    quantityLabel.IsVisible = true;
                    var qfs = new FormattedString();
                    qfs.Spans.Add(new Span { Text = AppResources.ReturnQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    qfs.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    quantityLabel.FormattedText = qfs;
                    var itemNamefs = new FormattedString();
                    itemNamefs.Spans.Add(new Span { Text = AppResources.ItemNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    itemNamefs.Spans.Add(new Span { Text = itemId, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    itemNameLabel.FormattedText = itemNamefs;
                }
            }
            else if (configuration.TransactionType == TransactionType.CycleCount)
            {
                // CycleCount, Destock and SupplementalRestock hide both detail lines; only the
                // title and status text change.
                titleLabel.Text = AppResources.CycleCountTitle;
                issuingLabel.Text = AppResources.CycleCountTitle;
                quantityLabel.IsVisible = false;
                itemNameLabel.IsVisible = false;
            }
            else if (configuration.TransactionType == TransactionType.Destock)
            {
                titleLabel.Text = AppResources.DestockTitle;
                issuingLabel.Text = AppResources.Destocking;
                quantityLabel.IsVisible = false;
                itemNameLabel.IsVisible = false;
            }
            else if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                // One FormattedString serves both modes and ends on the quantity line, which is
                // always made visible. Batch mode shows the items-to-be-replenished count, and
                // single mode shows the replenish quantity.
                FormattedString qfs = new FormattedString();
                if ((Settings.BatchMode))
                {
                    titleLabel.Text = AppResources.IssueRepLabel;
                    issuingLabel.Text = AppResources.CreatingRestocks;
                    qfs.Spans.Add(new Span { Text = AppResources.ItemsToBeReplenished, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    qfs.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                    itemNameLabel.IsVisible = false;
                }
                else
                {
                    titleLabel.Text = AppResources.Replenishing;
                    issuingLabel.Text = AppResources.Replenishing;
                    // Single replenishment writes the item name as plain text made of the label
                    // followed by itemId, not as bold and plain spans.
                    itemNameLabel.Text = AppResources.ItemNameLabel + itemId;
                    qfs.Spans.Add(new Span { Text = AppResources.ReplenishQtyLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    qfs.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                }
                quantityLabel.FormattedText = qfs;
                quantityLabel.IsVisible = true;
            }
            else if (configuration.TransactionType == TransactionType.Receive)
            {
                // For Receive and OutboundTransfer, itemId is shown after the requisition-name
                // label rather than the item-name label.
                titleLabel.Text = AppResources.ReceiveTitle;
                issuingLabel.Text = AppResources.Receiving;
                quantityLabel.IsVisible = false;
                itemNameLabel.IsVisible = true;
                FormattedString qfs;
                qfs = new FormattedString();
                qfs.Spans.Add(new Span { Text = AppResources.RequisitionNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                qfs.Spans.Add(new Span { Text = itemId, FontAttributes = FontAttributes.None, FontSize = fontSize });
                itemNameLabel.FormattedText = qfs;
            }
            else if (configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                titleLabel.Text = AppResources.TransferRequisitionLabel;
                issuingLabel.Text = AppResources.Transferring;
                quantityLabel.IsVisible = false;
                itemNameLabel.IsVisible = true;
                FormattedString qfs;
                qfs = new FormattedString();
                qfs.Spans.Add(new Span { Text = AppResources.RequisitionNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
                qfs.Spans.Add(new Span { Text = itemId, FontAttributes = FontAttributes.None, FontSize = fontSize });
                itemNameLabel.FormattedText = qfs;
            }
            else if (configuration.TransactionType == TransactionType.CreateTransfer)
            {
                // This branch sets no title, so the title stays as the previous state set it;
                // ItemIdentifying sets the issuing title for this type.
                FormattedString qfs;
                qfs = new FormattedString();
                issuingLabel.Text = AppResources.CreatingRequisitions;
                quantityLabel.IsVisible = false;
                itemNameLabel.IsVisible = false;
                qfs.Spans.Add(new Span { Text = AppResources.ItemsToBeTransfered, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                qfs.Spans.Add(new Span { Text = quantity, FontAttributes = FontAttributes.None, FontSize = fontSize });
                itemNameLabel.IsVisible = false;
            }
            else if (configuration.TransactionType == TransactionType.SupplementalRestock)
            {
                titleLabel.Text = AppResources.RestockTitle;
                issuingLabel.Text = AppResources.Restocking;
                quantityLabel.IsVisible = false;
                itemNameLabel.IsVisible = false;
            }
            else
            {
                titleLabel.Text = AppResources.IssuingLabel;
                issuingLabel.Text = AppResources.IssuingLabel;
                quantityLabel.IsVisible = true;
                var qfs = new FormattedString();
                qfs.Spans.Add(new Span { Text = AppResources.IssueQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
                qfs.Spans.Add(new Span { Text = 1.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize });
                quantityLabel.FormattedText = qfs;
                var itemNamefs = new FormattedString();
                itemNamefs.Spans.Add(new Span { Text = AppResources.ItemNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
                itemNamefs.Spans.Add(new Span { Text = itemId, FontAttributes = FontAttributes.None, FontSize = fontSize });
                itemNameLabel.FormattedText = itemNamefs;
            }
            // Every branch ends in the same in-progress look as ItemIdentifying: error hidden,
            // spinner running, success image hidden.
            errorLabel.IsVisible = false;
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;
            successImageView.IsVisible = false;
        }

        /// <summary>
        /// Confirms that an item was added to a batch rather than submitted. Only Issue, Return and
        /// FreeIssueReplenishment set texts. Other types keep the texts of the previous state and
        /// only get the green color, stopped spinner and success image. With the default quantity
        /// of 0, the quantity line shows "0".
        /// </summary>
        public void ProcessBatchAdditionSuccess(string itemId, int quantity = 0)
        {
            if (configuration.TransactionType == TransactionType.Issue)
            {
                titleLabel.Text = AppResources.IssuingLabel;
                issuingLabel.Text = AppResources.AddedToBatchMsg;
                itemNameLabel.Text = AppResources.ItemNameLabel + itemId;
                itemNameLabel.IsVisible = true;
                var qfs = new FormattedString();
                qfs.Spans.Add(new Span { Text = AppResources.QuantityIssued, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                qfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize});
                quantityLabel.FormattedText = qfs;
                quantityLabel.IsVisible = true;
            }
            else if (configuration.TransactionType == TransactionType.Return)
            {
                titleLabel.Text = AppResources.ReturningLabel;
                issuingLabel.Text = AppResources.AddedToBatchMsg;
                itemNameLabel.Text = AppResources.ItemNameLabel + itemId;
                itemNameLabel.IsVisible = true;
                var qfs = new FormattedString();
                qfs.Spans.Add(new Span { Text = AppResources.QuantityReturned, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                qfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize });
                quantityLabel.FormattedText = qfs;
                quantityLabel.IsVisible = true;
            }
            else if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                // Replenishment additions reuse the issuing title, not a replenishment title.
                titleLabel.Text = AppResources.IssuingLabel;
                issuingLabel.Text = AppResources.AddedToBatchMsg;
                itemNameLabel.Text = AppResources.ItemNameLabel + itemId;
                itemNameLabel.IsVisible = true;
                var qfs = new FormattedString();
                qfs.Spans.Add(new Span { Text = AppResources.QtyReplenished, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                qfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize});
                quantityLabel.FormattedText = qfs;
                quantityLabel.IsVisible = true;
            }

            // Runs for every transaction type, including those without a branch above.
            issuingLabel.TextColor = Constants.GreenColor;
            errorLabel.IsVisible = false;
            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;
            successImageView.IsVisible = true;
            successImageView.Source = "success.png";
            // The notify sound marks success. The failure path of ProcessTransactionResult plays
            // the error sound instead.
            AudioManager.Instance.Notify();
        }

        /// <summary>
        /// Final state of a cycle. On success it shows the result texts and the success image. On
        /// failure it shows errorDisc on the status line and error on the error line. For a
        /// successful Receive, OutboundTransfer or CreateTransfer, _receiveItemList must not be
        /// null, because the loop below goes through it directly. isBatchSubmit is read only on
        /// failure in batch mode.
        /// </summary>
        public void ProcessTransactionResult(string itemId = null, bool isSuccess = true, string error = null, string errorDisc = null, EventHandler leftEvent = null , int quantity=0, List<ReceiveListItem> _receiveItemList = null, bool isBatchSubmit = true)
        {
            // Detach first and then attach, so at most one handler is wired. For example, two
            // results that each pass a handler leave only the second one on the button.
            leftButton.IsVisible = leftEvent != null;
            if (leftClickedHandler != null)
            {
                leftButton.Clicked -= leftClickedHandler;
                leftClickedHandler = null;
            }
            if (leftEvent != null)
            {
                leftButton.IsVisible = true;
                leftButton.Clicked += leftEvent;
                leftClickedHandler = leftEvent;
            }
            // Titleの設定
            if (configuration.TransactionType == TransactionType.Issue)
            {
                titleLabel.Text = AppResources.IssuingLabel+AppResources.ItemLabel;
            }
            else if (configuration.TransactionType == TransactionType.Return)
            {
                titleLabel.Text = AppResources.ReturningLabel + AppResources.ItemLabel;
            }
            else if (configuration.TransactionType == TransactionType.CycleCount)
            {
                titleLabel.Text = AppResources.CycleCountTitle;
            }
            else if (configuration.TransactionType == TransactionType.Destock)
            {
                titleLabel.Text = AppResources.DestockTitle;
            }
            else if (configuration.TransactionType == TransactionType.Receive)
            {
                titleLabel.Text = AppResources.ReceiveTitle;
            }
            else if (configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                titleLabel.Text = AppResources.TransferRequisitionLabel;
            }
            else if (configuration.TransactionType == TransactionType.CreateTransfer)
            {
                titleLabel.Text = AppResources.CreateTransfers;
            }
            else if (configuration.TransactionType == TransactionType.SupplementalRestock)
            {
                titleLabel.Text = AppResources.RestockTitle;
            }
            else if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                titleLabel.Text = AppResources.Replenishing;
            }
            else
            {
                titleLabel.Text = AppResources.IssuingLabel + AppResources.ItemLabel;
            }

            // 成功時と失敗時の処理を分ける
            if (isSuccess)
            {
                // Outside batch mode only the quantity line changes, and the item-name line keeps
                // what ItemIssuing put there. In batch mode, the item-name line shows the
                // items-issued count instead.
                if (configuration.TransactionType == TransactionType.Issue)
                {
                    issuingLabel.Text = AppResources.IssuedLabel;
                    if ((Settings.BatchMode))
                    {
                        titleLabel.Text = AppResources.IssuingLabel;
                        issuingLabel.Text = AppResources.IssuedLabel;
                        quantityLabel.IsVisible = true;
                        var qfs = new FormattedString();
                        qfs.Spans.Add(new Span { Text = AppResources.IssueQuantityLabel, FontAttributes = FontAttributes.Bold ,
                            FontSize = 20 });
                        qfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = 20 });
                        quantityLabel.FormattedText = qfs;
                        quantityLabel.IsVisible = false;
                        var itbissued = new FormattedString();
                        itbissued.Spans.Add(new Span { Text = AppResources.ItemsIssued, FontAttributes = FontAttributes.Bold, FontSize = 20 });
                        itbissued.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = 20 });
                        itemNameLabel.FormattedText = itbissued;
                    }
                    else
                    {
                        var qfs = new FormattedString();
                        qfs.Spans.Add(new Span { Text = AppResources.IssueQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = 20 });
                        qfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = 20 });
                        quantityLabel.FormattedText = qfs;
                        quantityLabel.IsVisible = true;
                    }

                }
                else if (configuration.TransactionType == TransactionType.Return)
                {
                    issuingLabel.Text = AppResources.ReturnedLabel;
                    if ((Settings.BatchMode))
                    {
                        titleLabel.Text = AppResources.ReturningLabel;
                        issuingLabel.Text = AppResources.ReturnedLabel;
                        quantityLabel.IsVisible = true;
                        var qfs = new FormattedString();
                        qfs.Spans.Add(new Span { Text = AppResources.ReturnQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                        qfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize });
                        quantityLabel.FormattedText = qfs;
                        quantityLabel.IsVisible = false;
                        var itbissued = new FormattedString();
                        itbissued.Spans.Add(new Span { Text = AppResources.ItemsReturned, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                        itbissued.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize });
                        itemNameLabel.FormattedText = itbissued;
                    }
                    else
                    {
                        var qfs = new FormattedString();
                        qfs.Spans.Add(new Span { Text = AppResources.ReturnQuantityLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                        qfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize });
                        quantityLabel.FormattedText = qfs;
                        quantityLabel.IsVisible = true;
                    }
                }
                else if (configuration.TransactionType == TransactionType.CycleCount)
                {
                    issuingLabel.Text = AppResources.CycleCountSuccessful;
                }
                else if (configuration.TransactionType == TransactionType.Destock)
                {
                    issuingLabel.Text = AppResources.DestockSuccessful;
                }
                else if (configuration.TransactionType == TransactionType.Receive || configuration.TransactionType == TransactionType.OutboundTransfer || configuration.TransactionType == TransactionType.CreateTransfer)
                {
                    if (configuration.TransactionType == TransactionType.OutboundTransfer)
                    {
                        issuingLabel.Text = AppResources.TransferSuccessful;
                        titleLabel.Text = AppResources.TransferRequisitionLabel;
                    }
                    else if (configuration.TransactionType == TransactionType.CreateTransfer)
                    {
                        // The created requisition's id goes into the message between the label and
                        // the success text, with one space on each side.
                        issuingLabel.Text = AppResources.TransferRequisitionLabel + " " + itemId + " " + AppResources.CreatedSuccessfully;
                        titleLabel.Text = AppResources.TransferRequisitionLabel;
                    }
                    else
                    {
                        issuingLabel.Text = AppResources.ReceiveSuccessful;
                    }
                    // count grows only for shown lines, so automation ids run without gaps. For
                    // example, entries "2", "", "0" and "5" produce ItemDescriptionText_1 and
                    // ItemDescriptionText_2.
                    int count = 0;
                    foreach (var _item in _receiveItemList)
                    {
                        int result = 0;
                        // An empty entry or a non-integer entry such as "1.5" fails TryParse, and
                        // zero fails the positive check, so these lines get no label.
                        if (int.TryParse(_item.GetEditQuantityEntryText(), out result) && result > 0)
                        {
                            count++;
                            var itemIdfs = new FormattedString();
                            itemIdfs.Spans.Add(new Span { Text = _item.GetItemId(), FontAttributes = FontAttributes.None, FontSize = fontSize });
                            // The row reads: item id, then in italics a space, the description, "
                            // -> " and the entered quantity with its unit.
                            itemIdfs.Spans.Add(new Span { Text = " " + _item.GetItemDesc() + " -> " + _item.GetEditQuantityWithUOm(), FontAttributes = FontAttributes.Italic, FontSize = fontSize});
                            var _itemLabel = new Label
                            {
                                FormattedText = itemIdfs,
                                TextColor = Color.Black,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                AutomationId = string.Format("ItemDescriptionText_{0}", count),
                            };
                            // Labels are appended to itemDescriptionParent; this method never
                            // removes children from it.
                            itemDescriptionParent.Children.Add(_itemLabel);
                        }
                    }
                    // It receives the whole list, not only the lines shown, and applies the same
                    // positive-quantity filter itself. It is async void, so this method goes on at
                    // its first await, and its exceptions do not come back here.
                    UpdateReqLinesToDatabase(_receiveItemList);
                }
                else if (configuration.TransactionType == TransactionType.SupplementalRestock)
                {
                    issuingLabel.Text = AppResources.RestockSuccessful;
                }
                else if (configuration.TransactionType == TransactionType.FreeIssueReplenishment)
                {
                    // In batch mode the item-name line is hidden and the title switches to the
                    // replenishment-issue label; in single mode only the title and status texts
                    // change.
                    if ((Settings.BatchMode))
                    {
                        var itemIdfs = new FormattedString();
                        titleLabel.Text = AppResources.IssueRepLabel;
                        issuingLabel.Text = AppResources.RestockCreated;
                        itemIdfs.Spans.Add(new Span { Text = AppResources.ItemsToBeReplenished, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                        itemIdfs.Spans.Add(new Span { Text = quantity.ToString(), FontAttributes = FontAttributes.None, FontSize = fontSize});
                        itemNameLabel.IsVisible = false;
                    }
                    else
                    {
                        issuingLabel.Text = AppResources.RestockCreated;
                        titleLabel.Text = AppResources.Replenishing;
                    }
                }
                else
                {
                    issuingLabel.Text = AppResources.IssuedLabel;
                    titleLabel.Text = AppResources.IssuingLabel+AppResources.ItemLabel;
                }

                // Shared success tail for all types: green status, no error, spinner stopped,
                // success image shown and notify sound played.
                issuingLabel.TextColor = Constants.GreenColor;
                errorLabel.IsVisible = false;
                activityIndicator.IsVisible = false;
                activityIndicator.IsRunning = false;
                successImageView.IsVisible = true;
                successImageView.Source = "success.png";
                AudioManager.Instance.Notify();
            }
            else
            {
                // The status line stays hidden while it is rebuilt. It is shown again together
                // with the error line at the end of this branch.
                issuingLabel.TextColor = Constants.GrayColor;
                issuingLabel.IsVisible = false;
                errorLabel.IsVisible = false;
                // Issue and Return prefix errorDisc with a bold black message label; every other
                // type shows errorDisc as plain text.
                switch (configuration.TransactionType)
                {
                    case TransactionType.Issue:
                    case TransactionType.Return:
                        var messagefs = new FormattedString();
                        messagefs.Spans.Add(new Span { Text = AppResources.MessageLabel, TextColor = Color.Black, FontAttributes = FontAttributes.Bold, FontSize = fontSize});
                        messagefs.Spans.Add(new Span { Text = errorDisc, FontAttributes = FontAttributes.None, FontSize = fontSize });
                        issuingLabel.FormattedText = messagefs;
                        break;
                    case TransactionType.Receive:
                    case TransactionType.OutboundTransfer:
                    case TransactionType.Destock:
                    case TransactionType.SupplementalRestock:
                    case TransactionType.CycleCount:
                        issuingLabel.Text = errorDisc;
                        break;
                    case TransactionType.FreeIssueReplenishment:
                        issuingLabel.Text = errorDisc;
                        break;
                    default:
                        issuingLabel.Text = errorDisc;
                        break;
                }
                // Smaller, non-bold status text for the error message. ItemIdentifying and
                // ItemIssuing set it back to 25 and bold.
                issuingLabel.FontSize = fontSize;
                issuingLabel.FontAttributes = FontAttributes.None;
                quantityLabel.IsVisible = false;
                var itemNamefs = new FormattedString();
                if (configuration.TransactionType == TransactionType.Receive || configuration.TransactionType == TransactionType.OutboundTransfer)
                {
                    itemNamefs.Spans.Add(new Span { Text = AppResources.RequisitionNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    // With a null itemId, ?.Trim gives a null span text instead of throwing.
                    itemNamefs.Spans.Add(new Span { Text = itemId?.Trim(), FontAttributes = FontAttributes.None, FontSize = fontSize});
                    itemNameLabel.IsVisible = true;
                }
                else if ((Settings.BatchMode))
                {
                    itemNamefs.Spans.Add(new Span { Text = AppResources.ItemNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    itemNamefs.Spans.Add(new Span { Text = itemId?.Trim(), FontAttributes = FontAttributes.None, FontSize = fontSize});
                    if (isBatchSubmit)
                    {
                        itemNameLabel.IsVisible = true;
                    }
                    else
                    {
                        itemNameLabel.IsVisible = false;
                    }
                }
                else
                {
                    itemNameLabel.IsVisible = true;
                    itemNamefs.Spans.Add(new Span { Text = AppResources.ItemNameLabel, FontAttributes = FontAttributes.Bold, FontSize = fontSize });
                    itemNamefs.Spans.Add(new Span { Text = itemId?.Trim(), FontAttributes = FontAttributes.None, FontSize = fontSize });
                }
                // Sets the final visibility of the item-name line: shown only when itemId is
                // non-null and non-empty, replacing what the branches above set.
                if (!(string.IsNullOrEmpty(itemId)))
                {
                    itemNameLabel.IsVisible = true;
                }
                else
                {
                    itemNameLabel.IsVisible = false;
                }
                itemNameLabel.FormattedText = itemNamefs;
                // The error sound marks failure, unlike the notify sound on the success path.
                AudioManager.Instance.PlayError();
                Task.Delay(10);
                activityIndicator.IsVisible = false;
                activityIndicator.IsRunning = false;
                // The short error goes to errorLabel, and the longer errorDisc is already on the
                // status line; both lines become visible last.
                errorLabel.Text = error;
                Task.Delay(10);
                errorLabel.IsVisible = true;
                issuingLabel.IsVisible = true;

            }
        }

        /// <summary>
        /// Builds one Line per item with a positive entered quantity, computes its new open
        /// quantity by requisition type, and updates local on-hand for that item. All lines are
        /// then saved in one call. reqNum, reqId and reqState are overwritten on every pass,
        /// including skipped items, so the save uses the values of the last item in the list. With
        /// an empty list it still saves, with no lines.
        /// </summary>
        private async void UpdateReqLinesToDatabase(List<ReceiveListItem> receiveListItems)
        {
            string reqNum = string.Empty;
            string reqId = string.Empty;
            string reqState = string.Empty;
            QuasaLio.BusinessLayer.Entity.DeltaEntities.Supplier _receiveSupplier = null;
            Guid reqGuid = Guid.Empty;
            QuasaLio.BusinessLayer.Entity.DeltaEntities.RestockRequisition restockReq = null;
            // Collects only the lines that pass the positive-quantity check; it is handed to
            // SaveRequistionLines after the loop.
            Lines Lines = new Lines();
            Lines.Line = new List<Line>();
            foreach (ReceiveListItem _item in receiveListItems)
            {
                Line line = new Line();
                string strEditQty = _item.GetEditQuantityEntryText();
                int EditQty = 0;
                reqNum = _item.GetReqNum();
                reqId = _item.GetReqId();
                reqState = _item.requistionType;
                // Items whose entry fails to parse or is zero or less add no line and change no
                // on-hand quantity.
                if (int.TryParse(strEditQty, out EditQty) && EditQty > 0)
                {
                    // Line number, line id and buyer item id are copied so the saved line matches
                    // the existing requisition line.
                    line._LineNum = _item._line._LineNum;
                    line._Id = _item.GetLineId();
                    line._BuyerItemId = _item.GetBuyerItemId();
                    if (_item.requistionType == Constants.RESTOCK_REQ)
                    { 
                        // RestockReqの処理
                        line._OpenQty = string.Format("{0}", Convert.ToInt32(_item.GetOpenQuantity()) - EditQty);
                        // The requisition is looked up again only when the requisition id changes
                        // from the previous line. The supplier is looked up for each line's item.
                        // Guid.Parse throws if reqId is not a GUID.
                        if (reqGuid != Guid.Parse(reqId))
                        {
                            // Guid.Parse throws on a reqId that is not a GUID. Because the method
                            // is async void, that exception does not reach the caller.
                            reqGuid = Guid.Parse(reqId);
                            restockReq = await DataManager.Instance.RestockRequisitionRepository.Get(r => r.ID == reqGuid);
                        }
                        _receiveSupplier = null;
                        if (restockReq != null)
                        {
                            // The buyer item id must also parse as a GUID for the supplier lookup.
                            var _itemId = Guid.Parse(line._BuyerItemId);
                            _receiveSupplier = await talrerio.im.DM.DataManager.Instance.SupplierRepository.Get(r => r.SupplierCompanyID == restockReq.SupplierCompanyID
                                        && r.ItemID == _itemId && r.DeleteDate == null);
                        }
                        // Supplierを使ってPurChaseFactorの計算をする
                        double? _purChaseFactor = _receiveSupplier != null ? _receiveSupplier.PurchaseConversionFactor : 1;

                        // The open quantity left after receipt is converted by the purchase
                        // factor. For example, open 10, entered 4 and factor 2.5 give "6", then 6
                        // × 2.5 = 15.0, formatted with the current culture. With no supplier row,
                        // the factor is 1 and the values stay as they are. A supplier row with a
                        // null factor makes .Value throw.
                        line._OpenQty = Convert.ToString(
                           Convert.ToDecimal(line._OpenQty) * (decimal)_purChaseFactor.Value);
                        // The received quantity is scaled by the factor and the product is
                        // rounded to a whole number: 4 at 2.5 gives 10. This scaled value is what
                        // reaches the on-hand update below.
                        EditQty = Convert.ToInt32(EditQty * _purChaseFactor.Value);
                        // Restockリクの場合はQOHを変更する
                        await DataManager.Instance.UpdateItemQOHInLocalDB(_item._line._BuyerItemId, EditQty, _item.requistionType);
                    }
                    else if (_item.requistionType == Constants.TRANSFER_REQ)
                    {
                        // Transfer lines convert by the inventory's issue factor at the configured
                        // default location, not by a supplier factor.
                        var _itemGuid = Guid.Parse(_item._line._BuyerItemId);
                        var fromItemLocation = await DataManager.Instance.LocationRepository.Get(x => x.Mnemonic == configuration.DefaultLocation);

                        if (fromItemLocation != null)
                        {
                            var fromItemInventory = await DataManager.Instance.InventoryRepository.Get(x => x.InventoryLocationID == fromItemLocation.ID && x.ItemID == _itemGuid);
                            if (fromItemInventory != null)
                            {
                                double openReceiveQty;
                                // An open receive quantity that fails to parse counts as 0. Open
                                // "8", entered 3 and factor 2 give 10.
                                double.TryParse(_item._line._OpenReceiveQty, out openReceiveQty);
                                double offSetAmount = openReceiveQty - EditQty;
                                double? convFactor = fromItemInventory.IssueConversionFactor;
                                double? replenishReq = offSetAmount * convFactor;
                                // The new value is written back to the item's own line before it
                                // is copied below. When the location or inventory row is not
                                // found, the old value passes through unchanged.
                                _item._line._OpenReceiveQty = Convert.ToString(replenishReq);

                            }
                        }

                        // Unlike the restock branch, the on-hand update here uses the entered
                        // quantity without conversion.
                        line._OpenReceiveQty = _item._line._OpenReceiveQty;
                        // Transferリクの場合もQOHを変更する
                        await DataManager.Instance.UpdateItemQOHInLocalDB(_item._line._BuyerItemId, EditQty, _item.requistionType);
                    }
                    else
                    {
                        //FreeIssueRestockなど
                        var _itemGuid = Guid.Parse(_item._line._BuyerItemId);
                        var defaultItemLocation = await DataManager.Instance.LocationRepository.Get(x => x.Mnemonic == configuration.DefaultLocation);

                        if (defaultItemLocation != null)
                        {
                            var fromItemInventory = await DataManager.Instance.InventoryRepository.Get(x => x.InventoryLocationID == defaultItemLocation.ID && x.ItemID == _itemGuid);
                            if (fromItemInventory != null)
                            {
                                // An open transfer quantity that fails to parse counts as 0. Open
                                // "12", entered 5 and factor 1 give "7".
                                int orignalQ = Int32.TryParse(_item._line._OpenTransferQty, out int scannedQ)? scannedQ : 0;
                                double offSetAmount = orignalQ - EditQty;
                                double? convFactor = fromItemInventory.IssueConversionFactor;
                                double? transferQty = offSetAmount * convFactor;
                                // Set only when both the location and the inventory row are found;
                                // otherwise the line keeps its default value.
                                line._OpenTransferQty = string.Format("{0}", transferQty);
                            }
                        }
                        // On-hand is updated with the unconverted entered quantity, as in the
                        // transfer branch.
                        await DataManager.Instance.UpdateItemQOHInLocalDB(_item._line._BuyerItemId, EditQty, _item.requistionType);
                    }
                        Lines.Line.Add(line); 
                        
                }
                line = null;
            }

            // Saved once after the loop, with the identifiers of the last item in the list.
            await DataManager.Instance.SaveRequistionLines(reqNum, reqState, Lines, reqId);

            // Runs only when the last item's requisition type is outbound transfer and the
            // configured transaction is OutboundTransfer.
            if (reqState == Constants.OUTBOUND_TRANSFER_REQ && configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                // The related requisition's state is changed to "In Progress"
                var parentTransRes = await DataManager.Instance.TransferRequistionRepository.Get(x => x.RequisitionNo == reqNum);
                if (parentTransRes != null)
                {
                    // The status id changes only if the in-progress code row is found. The text
                    // state is set and the record is updated either way.
                    var statusInProgress = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.Code == Constants.REQ_STATE_IN_PROGRESS);
                    if (statusInProgress != null)
                    {
                        parentTransRes.StatusID = statusInProgress.ID;
                    }
                    parentTransRes.current_state = Constants.REQ_STATE_IN_PROGRESS;
                    await DataManager.Instance.TransferRequistionRepository.Update(parentTransRes);
                }
            }

        }
        /// <summary>
        /// Refreshes the picker's items; it stays disabled as the constructor left it.
        /// </summary>
        public void updateLocationPicker()
        {
            pageHeader.GetLocationPicker().UpdatePickerContent();
        }
    }
}
