/*
 * Builds the sync page: it creates a SyncApiViewModel in initial-setup or settings mode, binds it,
 * and sets the page header to match that mode. Two view-model messages then update the header, one
 * swapping its layout and one enabling or disabling its right button. Back presses are blocked
 * while the view model hides its back button.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuasaLio;
using talrerio.im.Helpers;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncApiView : BasePage
    {
        public SyncApiView(bool InitUserSetting, bool init = false)
        {
            InitializeComponent();
            // InitUserSetting true selects "InitUserSettings", otherwise "Settings"; the view
            // model receives this string together with init.
            var mode =  InitUserSetting ? "InitUserSettings" : "Settings";
            var viewModel = new QuasaLio.BusinessLayer.ViewModels.SyncApiViewModel(mode,init);
            this.BindingContext = viewModel;
            if (InitUserSetting == false)
            {
                this.pageHeader.GetAppHeader().HeaderSetter(AppResources.SyncTitle, viewModel.OnSettingsButtonClicked, viewModel.OnSyncAllClicked, AppResources.SettingsTitle, false, true, true);
                SetPageHeader(pageHeader, false);
            }
            else
            {
                // In initial-setup mode, null is passed for both header click handlers, so no
                // settings or sync-all handler is attached.
                this.pageHeader.GetAppHeader().HeaderSetter(AppResources.SyncTitle, null, null, AppResources.SettingsTitle, false, false, true);
                SetPageHeader(pageHeader, false);
            }
            // Unsubscribing first keeps this page at one handler for the message.
            MessagingCenter.Unsubscribe<QuasaLio.BusinessLayer.ViewModels.SyncApiViewModel, bool>(this, "PageHeaderTitleChanged");
            MessagingCenter.Subscribe<QuasaLio.BusinessLayer.ViewModels.SyncApiViewModel, bool>(this, "PageHeaderTitleChanged", (sender, arg) =>
            {
                if (arg)
                {
                    // A true message gives a header with only the sync-all handler and no settings
                    // title.
                    this.pageHeader.GetAppHeader().HeaderSetter(AppResources.SyncTitle, null, viewModel.OnSyncAllClicked, null, false, true, false);
                    SetPageHeader(pageHeader, false);
                }
                else
                {
                    this.pageHeader.GetAppHeader().HeaderSetter(AppResources.SyncTitle, viewModel.OnSettingsButtonClicked, viewModel.OnSyncAllClicked, AppResources.SettingsTitle, false, true, true);
                    SetPageHeader(pageHeader, false);
                }
            });
            MessagingCenter.Unsubscribe<QuasaLio.BusinessLayer.ViewModels.SyncApiViewModel, bool>(this, "SyncButtonEnable");
            MessagingCenter.Subscribe<QuasaLio.BusinessLayer.ViewModels.SyncApiViewModel, bool>(this, "SyncButtonEnable", (sender, arg) =>
            {
                // The right button is null-checked before its IsEnabled is set to the message's
                // bool.
                if (pageHeader.GetAppHeader().GetRightButton() != null)
                {
                    pageHeader.GetAppHeader().GetRightButton().IsEnabled = arg;
                }
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, blocking navigation while
            // ShowBackButton is false; any other binding context falls through to default
            // handling.
            if(BindingContext is QuasaLio.BusinessLayer.ViewModels.SyncApiViewModel viewModel && !viewModel.ShowBackButton)
            {
                return true;
            }
            return false;
        }

    }
}
