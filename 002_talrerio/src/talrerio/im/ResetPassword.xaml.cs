/*
 * Lets the user set a new password for the login name given to the constructor. The constructor
 * hides the navigation bar and location picker, points the header's back action at a single page
 * pop, and turns on show-password buttons for both fields. On submit it checks connectivity,
 * requires both fields to be non-blank and equal, then shows a loader and calls the data manager's
 * ChangePassword with a user name and URL derived from the login name. Success returns to the
 * navigation root; failure shows the server's error messages or a generic one.
 */
using System;
using System.Linq;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuasaLio;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using talrerio.im.Controls;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : BasePage
    {
        /// <summary>
        /// Kept as given and only turned into a user name and URL when the user submits.
        /// </summary>
        private string loginName;
        private Utility.Common utility = new Utility.Common();

        public ResetPassword(string loginName)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            pageHeader.GetLocationPicker().IsVisible = false;
            pageHeader.GetAppHeader().HeaderSetter(AppResources.ResetPasswordTitle, OnBackButtonClicked);
            SetPageHeader(pageHeader, true);
            setInternetErrorLayout(loginInternetErrorLayout);
            confirmPassword.IsShowPassButtonVisible = true;
            newPassword.IsShowPassButtonVisible = true;
            this.loginName = loginName;
        }

        private async void OnBackButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        async void onSubmitButtonClicked(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // The check runs before the loader appears, so this early return has no loader to
                // hide; the comparison is exact, so a difference in case or spacing counts as a
                // mismatch.
                if (string.IsNullOrWhiteSpace(newPassword.Text) || string.IsNullOrWhiteSpace(confirmPassword.Text) ||
                    newPassword.Text != confirmPassword.Text)
                {
                    await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.ChangePasswordError, AppResources.OkButtonTitle);
                    return;
                }
                MPLoader.ShowLoader(AppResources.ResettingPassword);
                // Item1 is passed as the user name and Item2 as the third ChangePassword argument.
                var userNameAndCurrentURL = utility.GetUserNameAndURLForForgotPasswordOTP(loginName);
                var visitorValidationResult = await DM.DataManager.Instance.ChangePassword(userNameAndCurrentURL.Item1, newPassword.Text, userNameAndCurrentURL.Item2);

                if (MPValidation.IsResponseMessageOK(visitorValidationResult))
                {
                    MPLoader.HideLoader();
                    await  DisplayAlert("",AppResources.ChangePasswordSuccess, AppResources.OkButtonTitle);
                    // Pops the whole stack back to the root rather than just this page.
                    await Navigation.PopToRootAsync();
                    return;
                }
                // Each level is null-checked in turn; if any is missing, the generic message below
                // is shown instead.
                if (visitorValidationResult != null && visitorValidationResult.ResponseMessage != null &&
                    visitorValidationResult.ResponseMessage.Error != null 
                    && visitorValidationResult.ResponseMessage.Error.ErrorDetails != null &&
                    visitorValidationResult.ResponseMessage.Error.ErrorDetails.ErrorDetail != null)
                {
                    // For two error details with messages "A" and "B", the alert reads "A,B", with
                    // no space after the comma.
                    var errorList = visitorValidationResult.ResponseMessage.Error.ErrorDetails.ErrorDetail.Select(x => x._ErrorMsg);
                    MPLoader.HideLoader();
                    await DisplayAlert(AppResources.MPErrorTitle, String.Join(",", errorList), AppResources.OkButtonTitle);
                }
                else
                {
                    MPLoader.HideLoader();
                    await DisplayAlert(AppResources.MPErrorTitle, AppResources.MPSomethingWrongMessage, AppResources.OkButtonTitle);
                }
                
            }
            else
            {
                 // When offline no loader is shown and the fields are not validated.
                 await DisplayAlert(AppResources.MessageLabel, AppResources.OnlineOnlyFeatureMessage, AppResources.OkButtonTitle);
            }
            
        }
    }
}
