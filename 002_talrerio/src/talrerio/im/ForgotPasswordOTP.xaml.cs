/*
 * Runs a two-step password reset by one-time code on a Xamarin.Forms page, starting from the login
 * name passed to the constructor. The Go handler requests a code for the username in the field
 * and, on success, makes the code entry and submit button visible. The submit handler sends the
 * typed code and, on success, opens ResetPassword with the same username. Both handlers check
 * connectivity first and turn the username into a name and URL through the same utility call.
 */
using System;
using QuasaLio;
using QuasaLio.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordOTP : BasePage
    {
        private Entity.Configuration configuration = Helpers.ConfigurationManager.GetCurrentAppConfigration();
        /// <summary>
        /// Shared by both handlers to map the typed username to the name and URL pair that the
        /// DataManager calls take.
        /// </summary>
        Utility.Common utility = new Utility.Common();

        public ForgotPasswordOTP(string loginName)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            pageHeader.GetLocationPicker().IsVisible = false;

            // Sets OnBackButtonClicked as the header's back action, so back pops this page off the
            // navigation stack.
            pageHeader.GetAppHeader().HeaderSetter(AppResources.ResetPasswordTitle, OnBackButtonClicked, null, null, false, false, true);
            SetPageHeader(pageHeader, true);

            setInternetErrorLayout(loginInternetErrorLayout);
            username.Text = loginName;
        }
        private async void OnBackButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        async void onGoButtonClicked(object sender, EventArgs e)
        {
            // When offline, no request is sent and only an informational alert is shown.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                if (string.IsNullOrWhiteSpace(username.Text))
                {
                    await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.UsernameAlert, AppResources.OkButtonTitle);
                }
                else
                {
                    QuasaLio.Helpers.MPLoader.ShowLoader(AppResources.GetOTP);
                    // Item1 goes in as the user name argument and Item2 as the URL argument, with
                    // the other GetOTP arguments left empty.
                    var result = utility.GetUserNameAndURLForForgotPasswordOTP(username.Text);
                    var forgetPasswordResponse = await DM.DataManager.Instance.GetOTP(string.Empty, result.Item1, string.Empty, string.Empty, result.Item2);
                    // The loader is hidden on every branch after a request, so the page is not
                    // left behind it.
                    if (!QuasaLio.Logger.MPValidation.IsResponseMessageOK(forgetPasswordResponse))
                    {
                        QuasaLio.Helpers.MPLoader.HideLoader();
                        await DisplayAlert(AppResources.MPErrorTitle, AppResources.EmailValidationMsg, AppResources.OkButtonTitle);
                    }
                    else if(forgetPasswordResponse != null)
                    {
                        QuasaLio.Helpers.MPLoader.HideLoader();
                        // Only a response that passes the OK check and is non-null reveals the
                        // code field and submit button.
                        submitOtp.IsVisible = true;
                        submit.IsVisible = true;
                    }
                    else
                    {
                        await DisplayAlert(AppResources.MPErrorTitle, AppResources.EmailValidationMsg, AppResources.OkButtonTitle);
                        QuasaLio.Helpers.MPLoader.HideLoader();
                    }
                }
            }
            else
            {
                await DisplayAlert(AppResources.MessageLabel, AppResources.OnlineOnlyFeatureMessage, AppResources.OkButtonTitle);
            }
        }

        async void onSubmitButtonClicked(object sender, EventArgs e)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                if (string.IsNullOrWhiteSpace(submitOtp.Text))
                {
                    await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.EnterOTP, AppResources.OkButtonTitle);
                }
                else
                {
                    // The username stays disabled from here on, so the name sent with the code is
                    // the one later passed to ResetPassword.
                    username.IsEnabled = false;
                    QuasaLio.Helpers.MPLoader.ShowLoader(AppResources.SubmitingOTP);
                    var result = utility.GetUserNameAndURLForForgotPasswordOTP(username.Text);
                    // The typed code goes in as the fifth argument, with the same name and URL
                    // pair that Go used.
                    var submitOtpResponse = await DM.DataManager.Instance.SubmitOTP("",result.Item1, "", "", submitOtp.Text, "", result.Item2);
                    if (!QuasaLio.Logger.MPValidation.IsResponseMessageOK(submitOtpResponse))
                    {
                        QuasaLio.Helpers.MPLoader.HideLoader();
                        await DisplayAlert(AppResources.MPErrorTitle, AppResources.InvalidOTPInfoText, AppResources.OkButtonTitle);
                    }
                    else if (submitOtpResponse != null)
                    {
                        QuasaLio.Helpers.MPLoader.HideLoader();
                        // Opens the reset page with animation and keeps this page beneath it on
                        // the stack.
                        await Navigation.PushAsync(new ResetPassword(username.Text), true);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.MPErrorTitle, AppResources.InvalidOTPInfoText, AppResources.OkButtonTitle);
                        QuasaLio.Helpers.MPLoader.HideLoader();
                    }
                }
            }
            else
            {
                await DisplayAlert(AppResources.MessageLabel, AppResources.OnlineOnlyFeatureMessage, AppResources.OkButtonTitle);
            }
        }
    }
}
