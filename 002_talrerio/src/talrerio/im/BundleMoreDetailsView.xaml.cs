/*
 * Shows a list of bundle components bound to the layout's own Components property, and lets the
 * user remove items from it. The constructor and updateComponentsList both put a placeholder image
 * on components with no image URL. Only the constructor numbers the items for automation and flags
 * them for recent-transaction mode from the shared configuration. Deleting asks for confirmation
 * first and refuses when only one component is left.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Utility;
using System;
using Newtonsoft.Json;
using talrerio.im.Entity;
using Plugin.Connectivity;
using System.Collections.Generic;
using System.Net.Http;
using Debug = System.Diagnostics.Debug;
using System.Resources;
using talrerio.im.Helpers;
using System.Linq;
using QuasaLio;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BundleMoreDetailsView : RelativeLayout
    {
        Utility.Common utility;
        public Entity.Configuration configuration;
        public BundleMoreDetailsView(ObservableCollection<Component> Components)
        {
            InitializeComponent();
            utility = new Utility.Common();
            this.Components = Components;
            // Binding to itself lets the XAML bind straight to Components.
            BindingContext = this;


            configuration = Helpers.ConfigurationManager.Instance.Configuration;

            // Clearing the selection at once keeps rows from staying highlighted and lets the same
            // row be chosen again.
            componentListview.ItemSelected += delegate (object sender, SelectedItemChangedEventArgs e) {
                ((ListView)sender).SelectedItem = null;
            };

            // Indexes follow list order from zero, so three components get 0, 1 and 2.
            int index = 0;
            foreach (var component in Components)
            {
                component.AutomationIndex = index++;
                if (component._ImageUrl == null || component._ImageUrl.Equals(""))
                {
                    component._ImageUrl = "placeholder.png" ;
                }
               
                if (configuration.TransactionType == TransactionType.RecentTransactions)
                {
                    component.IsRecentTxType = true;
                }
            }

        }


        /// <summary>
        /// Unlike the constructor, this leaves AutomationIndex and IsRecentTxType unset on the new
        /// items. Raising the change notification makes the bound list switch to the new
        /// collection.
        /// </summary>
        public void updateComponentsList(ObservableCollection<Component> Components)
        {
            this.Components = Components;
            OnPropertyChanged(nameof(Components));
            foreach (var component in Components)
            {
                if (component._ImageUrl == null || component._ImageUrl.Equals(""))
                {
                    component._ImageUrl = "placeholder.png";
                }
            }
        }

        private void onItemTappedListener(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null; 
        }


        public ObservableCollection<Component> Components { get; set; }

        async void deleteButton_Clicked(object sender, EventArgs e)
        {
            // With one item left the alert blocks deletion, so this button cannot remove the last
            // component.
            if (Components.Count() == 1)
            {
                await CustomAlertManager.Instance.DisplayAlert("",AppResources.DeleteItemAlert, "Ok");
            }
            else
            {
               
                Button button = (Button)sender;
                // The row's Component comes from the button's CommandParameter, and a null one
                // does nothing.
                Component  component = (Component)button.CommandParameter;
                if (component != null)
                {
                    bool answer = await CustomAlertManager.Instance.DisplayAlert(
                        AppResources.ResourceManager.GetString("ConfirmRemove"),
                        string.Format(AppResources.ResourceManager.GetString("removeitem"), component._Id),
                        AppResources.ResourceManager.GetString("BlockedYes"),
                        AppResources.ResourceManager.GetString("BlockedNo"));
                    if (answer == true)
                    {
                        // Removing from the ObservableCollection updates the bound list without
                        // another property notification.
                        Components.Remove(component);
                    }
                }
            }
           
        }
       
        void Entry_Text_Changed(object sender, EventArgs e)
        {
           
        }
    }
}
