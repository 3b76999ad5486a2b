/*
 * Popup page that shows support contact details and lets the user call or email support. On
 * construction it maps the app's package name to a company identifier. It then requests branding
 * info for that identifier from the data manager and copies the branding email and phone into the
 * two labels, or shows an alert if none came back. The call and email handlers read those same
 * labels, so they act on whatever text the labels hold when tapped. Closing pops this popup from
 * the popup navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.DM;

namespace QuasaLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSupportInfo : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CustomerSupportInfo()
        {
            InitializeComponent();
            // Started without awaiting, so the page appears while the branding request is still
            // running.
            GetBrandinInfo();
        }
        private void CallSupportNmber(object sender, EventArgs e)
        {
            try
            {
                // Dials the label's current text, which is only the branding phone once the lookup
                // has finished.
                PhoneDialer.Open(txtSupportNumber.Text);
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }
        private void SendEmailToSupprt(object sender, EventArgs e)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = "User Name Reset Request",
                   
                    To = new List<string> { txtSupportEmail.Text }
                };
                Email.ComposeAsync(message);

            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
            }
            catch (Exception ex)
            {
                // Some other exception occurred
            }
        }
        private async void ClosePopup(object sender, EventArgs e)
        {
            // Pops the topmost popup with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }
        private async Task GetBrandinInfo()
        {
            try
            {
                var _ = ConfigurationManager.Instance.Configuration;
                var deviceCompanyName = GetAppCompanyId(AppInfo.PackageName);

                var responseDetails = await DataManager.Instance.GetBrandingInfo("https://api-dev.example/ObtabexApi.svc/ProcessJson",deviceCompanyName);
                // Any missing level in the response, or an empty company list, gives null here and
                // leads to the alert branch.
                var brandingInfo = responseDetails?.ResponseMessage?.Body?.Companies?.Company?.FirstOrDefault()?.Branding;
                if (brandingInfo != null)
                {
                    txtSupportEmail.Text = brandingInfo._Email;
                    txtSupportNumber.Text = brandingInfo._Phone;
                }
                else
                {
                    await CustomAlertManager.Instance.DisplayAlert("", "Error while getting support info", AppResources.OkButtonTitle);
                }
            }
            catch (Exception ex)
            {
            }
        }
        private string GetAppCompanyId(string packageName)
        {
            // The last two package names and any unknown package all map to the same identifier.
            switch (packageName)
            {
                case "com.drataviapro.supplyware":
                    return "DA2B5D8D-FA97-461F-845D-A273003EAF9E";
                case "com.midland.stockup":
                case "com.win.stock360":
                    return "30A1A71B-8A8E-4A35-89AE-5587243AFB0C";
                //Local
                default:
                    return "30A1A71B-8A8E-4A35-89AE-5587243AFB0C";

            }
        }
    }
}
