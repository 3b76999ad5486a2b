/*
 * Header view whose unit-of-measure label shows the purchase-unit text only for free issue
 * replenishment; other transaction types keep the XAML default.
 */
using Xamarin.Forms;
using QuasaLio;
using talrerio.im.Entity;

namespace talrerio.im.Controls
{
    public partial class BatchHeaderItem : ContentView
    {
        public BatchHeaderItem(TransactionType transactionType)
        {
            // Must run before the check below, since it creates uomLabel from the XAML.
            InitializeComponent();

            if (transactionType == TransactionType.FreeIssueReplenishment)
            {
                uomLabel.Text = AppResources.PurchaseUom;
            }
        }
    }
}
