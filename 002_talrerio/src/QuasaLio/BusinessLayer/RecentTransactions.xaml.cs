/*
 * Shows a location's recent transactions in a list, ten at a time, with a footer button that loads
 * the next ten. The constructor starts the first fetch, and the footer button and the location
 * picker both call the same paging method. That method adds each reply's items to one shared
 * collection bound to the list, and it sets the footer to loading, more or no more data. A
 * generation counter makes any reply that arrives after a location change get thrown away, so old
 * rows never mix into the new list. Tapping a row opens a detail page for that transaction.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im;
using talrerio.im.Entity;
using talrerio.im.DM;
using QuasaLio.Helpers;
using talrerio.im.Helpers;
using talrerio.im.Controls;
using talrerio.im.Utility;

namespace QuasaLio.BusinessLayer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentTransactions : BasePage
    {
        public String titleText;
        private Image loadImage;
        private Button loadButton;
        private Configuration _configuration;
        /// <summary>
        /// startIndex is the offset of the next page and range is the page size. Both are reset to
        /// 0 and 10 when the location changes.
        /// </summary>
        private int startIndex, range, totalRecords;
        private ResponseDetails responseRecentTransactions;
        ObservableCollection<RecentTransaction> recentTransactions;
        /// <summary>
        /// A running number given to each loaded row across pages. The first page gets 0–9 and the
        /// second starts at 10, and it goes back to 0 on a location change.
        /// </summary>
        private int automationIndex = 0;
        /// <summary>
        /// Raised on each location change. A fetch records the value when it starts and drops its
        /// reply if the value has changed by the time the reply arrives.
        /// </summary>
        private int fetchGeneration = 0;
        Common utility = new Common();

        public float EPSILON { get; private set; }
        public RecentTransactions(String title = null)
        {
            InitializeComponent();

            // The list is bound to this one collection, so later pages are appended to it and not
            // swapped in.
            recentTransactions = new ObservableCollection<RecentTransaction>();
            titleText = title;
            this._configuration = ConfigurationManager.Instance.Configuration;
            // The footer must exist before the first fetch, because GetRecentTransactions changes
            // loadButton and loadImage at once.
            recentTransactionsList.Footer = GetFooterButton();
            range = 10;

            pageHeader.GetAppHeader().HeaderSetter(AppResources.RecentTransactionsButton, OnLogoutButtonClicked, OnSettingsButtonClicked);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            this.SetPageHeader(pageHeader);
            pageHeader.GetLocationPicker().SetIndexChangedListener(HandleSelectedIndexChanged);

            recentTransactionsList.ItemsSource = recentTransactions;
            // Clearing the selection at once stops a tapped row from staying highlighted.
            // Navigation is handled by the tapped handler.
            recentTransactionsList.ItemSelected += (sender, e) =>
            {
                ((ListView)sender).SelectedItem = null;
            };

            GetRecentTransactions(startIndex, range);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindLocationDetails();
        }

        /// <summary>
        /// Selects the picker entry whose _Mnemonic matches the configured default location. If
        /// there is no list, or no match (FindIndex returns -1), the picker is left as it is.
        /// </summary>
        private void BindLocationDetails()
        {
            if (_configuration.LocationList != null)
            {
                int index = _configuration.LocationList.FindIndex(x => x._Mnemonic == _configuration.DefaultLocation);
                if (index >= 0)
                {
                    pageHeader.GetLocationPicker().setSelectedIndex(index);
                }
            }
        }

        async void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            // The page stays disabled while navigation runs, so repeated taps cannot start a
            // second pop.
            IsEnabled = false;
            if (Navigation.NavigationStack.Count > 0)
            {
                await Navigation.PopAsync();
            }
            IsEnabled = true;
        }

        async void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            IsEnabled = false;
            // TransactionType is set only after the pop to HomePage has finished.
            await utility.PopToPage(Navigation, typeof(HomePage));
            _configuration.TransactionType = TransactionType.ViewTransactions;
            IsEnabled = true;
        }

        private async void HandleSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Only a Loc selection restarts the list. Paging and the row counter are reset, the
            // generation is raised so any fetch still running is dropped, and the rows are cleared
            // before page one is loaded.
            if (e.SelectedItem is Loc)
            {
                MPLoader.ShowLoader(AppResources.GetRecentTransactions);
                this.startIndex = 0;
                this.range = 10;
                this.automationIndex = 0;
                this.fetchGeneration++;
                this.recentTransactions.Clear();
                await GetRecentTransactions(startIndex, range);
                MPLoader.HideLoader();
            }
        }

        private StackLayout GetFooterButton()
        {
            this.loadButton = new Button()
            {
                Text = AppResources.LoadMoreButtonText,
                BackgroundColor = Color.Transparent,
                TextColor = Color.FromHex("#575757"),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
            };
            loadButton.Clicked += loadButton_Clicked;

            this.loadImage = new Image()
            {
                HeightRequest = 25,
                WidthRequest = 25,
                Source = ImageSource.FromFile("loader.png"),
                Aspect = Aspect.AspectFit,
                StyleId = "loadImage",
            };

            StackLayout footerStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 15, 0, 15),
                Orientation = StackOrientation.Horizontal,
                Children = { loadImage, loadButton },
            };
            return footerStack;
        }

        /// <summary>
        /// Moves the offset forward one page before fetching. With range 10 the offsets go 0, 10,
        /// 20, and so on.
        /// </summary>
        private async void loadButton_Clicked(object sender, EventArgs e)
        {
            startIndex += range;
            await GetRecentTransactions(startIndex, range);
        }

        /// <summary>
        /// With animStatus true, the loader is shown and a looping animation starts on the main
        /// thread. Over 1700 ms it turns a full 360° while its scale goes 1 → 1.29 → 1. The repeat
        /// callback returns true, so it runs until the false branch stops it by name.
        /// </summary>
        private bool SetLoadButtonStatus(string status, bool animStatus)
        {
            if (animStatus)
            {
                this.loadImage.IsVisible = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    var animation = new Animation();
                    animation.Add(0, 0.5, new Animation((double v) => loadImage.Scale = v, 1, 1.29, null, null));
                    animation.Add(0, 1, new Animation((double v) => loadImage.Rotation = v, 0, 360, null, null));
                    animation.Add(0.5, 1, new Animation((double v) => loadImage.Scale = v, 1.29, 1, null, null));
                    animation.Commit(this, "loaderAnimation", 15, 1700, Easing.Linear, (v, c) => loadImage.Scale = 1, () => true);
                });
            }
            else
            {
                this.loadImage.IsVisible = false;
                this.AbortAnimation("loaderAnimation");
            }
            loadButton.Text = status;
            return true;
        }

        private async Task GetRecentTransactions(int startIndex, int range)
        {
            // The button is restored to full opacity before every fetch because an earlier last
            // page may have dimmed it to 0.8. It stays disabled until the reply arrives.
            loadButton.Opacity = 1;
            loadButton.IsEnabled = false;
            // The generation is captured before the await so the check after the reply can see
            // whether a location change happened in between.
            int generation = fetchGeneration;
            var status = SetLoadButtonStatus(AppResources.LoadingText, true);

            responseRecentTransactions = await DataManager.Instance.GetRecentTransactions(_configuration.CurrentCompany, _configuration.DefaultLocation, "Issue,Return", DateTime.UtcNow, DateTime.UtcNow, startIndex, range, _configuration.Token, _configuration.AppEndPoint);
            if (generation != fetchGeneration)
            {
                // A stale reply returns without changing the button or the rows. The newer fetch
                // sets them.
                return;
            }
            loadButton.IsEnabled = true;

            if (responseRecentTransactions?.ResponseMessage?.Body?.Transactions != null
                && responseRecentTransactions?.ResponseMessage?.Body?.Transactions?.Transaction != null)
            {
                // An empty reply on an empty list means the location has no transactions, so the
                // "no items" label replaces the list.
                if (recentTransactions.Count == 0 && responseRecentTransactions?.ResponseMessage?.Body?.Transactions?.Transaction.Count == 0)
                {
                    NoItemFoundLabel.IsVisible = true;
                    recentTransactionsList.IsVisible = false;
                    SetLoadButtonStatus(AppResources.LoadMoreButtonText, false);
                }
                else
                {
                    NoItemFoundLabel.IsVisible = false;
                    recentTransactionsList.IsVisible = true;

                    // A reply with fewer than 10 items is taken as the last page. For example, 7
                    // items are appended with indexes going on from the counter, then the button
                    // shows no more data, is dimmed and is disabled.
                    if (responseRecentTransactions?.ResponseMessage?.Body?.Transactions?.Transaction.Count < 10)
                    {
                        foreach (RecentTransaction bo in responseRecentTransactions?.ResponseMessage?.Body?.Transactions?.Transaction)
                        {
                            bo.AutomationIndex = automationIndex++;
                            this.recentTransactions.Add(bo);
                        }
                        SetLoadButtonStatus(AppResources.NoMoreDataText, false);
                        loadButton.Opacity = 0.8;
                        loadButton.IsEnabled = false;

                        recentTransactionsList.ItemsSource = recentTransactions;
                    }
                    else
                    {
                        // A full page of 10 or more means more may follow, so the button is left
                        // enabled for another load.
                        foreach (RecentTransaction bo in responseRecentTransactions?.ResponseMessage?.Body?.Transactions?.Transaction)
                        {
                            bo.AutomationIndex = automationIndex++;
                            this.recentTransactions.Add(bo);
                        }
                        recentTransactionsList.ItemsSource = recentTransactions;
                        SetLoadButtonStatus(AppResources.LoadMoreButtonText, false);
                    }
                }
            }
            else
            {
                // No transaction body at all is treated as the end when rows are already shown,
                // and as an empty result when there are none.
                if (recentTransactions?.Count > 0)
                {
                    SetLoadButtonStatus(AppResources.NoMoreDataText, false);
                    loadButton.Opacity = 0.8;
                    loadButton.IsEnabled = false;
                }
                else
                {
                    NoItemFoundLabel.IsVisible = true;
                    recentTransactionsList.IsVisible = false;
                    SetLoadButtonStatus(AppResources.LoadMoreButtonText, false);
                }
            }
        }

        async void RecentTransactionsItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only a RecentTransaction item opens the detail page. The page is disabled while the
            // push runs to block taps on a second row.
            if (e.Item is RecentTransaction todo)
            {
                IsEnabled = false;
                var batchPage = new ViewBatchPage(null, null, null, todo);
                await Navigation.PushAsync(batchPage, true);
                IsEnabled = true;
            }
        }
    }
}
