using System;
using System.Linq;
using talrerio.im.Entity;
using talrerio.im.Utility;
using QuasaLio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Helpers;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BinDetailsListItem : StackLayout
    {
        public string Map { get; set; }
        public Guid? BinID { get; set; }
        Utility.Common utility = new Utility.Common();
        
        Configuration _configuration = Helpers.ConfigurationManager.Instance.Configuration;

        /// <summary>
        /// InitializeComponent must run first because every later step reads or sets named XAML
        /// elements. For cycle counts at a default location of type StoreRoom or MobileStore, when
        /// the utility reports that non-blind counting is not allowed, the on-hand quantity is
        /// hidden and the copy button is removed, so the count stays blind.
        /// </summary>
        public BinDetailsListItem(Guid? BID, string map, int qoh, string issueUom, TransactionType transactionType, int automationIndex)
        {
            InitializeComponent();
            InitMap(map);

            SetAutomationIds(automationIndex);
            labelQohValue.Text = qoh.ToString();
            // FindIndex returns -1 when no location's mnemonic matches the default, and in that
            // case nothing is hidden.
            var locIndex = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
            if (locIndex >= 0)
            {
                Loc defaultLocation = _configuration.LocationList.ElementAt(locIndex);
                if (transactionType == TransactionType.CycleCount && defaultLocation != null)
                {
                    if (((defaultLocation._Type == LocationType.StoreRoom ||
                                    defaultLocation._Type == LocationType.MobileStore) &&
                                   !utility.CanNonBlindCycleCount()))
                    {
                        // Opacity 0 keeps both labels in the layout, so this row stays aligned
                        // with rows that still show the quantity.
                        labelQohValue.Opacity = 0;
                        labelQoh.Opacity = 0;
                        btnCopy.IsVisible = false;
                    }
                }
            }
            BinID = BID;
            lableUomValue.Text = issueUom.ToString();
            // This runs after the blind-count check; Destock and SupplementalRestock also hide the
            // copy button whatever the location.
            UpdateViews(transactionType);
            // Both widths are a quarter of the main page width, so a 400-wide page gives 100 each.
            labelQoh.WidthRequest = Application.Current.MainPage.Width * 0.25;
            itemNameStack.WidthRequest = Application.Current.MainPage.Width * 0.25;
        }

        /// <summary>
        /// The index suffix gives each row in a list distinct IDs; index 3 yields
        /// "BinDetailsListItem_labelBin_3".
        /// </summary>
        private void SetAutomationIds(int automationIndex)
        {
            labelBin.AutomationId = $"BinDetailsListItem_labelBin_{automationIndex}";
            labelRowOne.AutomationId = $"BinDetailsListItem_labelRowOne_{automationIndex}";
            imgMapArrow.AutomationId = $"BinDetailsListItem_imgMapArrow_{automationIndex}";
            labelRowTwo.AutomationId = $"BinDetailsListItem_labelRowTwo_{automationIndex}";
            labelQoh.AutomationId = $"BinDetailsListItem_labelQoh_{automationIndex}";
            lableUom.AutomationId = $"BinDetailsListItem_lableUom_{automationIndex}";
            labelQohValue.AutomationId = $"BinDetailsListItem_labelQohValue_{automationIndex}";
            btnCopy.AutomationId = $"BinDetailsListItem_btnCopy_{automationIndex}";
            entryQty.AutomationId = $"BinDetailsListItem_entryQty_{automationIndex}";
            lableUomValue.AutomationId = $"BinDetailsListItem_lableUomValue_{automationIndex}";
        }
        
        private void UpdateViews(TransactionType transactionType)
        {
            // Any other transaction type leaves labelCount and the copy button as the XAML defines
            // them.
            switch (transactionType)
            {
                case TransactionType.CycleCount:
                    labelCount.Text = AppResources.CycleCountQty;
                    break;
                case TransactionType.Destock:
                    btnCopy.IsVisible = false;
                    labelCount.Text = AppResources.DestockQty;
                    break;
                case TransactionType.SupplementalRestock:
                    btnCopy.IsVisible = false;
                    labelCount.Text = AppResources.RestockQty;
                    break;
            }
        }

        void InitMap(string map)
        {
            Map = map;
            // "A1->B2" splits into two parts, shown on two rows with the arrow between them. "A1"
            // or "A->B->C" does not give exactly two parts and falls to the single-row branch.
            var arrowMap = map.Split(new string[] { "->" }, StringSplitOptions.None);
            if (arrowMap != null && arrowMap.Count() == 2)
            {
                labelRowOne.Text = arrowMap[0];
                labelRowTwo.Text = arrowMap[1];
            }
            else
            {
                labelRowOne.Text = map;
                imgMapArrow.IsVisible = false;
                labelRowTwo.IsVisible = false;
                App.LoggingService.Debug("map: " + map, 99, nameof(InitMap));
            }
        }
        void OnCopyBtnClicked(object sender, EventArgs e)
        {
            CopyItemQty();
        }

        public void CopyItemQty()
        {
            // This copies the text of the quantity label, not the original int, into the entry.
            entryQty.Text = labelQohValue.Text;
        }
        public string GetItemQty()
        {
            // This returns the raw entry text, which may be empty or not numeric, so callers must
            // parse and check it themselves.
            return entryQty.Text;
        }
        public void UpdateQty(int qty)
        {
            entryQty.Text = qty.ToString();
        }
    }
}
