/*
 * A tappable view that shows the display name of the selected entry in a list and hands the choice
 * of entry to a popup. Setting the popup attaches a tap recognizer. A tap then opens the popup
 * with the current index and list, and the popup calls back into DoneHandler, which stores the new
 * index, refreshes the label and raises SelectedIndexChanged. When the device is offline, picking
 * a Loc that is not in the configured synced list shows an alert and leaves the selection as it
 * was. In settings mode a tap skips the popup and only raises TapEventChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuasaLio;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPicker : ContentView
    {
        private CustomPickerPopup _CustomPickerPopup;
        IList _itemSource;
        int _selectedIndex;
        /// <summary>
        /// Raised instead of opening the popup when IsSettings is true.
        /// </summary>
        public EventHandler<EventArgs> TapEventChanged;
        /// <summary>
        /// Raised only from DoneHandler, after a choice is accepted; setting SelectedIndex or
        /// SelectedItem directly does not raise it.
        /// </summary>
        public EventHandler<SelectedItemChangedEventArgs> SelectedIndexChanged;

        private Common utility = new Common();

        public CustomPicker()
        {
            InitializeComponent();
        }

        public CustomPicker(CustomPickerPopup locationPickerPopup)
        {
            InitializeComponent();
            // The popup field is still null here, so InitializePicker returns without wiring a tap
            // handler; wiring happens only when CustomPickerPopUp is set.
            InitializePicker();
        }

        public IList ItemsSource
        {
            get
            {
                return _itemSource;
            }
            set
            {
                // Loc and Company lists get AutomationIndex numbered by position, so a three-item
                // list gets 0, 1 and 2; any other list type is stored untouched. Setting the list
                // does not refresh the label.
                if (value is List<Loc> items)
                {
                    var rowCount = 0;
                    items.ForEach(x => x.AutomationIndex = rowCount++);
                }
                else if (value is List<Company> companyList)
                {
                    var rowCount = 0;
                    companyList.ForEach(x => x.AutomationIndex = rowCount++);
                }
                _itemSource = value;
            }
        }

        public static BindableProperty TextColorProperty =
        BindableProperty.Create(propertyName: "TextColor",
                                returnType: typeof(Color),
                                declaringType: typeof(CustomPicker),
                                defaultValue: Color.Black);
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public static BindableProperty IsSettingsProperty =
        BindableProperty.Create(propertyName: "IsSettings",
                                returnType: typeof(bool),
                                declaringType: typeof(CustomPicker),
                                defaultValue: false);

        public bool IsSettings
        {
            get { return (bool)GetValue(IsSettingsProperty); }
            set { SetValue(IsSettingsProperty, value); }
        }

        public object SelectedItem
        {

            get
            {
                // An index outside the list, or a missing list, gives null.
                if (_itemSource != null && _selectedIndex >= 0 && _selectedIndex < _itemSource.Count)
                {
                    return _itemSource[_selectedIndex];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // IndexOf gives -1 for a value not in the list, and UpdateDisplayLabel then blanks
                // the label.
                var index = _itemSource.IndexOf(value);
                SelectedIndex = index;
            }
        }

        public string Title
        {
            get
            {
                return displayText.Text;
            }

            set
            {
                displayText.Text = value;
            }
        }

        public CustomPickerPopup CustomPickerPopUp
        {
            get { return _CustomPickerPopup; }
            set
            {
                _CustomPickerPopup = value;
                // Setting the popup is what attaches the tap handler and shows the current
                // selection.
                InitializePicker();
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                // Refreshes the label but raises no event.
                UpdateDisplayLabel();
            }
        }

        private async void DoneHandler(object sender, SelectedItemChangedEventArgs e)
        {
            // The offline check applies only when the chosen item is a Loc; other item types pass
            // straight through to the update below.
            if (!utility.IsConnectedToInternet() && _itemSource != null)
            {
                var selectedIndex = _itemSource.IndexOf(e.SelectedItem);
                var selectedLocation = selectedIndex >= 0 ? _itemSource[selectedIndex] : null;

                if (selectedLocation is Loc templocation)
                {
                    // Matches on _Mnemonic. A missing configuration or synced list yields null
                    // here and so leads to the alert.
                    var tempSyncedLocationList = ConfigurationManager.Instance.Configuration?.SyncedLocationList?.FirstOrDefault(x => x._Mnemonic == templocation._Mnemonic);

                    if (tempSyncedLocationList == null)
                    {
                        var unSyncedLocationNameList = ConfigurationManager.Instance.Configuration?.SyncedLocationList?
                                                   .Select(x => x.DisplayName);

                        // The alert lists the display names from SyncedLocationList, for example
                        // "North, South"; with no list the name text is empty.
                        string locationNames = unSyncedLocationNameList != null ? string.Join(", ", unSyncedLocationNameList) : string.Empty;
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle,
                                                                               string.Format(AppResources.CantChangeLocationNotSynced, locationNames),
                                                                               AppResources.OkButtonTitle);

                        // Returning here skips both the index update and SelectedIndexChanged, so
                        // the previous selection stays.
                        return;
                    }
                }
            }

            if (_itemSource != null)
            {
                // An item the list does not contain gives -1, which blanks the label.
                _selectedIndex = _itemSource.IndexOf(e.SelectedItem);
                UpdateDisplayLabel();
            }
            // Raised even when no list is set, with the popup's own event arguments.
            SelectedIndexChanged?.Invoke(sender, e);
        }

        public void OnTapped(object sender, EventArgs e)
        {
            // Nothing happens without a popup or with a missing or empty list.
            if (_CustomPickerPopup != null && _itemSource != null && _itemSource.Count > 0)
            {
                if (IsSettings)
                {
                    //For Settings Popup
                    TapEventChanged?.Invoke(sender, e);
                    return;
                }
                OpenPicker(false);
            }
        }
        public void OpenPicker(bool IsCreateTransfer = false)
        {
            // Assigned on every open so the popup's callback lands in this picker's DoneHandler.
            _CustomPickerPopup.DoneHandler = DoneHandler;
            _CustomPickerPopup.IsCreateTransfer = IsCreateTransfer;
            _CustomPickerPopup.ShowPopup(_selectedIndex, _itemSource);
        }
        private void InitializePicker()
        {
            if (_CustomPickerPopup != null)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += OnTapped;
                touchView.GestureRecognizers.Add(tapGestureRecognizer);
                UpdateDisplayLabel();
            }
        }

        public void UpdateDisplayLabel()
        {
            // Without a popup the label is left alone, so a Title set directly stays visible.
            if (_CustomPickerPopup != null)
            {
                if (_itemSource != null && _itemSource.Count > 0 && _selectedIndex >= 0)
                {
                    // DisplayName is bound at run time, so an item type without that member throws
                    // when the label is refreshed.
                    dynamic item = _itemSource[_selectedIndex];
                    displayText.Text = item.DisplayName;
                }
                else
                {
                    displayText.Text = string.Empty;
                }
            }
        }
    }
}
