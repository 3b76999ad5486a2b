/*
 * A Xamarin.Forms view that shows the current company and stocking location names and, when
 * tapped, opens a popup picker over the synced location list. The constructor reads the shared
 * configuration, fills the names through UpdatePickerContent, wires the tap recognizer and
 * subscribes to an app message. A tap is refused while failed transactions exist for the current
 * location; otherwise selectedIndexChanged is handed to the popup as its done handler. That
 * handler may ask the user to confirm losing batch items, then writes the chosen location into the
 * configuration and Settings and raises SelectedIndexChanged. _itemsSource and _selectedIndex are
 * shared by UpdatePickerContent, the tap and selection handlers, GetSelectedItem and
 * setSelectedIndex.
 */
using talrerio.im.DM;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPicker : ContentView
    {
        /// <summary>
        /// Captured once in the constructor; the selection handler reads DefaultLocation,
        /// BatchItems and LocationList from it, and UpdatePickerContent replaces its
        /// SyncedLocationList.
        /// </summary>
        private Entity.Configuration configuration;
        /// <summary>
        /// Assigned from outside through LocationPickerPopup; the tap handler dereferences it, so
        /// it must be set before the first tap.
        /// </summary>
        private CustomPickerPopup _locationPickerPopup;
        /// <summary>
        /// Stays null until UpdatePickerContent finds a SyncedLocationList; the popup is shown with
        /// this list.
        /// </summary>
        private IList _itemsSource;
        /// <summary>
        /// Index into _itemsSource, and -1 when FindIndex or IndexOf finds no match;
        /// GetSelectedItem treats a negative value as no selection.
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        /// When true, the selection handler skips the batch-mode check and shows the
        /// destination-change warning instead, without clearing batch items.
        /// </summary>
        public bool IsCreateTransfer { get; set; } = false;

        public CustomPickerPopup LocationPickerPopup { get => _locationPickerPopup; set => _locationPickerPopup = value; }

        /// <summary>
        /// Two-way bindable properties; the XAML reaches them because the constructor sets root's
        /// binding context to this control.
        /// </summary>
        public static readonly BindableProperty CompanyNameProperty = BindableProperty.Create(nameof(CompanyName), typeof(string), typeof(LocationPicker), null, BindingMode.TwoWay, null, null, null, null);
        public static readonly BindableProperty StoreNameProperty = BindableProperty.Create(nameof(StoreName), typeof(string), typeof(LocationPicker), null, BindingMode.TwoWay, null, null, null, null);
        public static readonly BindableProperty PickerEnabledProperty = BindableProperty.Create(nameof(PickerEnabled), typeof(bool), typeof(LocationPicker), true, BindingMode.TwoWay, null, null, null, null);
        public static readonly BindableProperty DropDownImageVisibleProperty = BindableProperty.Create(nameof(DropDownImageVisible), typeof(bool), typeof(LocationPicker), true, BindingMode.TwoWay, null, null, null, null);

        public string CompanyName
        {
            get => (string)GetValue(CompanyNameProperty);
            set => SetValue(CompanyNameProperty, value);
        }

        public string StoreName
        {
            get => (string)GetValue(StoreNameProperty);
            set => SetValue(StoreNameProperty, value);
        }

        public bool PickerEnabled
        {
            get => (bool)GetValue(PickerEnabledProperty);
            set => SetValue(PickerEnabledProperty, value);
        }


        public bool DropDownImageVisible
        {
            get => (bool)GetValue(DropDownImageVisibleProperty);
            set => SetValue(DropDownImageVisibleProperty, value);
        }

        public event EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged;
        public event EventHandler<EventArgs> TappedEvent;

        /// <summary>
        /// Used here only to sort and filter the synced location list.
        /// </summary>
        Common utility = new Common();
        public LocationPicker()
        {
            InitializeComponent();
            root.BindingContext = this;

            configuration = ConfigurationManager.Instance.Configuration;


            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += LocationPicker_Tapped;
            pickerTouchView.GestureRecognizers.Add(tapGestureRecognizer);

            UpdatePickerContent();
            ShowHideBatchModeText();
            // When the message arrives, the handler looks up the active login session whose
            // AppName is "IM", sets IsActive and saves it, and does nothing if there is no such
            // session.
            MessagingCenter.Unsubscribe<App, bool>(this, "UpdateLocationFromFS");
            MessagingCenter.Subscribe<App, bool>(this, "UpdateLocationFromFS", async (sender, arg) =>
            {
                var currentSession = (await  DataManager.Instance.UserLoginActiveSession())?.FirstOrDefault(x => x.AppName == "IM");

                if (currentSession != null)
                {
                    currentSession.IsActive = true;
                    await  DataManager.Instance.UserSaveActiveSession(currentSession);
                }
            });
        }

        /// <summary>
        /// Runs as the popup's done handler. When the sender is App, e is ignored and the location
        /// is picked by fallback: the session mnemonic, then DefaultLocation, then the first entry.
        /// For example, a session mnemonic "B" missing from the list with DefaultLocation "A" gives
        /// "A"; a DefaultLocation missing from the list gives null.
        /// </summary>
        private async void selectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Read before any change so the comparisons below are against the location active
            // before this selection.
            var previousLocation = configuration.DefaultLocation;

            Loc location;
            if (sender is App)
            {
                List<Loc> locations = this.configuration.LocationList;
                var userSession = await DataManager.Instance.UserLoginSession();

                if (userSession != null)
                {
                    var match = locations.FirstOrDefault(x => x._Mnemonic == userSession.Mnemonic);
                    if (match != null)
                    {
                        location = match;
                    }
                    else if (!string.IsNullOrEmpty(configuration?.DefaultLocation))
                    {
                        location = locations.FirstOrDefault(x => x._Mnemonic == configuration?.DefaultLocation);
                    }
                    else
                    {
                        location = locations.FirstOrDefault();
                    }
                }
                else if (!string.IsNullOrEmpty(configuration?.DefaultLocation))
                {
                    location = locations.FirstOrDefault(x => x._Mnemonic == configuration?.DefaultLocation);
                }
                else
                {
                    location = locations.FirstOrDefault();
                }

            }
            else
                location = e.SelectedItem as Loc;

            // With pending batch items, picking the same location or null returns at once; a
            // different location asks the user, and "Yes" clears the batch items, while "No"
            // returns and keeps them.
            if (Settings.BatchMode && !IsCreateTransfer)
            {
                if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                {
                    // When edits exist, a null selection or a failed lookup is ignored here,
                    // before the null-tolerant code further down.
                    if (location == null || location._Mnemonic.Equals(previousLocation))
                    {
                        return;
                    }
                    else if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle, AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No))
                    {
                        if (!location._Mnemonic.Equals(previousLocation))
                            configuration.BatchItems.Clear();
                    }
                    else
                        return;
                }
            }

            // A transfer confirms the destination change but leaves the batch items in place.
            if (IsCreateTransfer)
            {
                if (configuration.BatchItems != null && configuration.BatchItems.Count > 0)
                {
                    if (location == null || location._Mnemonic.Equals(previousLocation))
                    {
                        return;
                    }
                    else if (!await CustomAlertManager.Instance.DisplayAlert(AppResources.WarningProceedOperation, AppResources.ChangeDestinationLocationWarningMsg, AppResources.Yes, AppResources.No))
                        return;
                }
            }

            // IndexOf yields -1 when location is null or not in the list.
            if (_itemsSource != null)
                _selectedIndex = _itemsSource.IndexOf(location);

            // Called even when the location is unchanged or null, in which case a null mnemonic is
            // passed.
            await DataManager.Instance.UpdateStockLocation(location?._Mnemonic);

            if (location != null)
            {
                StoreName = location.DisplayName;

                // Settings and configuration are updated and listeners notified only for a
                // different non-empty mnemonic; re-picking the current location refreshes
                // StoreName alone. The original sender and args are forwarded.
                if (!string.IsNullOrEmpty(location._Mnemonic) && !location._Mnemonic.Equals(configuration.DefaultLocation))
                {
                    Settings.CurrentLocation = configuration.DefaultLocation = location._Mnemonic;
                    Settings.CurrentLocationID = location.ID;
                    ConfigurationManager.Instance.Configuration.DefaultLocationID = location.ID;
                    SelectedIndexChanged?.Invoke(sender, e);
                }
            }

            // Uses Settings.CurrentLocationID, which still holds the previous location when
            // nothing changed above.
            await DataManager.Instance.GetFailedTransactionCount(Settings.CurrentLocationID);
        }

        /// <summary>
        /// Set behavior to capture click event for stocking location control from screen
        /// </summary>
        /// <param name="indexChangedListener">change listener</param>
        public void SetIndexChangedListener(EventHandler<SelectedItemChangedEventArgs> indexChangedListener)
        {
            // Each call adds another handler, so registering the same listener twice makes it run
            // twice per change.
            this.SelectedIndexChanged += indexChangedListener;
        }

        public void SetTappedEventListener(EventHandler<EventArgs> tappedEvent)
        {
            this.TappedEvent += tappedEvent;
        }

        /// <summary>
        /// TappedEvent fires before the failed-transaction check, so listeners see every tap,
        /// including refused ones.
        /// </summary>
        private async void LocationPicker_Tapped(object sender, EventArgs e)
        {
            TappedEvent?.Invoke(sender, e);

            App.LoggingService.Debug($"{nameof(LocationPicker_Tapped)}()");

            var failedTransactions = await DataManager.Instance.GetFailedTransactionsBasedLocation(Settings.CurrentLocationID);
            // Changing location is refused while the current location has failed transactions; the
            // notice names it from SyncedLocationList, or leaves the name empty if it is not
            // found.
            if (failedTransactions != null && failedTransactions.Count > 0)
            {
                var currentSyncedLocation = configuration.SyncedLocationList?.FirstOrDefault(x => x.ID == Settings.CurrentLocationID);
                App.LoggingService.Debug($"{nameof(LocationPicker_Tapped)}() offline trans count: {failedTransactions.Count}");
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleNotice,
                    string.Format(AppResources.CannotChangeLocation, currentSyncedLocation?.DisplayName),
                    AppResources.OkButtonTitle);
                return;
            }

            // Reassigned on every tap so the popup's result always comes back to this control.
            _locationPickerPopup.DoneHandler = selectedIndexChanged;

            // Recomputed from DefaultLocation on each tap, overriding any value set by
            // setSelectedIndex; a default that is missing from the list gives -1.
            if (!string.IsNullOrEmpty(configuration.DefaultLocation) && _itemsSource != null)
                _selectedIndex = _itemsSource.IndexOf(configuration.SyncedLocationList?.FirstOrDefault(x => x._Mnemonic == configuration.DefaultLocation));


            _locationPickerPopup.ShowPopup(_selectedIndex, _itemsSource);
        }

        /// <summary>
        /// Update Location picker control
        /// </summary>
        public void UpdatePickerContent()
        {
            // With no companies loaded, nothing is updated, including the location fields.
            if (configuration.Companies == null)
                return;

            // Update name of company and stocking location from configuration
            var companyIndex = configuration.Companies.FindIndex(x => x._Mnemonic == configuration.CurrentCompany);
            // An unknown current company leaves the company name empty.
            CompanyName = companyIndex >= 0 ? configuration.Companies[companyIndex]._Name : string.Empty;

            if (configuration.SyncedLocationList != null)
            {
                // The sorted, filtered list replaces the configured one, so the indices below
                // match what the popup shows.
                configuration.SyncedLocationList = utility.GetSortedFilteredLocationList(configuration.SyncedLocationList);

                var locationIndex = configuration.SyncedLocationList.FindIndex(x => x._Mnemonic == configuration.DefaultLocation);
                StoreName = locationIndex >= 0 ? configuration.SyncedLocationList[locationIndex].DisplayName : string.Empty;
                // Clears IsSelected on every entry before the list becomes the picker's source.
                configuration.SyncedLocationList?.ForEach(obj => obj.IsSelected = false);

                _itemsSource = configuration.SyncedLocationList;
                _selectedIndex = locationIndex;
            }
        }

        public void ShowHideBatchModeText()
        {
            // Reads Settings.BatchMode only when called, so the label does not follow later mode
            // changes on its own.
            if (Settings.BatchMode)
                batchLabel.IsVisible = true;
            else
                batchLabel.IsVisible = false;
        }

        public object GetSelectedItem()
        {
            // Returns null when no list is loaded or the index is -1.
            if (_itemsSource != null && _selectedIndex >= 0)
                return _itemsSource[_selectedIndex];
            else
                return null;
        }

        /// <summary>
        /// Stores the index without validation; the next tap recomputes it whenever DefaultLocation
        /// is non-empty.
        /// </summary>
        public void setSelectedIndex(int index)
        {
            _selectedIndex = index;
        }
    }
}
