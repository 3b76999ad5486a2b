/*
 * A scan overlay that builds its own navigation bar, takes a scanned or typed value in an entry
 * and passes the value on through the OnScanSuccess event. The constructor sizes the bar and
 * places its children differently for iPhone X, other iOS devices and other platforms. The host
 * wires the three bar buttons through SetScanfobEvents, subscribes to OnScanSuccess and calls
 * StartScan to show the view and focus the entry. The scan button and the entry's completion both
 * check for non-blank text, then either raise the event or show an error alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Entity;
using System.Diagnostics;
using talrerio.im.Utility;
using System.Threading.Tasks;
using QuasaLio;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanfobView : RelativeLayout
    {
        Common common = new Common();
        Configuration configuration;
        /// <summary>
        /// Set to false in the constructor and in StartScan; nothing in this class reads it.
        /// </summary>
        bool IsTextFieldEditingDone;

        public ScanfobView()
        {
            InitializeComponent();
            configuration = Helpers.ConfigurationManager.Instance.Configuration;
            IsTextFieldEditingDone = false;
            var _deviceInfo = DependencyService.Get<IMPDeviceInfo>();
            // The iOS branches push the bar's children down to clear the status bar: 15 units on
            // iPhone X, 10 on other iOS devices and 5 elsewhere, with status bar strips of 30, 20
            // and 0.
            if (Device.RuntimePlatform == "iOS")
            {
                if (_deviceInfo.IsiPhoneX())
                {
                    this.NavBar.HeightRequest = 80;
                    AbsoluteLayout.SetLayoutBounds(StatusBar, new Rectangle(0, 0, 1, 30));
                    AbsoluteLayout.SetLayoutFlags(StatusBar, (AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional));


                    // With XProportional and HeightProportional, x 0 pins the left edge and height
                    // 1 fills the bar, while y 15 and width 50 are absolute units.
                    AbsoluteLayout.SetLayoutBounds(leftButton, new Rectangle(0, 15, 50, 1));
                    AbsoluteLayout.SetLayoutFlags(leftButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));


                    // An x of 0.5 centres the label, and a proportional width of 0.5 gives it half
                    // the bar's width.
                    AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(0.5, 15, 0.5, 1));
                    AbsoluteLayout.SetLayoutFlags(titleLabel, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional));


                    // The home and settings buttons get identical bounds, with x 1 pinning each to
                    // the right edge at 60 units wide.
                    AbsoluteLayout.SetLayoutBounds(homeButton, new Rectangle(1, 15, 60, 1));
                    AbsoluteLayout.SetLayoutFlags(homeButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));


                    AbsoluteLayout.SetLayoutBounds(settingsButton, new Rectangle(1, 15, 60, 1));
                    AbsoluteLayout.SetLayoutFlags(settingsButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));
                }
                else
                {
                    this.NavBar.HeightRequest = 70;
                    AbsoluteLayout.SetLayoutBounds(StatusBar, new Rectangle(0, 0, 1, 20));
                    AbsoluteLayout.SetLayoutFlags(StatusBar, (AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional));

                    AbsoluteLayout.SetLayoutBounds(leftButton, new Rectangle(0, 10, 50, 1));
                    AbsoluteLayout.SetLayoutFlags(leftButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));

                    AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(0.5, 10, 0.5, 1));
                    AbsoluteLayout.SetLayoutFlags(titleLabel, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional));

                    AbsoluteLayout.SetLayoutBounds(homeButton, new Rectangle(1, 10, 60, 1));
                    AbsoluteLayout.SetLayoutFlags(homeButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));

                    AbsoluteLayout.SetLayoutBounds(settingsButton, new Rectangle(1, 10, 60, 1));
                    AbsoluteLayout.SetLayoutFlags(settingsButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));
                }
            }
            else
            {
                this.NavBar.HeightRequest = 50;
                AbsoluteLayout.SetLayoutBounds(StatusBar, new Rectangle(0, 0, 0, 0));
                AbsoluteLayout.SetLayoutFlags(StatusBar, (AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional));

                AbsoluteLayout.SetLayoutBounds(leftButton, new Rectangle(0, 5, 50, 1));
                AbsoluteLayout.SetLayoutFlags(leftButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));

                AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(0.5, 5, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(titleLabel, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional));

                AbsoluteLayout.SetLayoutBounds(homeButton, new Rectangle(1, 5, 60, 1));
                AbsoluteLayout.SetLayoutFlags(homeButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));

                AbsoluteLayout.SetLayoutBounds(settingsButton, new Rectangle(1, 5, 60, 1));
                AbsoluteLayout.SetLayoutFlags(settingsButton, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional));

            }
        }
 

        public StackLayout getInternetErrorLayout()
        {
            return networkErrorLayout;
        }
        /// <summary>
        /// Null handlers are skipped, so a caller can wire only some buttons. Each call adds
        /// handlers and never removes any, so calling it twice fires a handler twice.
        /// </summary>
        public void SetScanfobEvents(EventHandler leftEvent, EventHandler homeEvent, EventHandler settingsEvent)
        {
            if (leftEvent != null)
                leftButton.Clicked += leftEvent;
            if (homeEvent != null)
                homeButton.Clicked += homeEvent;
            if (settingsEvent != null)
                settingsButton.Clicked += settingsEvent;
        }
        /// <summary>
        /// Clears any earlier value and focuses the inner text field, so the next scan starts in an
        /// empty entry.
        /// </summary>
        public void StartScan()
        {
            IsTextFieldEditingDone = false;
            scanEntry.Text = "";
            this.IsVisible = true;
            scanEntry.TextField.Focus();
        }
        protected void OnScanButtonClicked(object sender, EventArgs e)
        {


            // A handler must already be subscribed to OnScanSuccess, since it is invoked without a
            // null check. Unlike the completion path, this path leaves the text in the entry.
            if (!String.IsNullOrWhiteSpace(scanEntry.Text))
            {
                // Disables the view while the synchronous handlers run; the view is enabled again
                // once they return.
                this.IsEnabled = false;
                OnScanSuccess.Invoke(this, scanEntry.Text);
            }
            else
            {
                // The alert is queued on the main thread and awaited there, so the reset of the
                // entry waits until the user dismisses it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.ItemRequired, AppResources.OkButtonTitle);
                    scanEntry.Text = "";
                    this.IsVisible = true;
                    scanEntry.TextField.Focus();
                });
            }
            // Also runs in the blank case, usually before the queued alert is shown.
            this.IsEnabled = true;
        }

        public event EventHandler<string> OnScanSuccess;

        public async Task OnTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Same check as the scan button, but the entry is cleared after the handlers run, ready
        /// for the next scan.
        /// </summary>
        private void OnTextCompleted(object sender, EventArgs e)
        {
            if (!String.IsNullOrWhiteSpace(scanEntry.Text))
            {
                this.IsEnabled = false;
                App.LoggingService.Debug("OnTextCompleted");
                OnScanSuccess.Invoke(this, scanEntry.Text);
                scanEntry.Text = "";
            }
            else
            {
                // The alert task is not awaited, so the view is enabled again while the alert is
                // still open.
                Helpers.CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.ItemRequired, AppResources.OkButtonTitle);
            }
            this.IsEnabled = true;
        }
    }
}
