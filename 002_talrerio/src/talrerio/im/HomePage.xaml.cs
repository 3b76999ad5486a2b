/*
 * Builds the home screen as a grid of tiles in code, each tile starting a different transaction
 * flow. Every tile handler writes a TransactionType into the shared configuration and then pushes
 * an OptionSearchPage that gets only a title, with the page disabled during the push. Which tiles
 * are active depends on the location type picked in the header and on permission checks in Common,
 * and this is re-evaluated on construction, on appearing and on each picker change. Logout first
 * refuses while offline transactions exist, then clears sign-on sessions and configuration before
 * replacing the app's root page with a login page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Utility;
using talrerio.im.Entity;
using talrerio.im.Controls;
using talrerio.im.DM;
using QuasaLio;
using QuasaLio.Extensions;
using System.Linq;
using talrerio.im.Db_Entity;
using Plugin.Connectivity;
using talrerio.im.Helpers;
using System.Threading.Tasks;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage: BasePage
    {
        /// <summary>
        /// Shared configuration object taken from ConfigurationManager; the tile handlers set
        /// TransactionType on it before pushing the next page, and GetUdfs reads company, token and
        /// endpoint from it.
        /// </summary>
        public Configuration configuration;
        Common utility = new Common();
        public LoginDetails logindetails = new LoginDetails();
        public Session previousSession = new Session();
        public HomePage(Boolean SingleSignOn = false)
        {
            // InitializeComponent must come first because it creates pageHeader and every tile;
            // the calls below would dereference null fields otherwise.
            InitializeComponent();
            this.pageHeader.GetAppHeader().HeaderSetter(AppResources.HomeTitle, OnLogoutButtonClicked, OnSettingsButtonClicked, AppResources.LogOutButton, false, false, true);
            this.pageHeader.GetLocationPicker().LocationPickerPopup = this.LocationPickerPopup;
            // Later picker selections are routed to Handle_SelectedIndexChanged, so tile states
            // follow the chosen location without a page reload.
            this.pageHeader.GetLocationPicker().SetIndexChangedListener(Handle_SelectedIndexChanged);
            SetPageHeader(this.pageHeader,true);
            this.configuration = ConfigurationManager.Instance.Configuration;
            // Fills the picker and then applies tile rules for whatever item it ends up selecting;
            // if nothing is selected the tiles keep their built-in defaults.
            UpdateHomeLocationPicker();
        }

        void UpdateHomeLocationPicker()
        {
            this.pageHeader.GetLocationPicker().UpdatePickerContent();
            UpdateButtonStatus();
        }


        /// <summary>
        /// Awaited only for completion; nothing is returned here, and the values come from
        /// configuration as it stands at call time.
        /// </summary>
        public async Task GetUdfs()
        {
            await DataManager.Instance.GetUdfDetails(configuration.CurrentCompany,
                                                   configuration.Token,
                                                   configuration.AppEndPoint,
                                                   Constants.ALL_UDF_TYPES);
        }

        public async Task GetReferences()
        {
            await DataManager.Instance.GetReferenceDetails();
        }
        
       /// <summary>
       /// Runs in a fixed order: picker refresh, then the failed-count, UDF and reference fetches
       /// one after another, and the tile update last, so tile rules use the picker contents
       /// refreshed at the start of this call.
       /// </summary>
       protected async override void OnAppearing()
       {
            base.OnAppearing();
            this.pageHeader.GetLocationPicker().UpdatePickerContent();
            await DataManager.Instance.GetFailedTransactionCount(Settings.CurrentLocationID);
            await GetUdfs();
            await GetReferences();
            UpdateButtonStatus();
        }

        private async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            await HandleLogout();
        }

        private async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            // Disabling the whole page blocks a second tap from pushing a second page; IsEnabled
            // is restored once PushAsync completes, which is when the push finishes, not when the
            // settings page is closed.
            IsEnabled = false;
           SettingPage settingPage = new SettingPage();
            await this.Navigation.PushAsync(settingPage);
            IsEnabled = true;
        }

        private async void OnIssueButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            // The same pattern is used by every tile handler below: set the flow type, push the
            // search page with a localized title, then re-enable the page.
            this.configuration.TransactionType = TransactionType.Issue;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.IssueLabel,null, null);
            
            
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnReturnButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Return;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.ReturnLabel, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnCheckStockButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.CheckStock;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.CheckStockButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnRecieveButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Receive;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.RecieveButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }
        private async void OnTransferButtonClicked(object sender, EventArgs args)
        {
            
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Transfer;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.TransferButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnDestockButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.Destock;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.DestockTitle, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnSupplimentalRestockButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.SupplementalRestock;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.SupplementalRestockTitle, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnCycleCountButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.CycleCount;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.CycleCountTitle, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        private async void OnReplenishmentButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.FreeIssueReplenishment;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.IssueRepLabel, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }
        private async void OnTransactionButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            this.configuration.TransactionType = TransactionType.ViewTransactions;
            OptionSearchPage optionSearchPage = new OptionSearchPage(AppResources.TransactionsButton, null, null);
            await this.Navigation.PushAsync(optionSearchPage);
            IsEnabled = true;
        }

        /// <summary>
        /// Each branch first forces some tiles on or off, then SetButtonStatus overrides specific
        /// tiles from permissions, so the later call wins. Example: for a FreeIssue location
        /// replenishment is set enabled, but if CanFreeIssue returns false it ends disabled at
        /// opacity 0.5. Check stock is governed only by CanViewInventory in all branches, and the
        /// transactions tile is never touched here.
        /// </summary>
        private void updateButtonsAsPerLocation(Loc location)
        {
            SetButtonStatus(checkStockButton, checkStockFrame, utility.CanViewInventory());
            if (location._Type == LocationType.FreeIssue)
            {
                // Transfer is not in this list, yet its frame is dimmed on the next lines; its
                // final state still comes from the CanCreateTransferRequisitions call below.
                issueButton.IsEnabled = returnButton.IsEnabled = destockButton.IsEnabled = supplimentalRestockButton.IsEnabled = cycleCountButton.IsEnabled = false;
                replenishmentButton.IsEnabled = true;

                issueFrame.Opacity = returnFrame.Opacity = destockFrame.Opacity = supplimentalRestockFrame.Opacity = cycleCountFrame.Opacity = transferFrame.Opacity = 0.5;
                replenishmentFrame.Opacity = 1;

                
                SetButtonStatus(recieveButton, receiveFrame, utility.CanReceive());
                SetButtonStatus(replenishmentButton, replenishmentFrame, utility.CanFreeIssue());
                SetButtonStatus(transferButton, transferFrame, utility.CanCreateTransferRequisitions());
            }
            else if (location._Type == LocationType.SafetyExpress || location._Type == LocationType.Sentry)
            {
                // Issue, return, replenishment and transfer stay off for these two location types
                // regardless of permissions; the other transaction tiles depend only on permission
                // checks.
                issueButton.IsEnabled = returnButton.IsEnabled = replenishmentButton.IsEnabled = transferButton.IsEnabled = false;

                issueFrame.Opacity = returnFrame.Opacity = replenishmentFrame.Opacity = transferFrame.Opacity = 0.5;

                SetButtonStatus(recieveButton, receiveFrame, utility.CanReceive());
                SetButtonStatus(supplimentalRestockButton, supplimentalRestockFrame, utility.CanPOU_SafetyRestock());
                SetButtonStatus(destockButton, destockFrame, utility.CanPOU_SafetyDestock());
                SetButtonStatus(cycleCountButton, cycleCountFrame, utility.CanCycleCount(location._Type));
            }
            else
            {
                // Ordinary locations start with these tiles on, then each is narrowed by its own
                // permission check below, while replenishment stays off.
                issueButton.IsEnabled = returnButton.IsEnabled = destockButton.IsEnabled = supplimentalRestockButton.IsEnabled = cycleCountButton.IsEnabled = true;
                replenishmentButton.IsEnabled = false;

                issueFrame.Opacity = returnFrame.Opacity = destockFrame.Opacity = supplimentalRestockFrame.Opacity = cycleCountFrame.Opacity = 1;
                replenishmentFrame.Opacity = 0.5;
                
                SetButtonStatus(issueButton, issueFrame, utility.CanIssue());
                SetButtonStatus(returnButton, returnFrame, utility.CanReturn());
                SetButtonStatus(recieveButton, receiveFrame, utility.CanReceive());
                SetButtonStatus(transferButton, transferFrame, utility.CanCreateAndViewOutBoundTransferRequisitions());
                SetButtonStatus(supplimentalRestockButton, supplimentalRestockFrame, utility.CanRestock());
                SetButtonStatus(destockButton, destockFrame, utility.CanDestock());
                SetButtonStatus(cycleCountButton, cycleCountFrame, utility.CanCycleCount(location._Type));
            }
        }
        async void Handle_SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // The as-cast yields null for a missing or non-Loc selection, and such events leave
            // the tiles unchanged.
            var location = e.SelectedItem as Loc;
            if (location != null)
            {
                updateButtonsAsPerLocation(location);
            }
        }


        /// <summary>
        /// A tile has exactly two states: enabled at full opacity, or disabled at half opacity as
        /// the visual cue.
        /// </summary>
        void SetButtonStatus(Button button, Frame frame, bool permission)
        {
            if (permission == true)
            {
                button.IsEnabled = true;
                frame.Opacity = 1;
            }
            else
            {
                button.IsEnabled = false;
                frame.Opacity = 0.5;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            App.LoggingService.Debug("HomePage: OnBackButtonPressed()");
            // Returning true marks the hardware back press as handled, so the home page cannot be
            // left by the back button.
            return true;
        }
        async Task HandleLogout()
        {
            // Logout runs only when TapLocked returns true; both early returns and the normal end
            // call TapRelease.
            if (NavigationExtension.TapLocked())
            {
                var trans = await DataManager.Instance.GetOfflineTransactions();
                if (trans != null && trans.Count > 0)
                {
                    // Names come from filtering the synced location list, so several offline
                    // transactions at one location yield that name once. Example: transactions at
                    // IDs 3, 3 and 7 against a list holding 3, 5 and 7 give the names of 3 and 7
                    // joined by a comma. A null list gives an empty name string.
                    var locationIds = trans.Select(x => x.LocationID);
                    var locList = configuration.SyncedLocationList?
                        .Where(x => locationIds.Contains(x.ID))
                        .ToList();
                    var locNames = locList != null ? string.Join(", ", locList.Select(x => (x.DisplayName))) : "";

                    await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice,
                                                                  string.Format(AppResources.CannotLogout, locNames),
                                                                  AppResources.OkButtonTitle);
                    NavigationExtension.TapRelease();
                    return;
                }

                // SSO
                try
                {
                    // Any exception in this block, including a null session list reaching Count,
                    // is swallowed and logout continues.
                    var activeSessions = await DataManager.Instance.UserLoginActiveSession();
                    // multiple active sessions
                    if (activeSessions.Count(x => x.IsActive == true) > 1)
                    {
                        // With more than one active session the user must confirm; answering No
                        // cancels the whole logout, leaving sessions and configuration intact.
                        var r = await CustomAlertManager.Instance.DisplayAlert("", AppResources.SSOMultipleLogout, AppResources.Yes, AppResources.No);
                        if (!r)
                        {
                            NavigationExtension.TapRelease();
                            return;
                        }
                    }

                    await DataManager.Instance.DeleteUserLoginSession();
                    await DataManager.Instance.UserDeleteAllActiveSession();
                }
                catch
                {
                    //ignored
                }
                // Clears configuration, recent searches and the resend flag before swapping the
                // root page, so the next login starts from empty state.
                IsEnabled = false;
                ConfigurationManager.Instance.ClearConfiguration();
                Constants.recentSearchedItems.Clear();
                TermsAndConditionPage.isResendRestricted = false;
                // Replacing MainPage discards the whole current navigation stack, including this
                // page, and roots a new one at LoginPage.
                Application.Current.MainPage = (new NavigationPage(new LoginPage()));
                IsEnabled = true;
            }
            NavigationExtension.TapRelease();
        }

        /// <summary>
        /// Update Button Status as per Location Type
        /// </summary>

        void UpdateButtonStatus()
        {
            // if restarted, selected location id in picker - null
            var locationPicker = this.pageHeader.GetLocationPicker();
            // The direct cast lets null through but throws if the picker holds a non-Loc item,
            // unlike the as-cast in the selection handler.
            var selectedLocation = (Loc)locationPicker.GetSelectedItem();
            if (selectedLocation != null)
            {
                updateButtonsAsPerLocation(selectedLocation);
            }
        }

        // The page's view is built in code by InitializeComponent below (there is no HomePage.xaml).
        PageHeader pageHeader;
        /// <summary>
        /// Each button lies over its same-named frame; the frame's opacity shows the state while
        /// the button's IsEnabled blocks taps. The transactions frame is a local in
        /// InitializeComponent, so no permission rule reaches it.
        /// </summary>
        Frame issueFrame, returnFrame, checkStockFrame, receiveFrame, destockFrame, supplimentalRestockFrame, cycleCountFrame, transferFrame, replenishmentFrame;
        Button issueButton, returnButton, checkStockButton, recieveButton, destockButton, supplimentalRestockButton, cycleCountButton, transferButton, transactionButton, replenishmentButton;

        /// <summary>
        /// With TileFlags, X, Y and width are proportions and height is absolute: the tile fills
        /// the full width at 120 units high, matching the grid row height. The underline has
        /// proportional Y of 1, which puts its 6-unit-high bar at the bottom edge, at full width.
        /// </summary>
        static readonly Rectangle TileBounds = new Rectangle(0, 0, 1, 120);
        static readonly Rectangle UnderlineBounds = new Rectangle(0, 1, 1, 6);
        const AbsoluteLayoutFlags TileFlags = AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional;

        /// <summary>
        /// Lays out seven 120-high rows: the first four rows hold single tiles spanning two
        /// columns, the last three hold two half-width tiles each, and the grid sits in a scroll
        /// view under the header.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var iconColor = Color.FromHex("#D7DBE0");
            var tileGray = Color.FromHex("#9EA7B3");

            pageHeader = new PageHeader
            {
                AutomationId = "PageHeader",
                VerticalOptions = LayoutOptions.Start
            };

            var grid = new Grid
            {
                RowSpacing = 15,
                ColumnSpacing = 8
            };
            for (int row = 0; row < 7; row++)
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(120) });

            issueButton = CreateTileButton("IssueButton", OnIssueButtonClicked);
            issueFrame = CreateTileFrame(Color.FromHex("#F27935"), true, 0, 0, 2);
            issueFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uE008", "IconFont1", 30, Color.FromHex("#F8B995"), "IssueIcon"),
                    CreateTitleLabel("IssueButton", 22, "IssueText")),
                issueButton, null);
            grid.Children.Add(issueFrame);

            returnButton = CreateTileButton("ReturnButton", OnReturnButtonClicked);
            returnFrame = CreateTileFrame(Color.FromHex("#2CAD6B"), true, 1, 0, 2);
            returnFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uE005", "IconFont1", 30, iconColor, "ReturnIcon"),
                    CreateTitleLabel("ReturnButton", 22, "ReturnText")),
                returnButton, null);
            grid.Children.Add(returnFrame);

            checkStockButton = CreateTileButton("CheckStockButton", OnCheckStockButtonClicked);
            checkStockFrame = CreateTileFrame(Color.FromHex("#2F82B2"), true, 2, 0, 2);
            checkStockFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uF0AE", "IconFont2", 30, iconColor, "CheckStockIcon"),
                    CreateTitleLabel("CheckStockButton", 22, "CheckStockText")),
                checkStockButton, null);
            grid.Children.Add(checkStockFrame);

            recieveButton = CreateTileButton("RecieveButton", OnRecieveButtonClicked);
            receiveFrame = CreateTileFrame(tileGray, false, 3, 0, 2);
            receiveFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uE007", "IconFont1", 30, iconColor, "ReceiveIcon"),
                    CreateTitleLabel("RecieveButton", 22, "ReceiveText")),
                recieveButton,
                CreateUnderline((Color)GetStaticResource("greenUnderlineColor")));
            grid.Children.Add(receiveFrame);

            destockButton = CreateTileButton("DestockButton", OnDestockButtonClicked);
            destockFrame = CreateTileFrame(tileGray, false, 4, 0, 1);
            destockFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uF056", "IconFont2", 20, iconColor, "DestockIcon"),
                    CreateTitleLabel("DestockLabel", 16, "DestockText")),
                destockButton,
                CreateUnderline(Color.FromHex("#E54B47")));
            grid.Children.Add(destockFrame);

            supplimentalRestockButton = CreateTileButton("SupplimentRestockButton", OnSupplimentalRestockButtonClicked);
            supplimentalRestockFrame = CreateTileFrame(tileGray, false, 4, 1, 1);
            supplimentalRestockFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uF055", "IconFont2", 20, iconColor, "RestockIcon"),
                    CreateTitleLabel("SupplementalRestockButton", 16, "RestockText")),
                supplimentalRestockButton,
                CreateUnderline(Color.FromHex("#2F82B2")));
            grid.Children.Add(supplimentalRestockFrame);

            cycleCountButton = CreateTileButton("CycleCountButton", OnCycleCountButtonClicked);
            cycleCountFrame = CreateTileFrame(tileGray, false, 5, 0, 1);
            cycleCountFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uF021", "IconFont2", 20, iconColor, "CycleCountIcon"),
                    CreateTitleLabel("CycleCountButton", 16, "CycleCountText")),
                cycleCountButton,
                CreateUnderline(Color.FromHex("#323A45")));
            grid.Children.Add(cycleCountFrame);

            transferButton = CreateTileButton("TransferButton", OnTransferButtonClicked);
            transferFrame = CreateTileFrame(tileGray, false, 5, 1, 1);
            transferFrame.Content = CreateTileLayout(
                CreateTileStack(
                    CreateIconLabel("\uE007", "IconFont1", 20, iconColor, "TransferIcon"),
                    CreateTitleLabel("TransferButton", 16, "TransferText")),
                transferButton,
                CreateUnderline((Color)GetStaticResource("yellowUnderlineColor")));
            grid.Children.Add(transferFrame);

            transactionButton = CreateTileButton("TransactionsButton", OnTransactionButtonClicked);
            var transactionFrame = CreateTileFrame(tileGray, true, 6, 0, 1);
            transactionFrame.Content = CreateTileLayout(
                CreateTileStack(
                    new Image { Source = "" },
                    CreateTitleLabel("TransactionsButton", 16, "FailedTransactionsText")),
                transactionButton, null);
            grid.Children.Add(transactionFrame);

            replenishmentButton = CreateTileButton("ReplenishmentButton", OnReplenishmentButtonClicked);
            replenishmentFrame = CreateTileFrame(tileGray, false, 6, 1, 1);
            var replenishmentStack = CreateTileStack(
                CreateIconLabel("\uF02A", "IconFont2", 20, iconColor, "IssueReplenishmentIcon"),
                CreateTitleLabel("IssueRepLabel", 16, "IssueReplenishmentText"));
            replenishmentStack.HorizontalOptions = LayoutOptions.Center;
            replenishmentFrame.Content = CreateTileLayout(
                replenishmentStack,
                replenishmentButton,
                CreateUnderline(Color.FromHex("#F27935")));
            grid.Children.Add(replenishmentFrame);

            var scrollView = new ScrollView
            {
                BackgroundColor = Color.FromHex("#E5E8ED"),
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = grid
            };

            var mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            RelativeLayout.SetWidthConstraint(mainStack, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(mainStack, Constraint.RelativeToParent(parent => parent.Height));
            mainStack.Children.Add(pageHeader);
            mainStack.Children.Add(scrollView);

            var relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(mainStack, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            SetValue(BasePage.MainContentProperty, relativeLayout);
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application dictionary,
        /// whose indexer throws if the key is absent there too.
        /// </summary>
        object GetStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Runs the XAML translate extension from code with no service provider and casts its
        /// result to a string for the title labels.
        /// </summary>
        static string Translate(string key)
        {
            var extension = new TranslateExtension { Text = key };
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        /// <summary>
        /// Outlined tiles get an outline in the fill colour, so no border shows; the others are
        /// clipped to bounds instead. Grid row, column and span are set here, so adding the frame
        /// to the grid needs no position.
        /// </summary>
        static Frame CreateTileFrame(Color backgroundColor, bool hasOutline, int row, int column, int columnSpan)
        {
            var frame = new Frame
            {
                CornerRadius = 6,
                HasShadow = false,
                BackgroundColor = backgroundColor,
                Padding = new Thickness(0)
            };

            if (hasOutline)
                frame.OutlineColor = backgroundColor;
            else
                frame.IsClippedToBounds = true;

            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, column);
            Grid.SetColumnSpan(frame, columnSpan);

            return frame;
        }

        /// <summary>
        /// Children added later draw on top: the transparent button covers the icon and title so a
        /// tap anywhere on the tile hits it, and the optional underline is drawn above both.
        /// </summary>
        static AbsoluteLayout CreateTileLayout(View content, Button button, BoxView underline)
        {
            var layout = new AbsoluteLayout();
            layout.Children.Add(content, TileBounds, TileFlags);
            layout.Children.Add(button, TileBounds, TileFlags);

            if (underline != null)
                layout.Children.Add(underline, UnderlineBounds, TileFlags);

            return layout;
        }

        /// <summary>
        /// Centres the icon and title vertically within the tile's 120-unit height.
        /// </summary>
        static StackLayout CreateTileStack(View icon, Label title)
        {
            var stack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            stack.Children.Add(icon);
            stack.Children.Add(title);
            return stack;
        }

        /// <summary>
        /// Instance method because the style lookup may use this page's resources.
        /// </summary>
        Label CreateIconLabel(string glyph, string styleKey, double fontSize, Color textColor, string automationId)
        {
            return new Label
            {
                Text = glyph,
                Style = (Style)GetStaticResource(styleKey),
                FontSize = fontSize,
                TextColor = textColor,
                HorizontalTextAlignment = TextAlignment.Center,
                AutomationId = automationId
            };
        }

        /// <summary>
        /// Text is a localized lookup of the key, not the key itself.
        /// </summary>
        static Label CreateTitleLabel(string textKey, double fontSize, string automationId)
        {
            return new Label
            {
                Text = Translate(textKey),
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = fontSize,
                AutomationId = automationId
            };
        }

        /// <summary>
        /// Empty text on a transparent background makes the button an invisible tap target over the
        /// tile content.
        /// </summary>
        static Button CreateTileButton(string automationId, EventHandler clicked)
        {
            var button = new Button
            {
                Text = "",
                AutomationId = automationId,
                BackgroundColor = Color.Transparent
            };
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// Plain coloured bar; its size and position come from UnderlineBounds in CreateTileLayout.
        /// </summary>
        static BoxView CreateUnderline(Color color)
        {
            return new BoxView { BackgroundColor = color };
        }
    }
}
