/*
 * Verifies the user's email address with a one-time code before sign-in continues. Every edit of
 * the email entry is checked against a regex, and the result in emailValid gates both buttons
 * before any network call. The main button first requests a code, then relabels itself so later
 * presses submit the typed code; the resend button asks for a new code and counts attempts in
 * resendCount. After the server accepts a code, permissions are loaded and the user goes to the
 * settings page or the home page. LoginPageRef must be set before any request, because its login
 * details supply the username.
 */
using QuasaLio;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace talrerio.im
{
    public partial class ValidateEmailPage : BasePage
    {
        /// <summary>
        /// Counts send and resend attempts. Above 2, the resend button is disabled, and
        /// TermsAndConditionPage.isResendRestricted is set when the page disappears.
        /// </summary>
        int resendCount;
        /// <summary>
        /// GeneratedOTP is overwritten from every successful send or resend response, while
        /// submission sends OTPEntry.Text to the server instead. TermsConditionsId is passed
        /// straight through to SubmitOTP.
        /// </summary>
        public string GeneratedOTP, TermsConditionsId;
        Utility.Common utility = new Utility.Common();
        public LoginPage LoginPageRef;
        Configuration configuration = ConfigurationManager.GetCurrentAppConfigration();
        string previousEmail;
        /// <summary>
        /// Written only by OnEntryTextChanged and read by both button handlers before any request
        /// is made.
        /// </summary>
        bool emailValid;

        public ValidateEmailPage()
        {
            InitializeComponent();
            // Binding to the page itself makes XAML bindings resolve against this page's members.
            BindingContext = this;
            pageHeader.GetAppHeader().HeaderSetter(AppResources.EmailValidationHeader, OnLogoutButtonClicked, null, null, false, false, true);
            SetPageHeader(pageHeader, true);
            // Pre-fills the entry with the stored email; emailValid is still false until the
            // text-changed handler runs.
            EmailEntry.Text = Settings.Email;
            previousEmail = EmailEntry.Text;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // For example, one send plus two resends gives resendCount 3, so the restriction flag
            // is set on leaving the page.
            if (resendCount > 2)
            {
                TermsAndConditionPage.isResendRestricted = true;
            }
        }
        async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            // Disabling the page while the pop animation runs stops a second tap from popping
            // twice.
            IsEnabled = false;
            await Navigation.PopAsync();
            IsEnabled = true;
        }

        /// <summary>
        /// Method to check email format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            bool isEmailValid = Regex.IsMatch(entry.Text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);

            if (isEmailValid)
            {
                emailValid = isEmailValid;
                errorMsg.IsVisible = !isEmailValid;
            }
            else
            {
                emailValid = isEmailValid;
                errorMsg.IsVisible = !isEmailValid;
            }
            // Empty text only hides the error label; emailValid stays false, so pressing a button
            // still shows the validation alert.
            if (entry.Text == "")
            {
                errorMsg.IsVisible = false;
            }
        }
      
        /// <summary>
        /// Submit OTP Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async void SubmitOTP_Handler(object sender, EventArgs e)
        {
            IsEnabled = false;
            // The page stays disabled for the whole handler, and every branch re-enables it after
            // its await.
            if (emailValid)
            {
                // The button's label selects the mode. It shows SendOTP until SendOTPRequest
                // succeeds and relabels it SubmitOTP, so the next press submits the code instead.
                if (generateOTP.Text.Equals(AppResources.SendOTP))
                {
                    await SendOTPRequest();
                    // A failed send resets resendCount to 0 inside SendOTPRequest, so this
                    // increment then leaves it at 1.
                    resendCount++;
                    IsEnabled = true;
                }
                else if(!string.IsNullOrEmpty(OTPEntry.Text))
                {
                    await SubmitOTPRequest();
                    IsEnabled = true;
                }
                else
                {
                    await DisplayAlert(AppResources.OperationErrorTitle, AppResources.EnterOTP, AppResources.StatusOk);
                    IsEnabled = true;
                }
            }
            else
            {
                await DisplayAlert(AppResources.EmailValidation, AppResources.EmailValidationMsg, AppResources.StatusOk);
                IsEnabled = true;
            }
        }
        /// <summary>
        /// Resend OTP Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async void ResendOTP_Handler(object sender, EventArgs e)
        {
            IsEnabled = false;
            if (emailValid)
            {
                // The attempt is counted before the connectivity check, so an offline press also
                // counts toward the limit.
                resendCount++;
                if (utility != null && utility.IsConnectedToInternet())
                {
                    // The shared loader view model is hidden before MPLoader is shown, so only one
                    // loading indicator appears.
                    AppLoaderViewModel.Instance.LoaderVisibility = false;
                    MPLoader.ShowLoader(AppResources.GetOTP);
                    // Make request to get OTP based on email entry.
                    var response = await DataManager.Instance.GetOTP(configuration.CurrentCompany, LoginPageRef.logindetails.UserName, EmailEntry.Text, configuration.Token, configuration.AppEndPoint);
                    bool isSucessCode = MPValidation.IsResponseMessageOK(response);
                    // An unsuccessful response returns early, so the limit check further down is
                    // not reached on that press.
                    if (!isSucessCode)
                    {
                        MPLoader.HideLoader();
                        await DisplayAlert(AppResources.MPErrorTitle, AppResources.EmailValidationMsg, AppResources.OkButtonTitle);
                        IsEnabled = true;
                        return;
                    }
                    if (response != null)
                    {
                        // Clear OTPEntry and infoText
                        OTPEntry.Text = string.Empty;
                        infoText.TextColor = Color.Black;
                        // Display Information text with entered email address.
                        FormattedString fs = new FormattedString();
                        fs.Spans.Add(new Span { Text = AppResources.ResendOTPInfoText, FontAttributes = FontAttributes.None });
                        fs.Spans.Add(new Span { Text = String.Format("{0}.", EmailEntry.Text), FontAttributes = FontAttributes.Bold });
                        infoText.FormattedText = fs;
                        // Update Otp for current user.
                        GeneratedOTP = response.ResponseMessage.Body.OneTimePasswords.OneTimePassword._OTP;
						MPLoader.HideLoader();
                        IsEnabled = true;
                    }
                    // After the first send (count 1) and two resends (count 3), resend is disabled
                    // and the info text is replaced by the limit message.
                    if (resendCount > 2)
                    {
                        resendOTP.IsEnabled = false;
                        infoText.Text = AppResources.ExceededLimit;
						info1Text.IsVisible = false;
                    }
                }
                else
                {
                    await DisplayAlert(AppResources.NetworkError, AppResources.TimeOutMessage,AppResources.OkButtonTitle);
                    IsEnabled = true;
                }
            }
            else
            {
                await DisplayAlert(AppResources.EmailValidation, AppResources.EmailValidationMsg, AppResources.StatusOk);
                IsEnabled = true;

            }
        }

        public async Task SendOTPRequest()
        {
            if (utility != null && utility.IsConnectedToInternet())
            {
                MPLoader.ShowLoader(AppResources.GetOTP);
                // Make request to get OTP based on email entry.
                var response = await DataManager.Instance.GetOTP(configuration.CurrentCompany, LoginPageRef.logindetails.UserName, EmailEntry.Text, configuration.Token, configuration.AppEndPoint);
                bool isSucessCode = MPValidation.IsResponseMessageOK(response);
                if (!isSucessCode)
                {
                    MPLoader.HideLoader();
                    // A rejected send clears the attempt count, so a corrected email starts with
                    // fresh resend attempts.
                    resendCount = 0;
                    await DisplayAlert(AppResources.MPErrorTitle, AppResources.EmailValidationMsg, AppResources.OkButtonTitle);
                    return;
                }
                if (response != null)
                {
                    // Runs before the caller increments, so the first send sees 0 and shows an
                    // enabled resend button.
                    if (resendCount > 2)
                    {
                        resendOTP.IsEnabled = false;
                    }
                    else
                    {
                        resendOTP.IsVisible = true;
                        resendOTP.IsEnabled = true;
                    }
                    FormattedString fs = new FormattedString();
                    fs.Spans.Add(new Span { Text = AppResources.ValidationCodeInfoText, FontAttributes = FontAttributes.None });
                    fs.Spans.Add(new Span { Text = String.Format("{0}.", EmailEntry.Text), FontAttributes = FontAttributes.Bold });
                    infoText.FormattedText = fs;
                    info1Text.Text = AppResources.ValidationSpamText;
                    infoText.TextColor = Color.Black;
                    info1Text.TextColor = Color.Black;
                    // Relabelling switches the main button into submit mode for SubmitOTP_Handler.
                    generateOTP.Text = AppResources.SubmitOTP;
                    OTPEntry.IsVisible = true;
                    errorMsg.IsVisible = false;
                    //Update Otp for current user.
                    GeneratedOTP = response.ResponseMessage.Body.OneTimePasswords.OneTimePassword._OTP;
                    MPLoader.HideLoader();
                }
            }
            else
            {
                await DisplayAlert(AppResources.NetworkError, AppResources.TimeOutMessage, AppResources.OkButtonTitle);
            }
        }
        /// <summary>
        /// Submit OTP Request
        /// </summary>
        /// <returns></returns>
        public async Task SubmitOTPRequest()
        {
            MPLoader.ShowLoader(AppResources.SubmitingOTP);
            // The server decides whether the typed code is valid for this company, user, email and
            // terms id.
            var response = await DataManager.Instance.SubmitOTP(configuration.CurrentCompany, LoginPageRef.logindetails.UserName, EmailEntry.Text, TermsConditionsId, OTPEntry.Text, configuration.Token, configuration.AppEndPoint);
            bool isSucessCode = MPValidation.IsResponseMessageOK(response);

            if (!isSucessCode)
            {
                MPLoader.HideLoader();
                await DisplayAlert(AppResources.MPErrorTitle, AppResources.InvalidOTPInfoText, AppResources.OkButtonTitle);
                return;
            }
            if (response != null)
            {
                MPLoader.HideLoader();
                // A verified email lifts the resend restriction that OnDisappearing may have set
                // earlier.
                TermsAndConditionPage.isResendRestricted = false;
                await DisplayAlert(AppResources.DialogTitleSuccess, AppResources.VerifiedInfoText, AppResources.OkButtonTitle);
                // GetInventoryDataDetails is async void and not awaited, so this method returns,
                // and the caller re-enables the page while permission loading and navigation
                // continue.
                GetInventoryDataDetails();
            }
            else
            {
                infoText.Text = AppResources.InvalidOTPInfoText;
                infoText.TextColor = Color.Red;
                MPLoader.HideLoader();
            }
        }

        public async void GetInventoryDataDetails()
        {
            Stopwatch downloadingStopWatch = new Stopwatch();
            downloadingStopWatch.Reset();
            downloadingStopWatch.Start();

            // Permissions must be loaded before CanAccessMobile can be checked.
            await utility.GetAllPermissions();

            // Without mobile access the user gets an alert and stays on this page.
            if (!utility.CanAccessMobile())
            {
                MPLoader.HideLoader();
                await CustomAlertManager.Instance.DisplayAlert(AppResources.NotAuthorized, AppResources.NotAuthorizedMessage, AppResources.OkButtonTitle);
                return;
            }

            downloadingStopWatch.Stop();
            MPLoader.HideLoader();

            // Username plus suffix identifies the account. A different account than the one stored
            // resets the per-user options to defaults: quick scan off, batch mode on, Bluetooth
            // scan fob, safety location and sentry location off.
            var prevName = LoginPageRef.logindetails.UserName + LoginPageRef.logindetails.UserNameSuffix;

            if (prevName != Settings.UsernameForSettings)
            {
                Settings.UsernameForSettings = prevName;
                Settings.QuickScan = false;
				Settings.BatchMode = true;
				Settings.BluetoothScanfobEnabled = false;
				Settings.SafetyLocationEnabled = false;
				Settings.SentryLocationEnabled = false;
            }

            // Last-sync data for all sync types is fetched before the navigation target is chosen.
            await DataManager.Instance._SettingService.GetLastSyncDate(Utility.Constants.SyncType.All);
            // Online and not yet logged in leads to initial user settings. Otherwise configuration
            // is reloaded from the local database and the home page is pushed without animation.
            if (DataManager.Instance.IsConnectedToIntrenet() && !Settings.IsLoggedIn)
            {
                await Navigation.PushAsync(new SettingPage("InitUserSettings"));
            }
            else
            {
                await DataManager.Instance.SaveDataInConfigurationsFromDb();
                await Navigation.PushAsync(new HomePage(false), false);
            }
        }

    }
}
