/*
 * Shows a chosen reference and lets the user pick one from a popup list placed in a shared
 * ContentView supplied by the caller. Tapping touchView builds a ReferenceList in that popup, and
 * choosing an item stores it in SelectedRef, shows its DisplayName and hides the popup. In
 * RecentTransactions mode the entry is read-only: no tap listener is attached, and the value
 * arrives only through ShowValueIfExist. Clearing the entry text drops the selection.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Entity;
using talrerio.im.Helpers;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferenceEntry : ContentView
    {
        public List<Ref> _ItemSources;
        public ContentView PopupListContentView;
        public ReferenceList referenceList;
        public Ref SelectedRef { get; set; }
        private Configuration _configuration;
        public ReferenceEntry(List<Ref> itemSources, ContentView contentView)
        {
            InitializeComponent();
            _configuration = ConfigurationManager.Instance.Configuration;
            _ItemSources = itemSources;
            PopupListContentView = contentView;
            // Returning here skips InitializeView, so in this mode the tap listener is never added
            // and the popup can never open.
            if(_configuration.TransactionType==TransactionType.RecentTransactions)
            {
                displayText.IsCrossImageVisible = false;
                displayText.IsEnabled = false;
                return;
            }
            InitializeView();
        }

        void InitializeView()
        {
            AddTouchListener();
        }


        public void ShowValueIfExist(Ref selectRef)
        {
            // Outside RecentTransactions mode this call does nothing; SelectedRef then changes
            // only through the popup or cleared text.
            if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                SelectedRef = selectRef;
                if (SelectedRef != null)
                {
                    displayText.Text = SelectedRef.DisplayName;
                }
            }
        }

        void AddTouchListener()
        {
            TapGestureRecognizer tapGestrure = new TapGestureRecognizer();
            tapGestrure.Tapped += OnTapped;
            touchView.GestureRecognizers.Add(tapGestrure);
        }
        void OnTapped(object sender, EventArgs e)
        {
            // Each tap builds a fresh list that receives the current SelectedRef and
            // OnItemSelected as its callback, replacing whatever the popup held.
            referenceList = new ReferenceList(_ItemSources, OnItemSelected, SelectedRef, PopupListContentView);
            PopupListContentView.IsVisible = true;
            PopupListContentView.Content = referenceList;
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            SelectedRef = e.SelectedItem as Ref;
            if (SelectedRef != null)
            {
                displayText.Text = SelectedRef.DisplayName;
            }
            // The list exists only after a tap, so this guards a call to OnItemSelected that comes
            // before any tap.
            if (referenceList != null)
            {
                referenceList.SearchBarRef.Unfocus();
            }
            PopupListContentView.IsVisible = false;
        }

        internal void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Null or empty text resets SelectedRef, while any other edit keeps the earlier
            // selection.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                SelectedRef = null;
            }
        }
    }
}
