/*
 * Builds a navigation header: the constructor loads the XAML, seeds two style resource keys and
 * then builds a title label and left and right buttons inside a relative-layout bar whose
 * placement depends on the platform. Pages then call HeaderSetter to set the title, attach click
 * handlers and choose each button's text, colour and style. Each button binds its Style to the
 * "leftButtonStyle" or "rightButtonStyle" resource key, so replacing those entries restyles the
 * buttons. CreateNavbarContent sizes NavBar and StatusBar, so it runs after InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using QuasaLio;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppHeader : StackLayout
    {
        public Label navigationTitleLabel;
        public Label titleLabel;
        public Button leftButton;
        public Button settingButton;
        /// <summary>
        /// The bar is 50 high and holds the title, left button and right button. It is placed into
        /// NavBar below the status-bar space.
        /// </summary>
        public RelativeLayout bottomBar = new RelativeLayout { HeightRequest = 50 };

        public AppHeader()
        {
            InitializeComponent();
            // The keys are filled before CreateNavbarContent binds the buttons to them, so both
            // bindings resolve as soon as they are made.
            Resources["rightButtonStyle"] = Application.Current.Resources["IconFontButton1"];
            Resources["leftButtonStyle"] = Resources["buttonFont"];
            CreateNavbarContent();
        }

        private async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            // Pushes a settings page onto this control's navigation stack.
            await Navigation.PushAsync(new SettingPage(null));
        }

        private async void OnLogoutButtonClicked()
        {
            await Navigation.PopAsync();
        }

        public Label GetTitleLabel()
        {
            return titleLabel;
        }

        public Button GetLeftButton()
        {
            return leftButton;
        }

        public Button GetRightButton()
        {
            return settingButton;
        }

        /// <summary>
        /// The left button is shown only when leftEvent is non-null. Removing the handler before
        /// adding it means a repeated call with the same delegate leaves it attached once, so one
        /// tap fires it once. A different delegate from an earlier call stays attached.
        /// </summary>
        public void HeaderSetter(string titleText, EventHandler leftEvent, EventHandler rightEvent = null, string leftButtonText = null, bool isHome = false, bool isSyncScreen = false, bool IsSyncAll = true)
        {
            titleLabel.Text = titleText;
            navigationTitleLabel = titleLabel;
            leftButton.IsVisible = leftEvent == null ? false : true;
            leftButton.Clicked -= leftEvent;
            leftButton.Clicked += leftEvent;

            // An empty or null text shows a grey icon glyph at size 24 with the icon style. Any
            // other text, CloseLabel included, is shown in white at size 15 with buttonFont.
            if (String.IsNullOrEmpty(leftButtonText))
            {
                leftButton.Text = "\xe021";
                leftButton.TextColor = Color.FromHex("#808ea0");
                leftButton.FontSize = 24;
                Resources["leftButtonStyle"] = Application.Current.Resources["IconFontButton1"];
            }
            else if (leftButtonText.Equals(AppResources.CloseLabel))
            {
                leftButton.Text = leftButtonText;
                leftButton.TextColor = Color.White;
                leftButton.FontSize = 15;
                Resources["leftButtonStyle"] = Resources["buttonFont"];
            }
            else
            {
                leftButton.Text = leftButtonText;
                leftButton.TextColor = Color.White;
                leftButton.FontSize = 15;
                Resources["leftButtonStyle"] = Resources["buttonFont"];
            }
            // Without rightEvent the right button is hidden, but its text and style are still set
            // below.
            if (rightEvent != null)
            {
                settingButton.Clicked -= rightEvent;
                settingButton.Clicked += rightEvent;
                settingButton.IsVisible = true;
            }
            else
            {
                settingButton.IsVisible = false;
            }

            // isHome wins over isSyncScreen, and IsSyncAll is read only in the sync branch. Colour
            // and size set directly in the sync branch override the style and are not reset by the
            // other branches.
            if (isHome)
            {
                settingButton.Text = "\xF015";
                settingButton.WidthRequest = 85;
                Resources["rightButtonStyle"] = Application.Current.Resources["IconFontButton2"];
            }
            else if (isSyncScreen)
            {
                settingButton.Text = IsSyncAll ? AppResources.SyncAllTitle : AppResources.PickerCancelLabel;
                settingButton.TextColor = Color.White;
                settingButton.FontSize = 12;
                settingButton.WidthRequest = 80;
                Resources["rightButtonStyle"] = Resources["buttonFont"];
            }
            else
            {
                settingButton.Text = "\xe016";
                settingButton.WidthRequest = 85;
                Resources["rightButtonStyle"] = Application.Current.Resources["IconFontButton1"];
            }
        }

        public StackLayout getInternetErrorLayout()
        {
            return networkErrorLayout;
        }

        public void CreateNavbarContent()
        {

            var middleContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 44,
                BackgroundColor = Color.Transparent
            };

            titleLabel = new Label()
            {
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            middleContainer.Children.Add(titleLabel);


            leftButton = new Button()
            {
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start
            };
            leftButton.SetDynamicResource(StyleProperty, "leftButtonStyle");

            settingButton = new Button
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = 50,
                HeightRequest = 44,
                FontSize = 24,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.FromHex("#808ea0")
            };
            settingButton.SetDynamicResource(StyleProperty, "rightButtonStyle");

            // The x constraint is null, so it defaults to 0. The y value is always 5 and the width
            // equals the parent's width, so the title centres across the whole bar.
            bottomBar.Children.Add(middleContainer, null, Constraint.RelativeToParent(parent => (0 * parent.Height + 5)), Constraint.RelativeToParent(parent => ((1) * parent.Width)));

            // The right button sits 70 units from the right edge: in a 375-wide bar, x is 305.
            bottomBar.Children.Add(settingButton, Constraint.RelativeToParent(parent => ((1) * parent.Width - 70)), Constraint.RelativeToParent(parent => (0 * parent.Height + 5)));

           

            // The device info is used only on iOS, to detect an iPhone X.
            QuasaLio.IMPDeviceInfo deviceSpecs = DependencyService.Get<QuasaLio.IMPDeviceInfo>();
            if (Device.RuntimePlatform == "iOS")
            {
                // On iOS the left button starts at 2% of the width: in a 375-wide bar, x is 7.5.
                bottomBar.Children.Add(leftButton, Constraint.RelativeToParent(parent => ((parent.Width) * 0.02)), Constraint.RelativeToParent(parent => (0 * parent.Height + 5)));
                if (deviceSpecs.IsiPhoneX())
                {
                    // On iPhone X the 80 height is a 30 status-bar gap plus the 50-high bar, which
                    // starts at y 30. Other iPhones use 20 + 50 = 70.
                    NavBar.HeightRequest = 80;
                    StatusBar.HeightRequest = 30;
                    NavBar.Children.Add(bottomBar, null, Constraint.RelativeToParent(parent => (0 * parent.Height + 30)), Constraint.RelativeToParent(parent => ((1) * parent.Width)));
                }
                else
                {
                    NavBar.HeightRequest = 70;
                    StatusBar.HeightRequest = 20;
                    NavBar.Children.Add(bottomBar, null, Constraint.RelativeToParent(parent => (0 * parent.Height + 20)), Constraint.RelativeToParent(parent => ((1) * parent.Width)));
                }
            }
            else
            {
                // On other platforms the left button sits at a fixed x of 2. There is no
                // status-bar gap, so NavBar is just the 50-high bar at y 0.
                bottomBar.Children.Add(leftButton, Constraint.RelativeToParent(parent => 2), Constraint.RelativeToParent(parent => (0 * parent.Height + 5)));
                NavBar.HeightRequest = 50;
                StatusBar.HeightRequest = 0;
                NavBar.Children.Add(bottomBar, null, Constraint.RelativeToParent(parent => (0)), Constraint.RelativeToParent(parent => ((1) * parent.Width)));
            }
        }
    }
}
