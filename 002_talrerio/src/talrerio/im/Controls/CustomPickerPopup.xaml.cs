/*
 * A popup list picker. ShowPopup loads a list, optionally preselects and scrolls to one item, and
 * makes the view visible. OnItemSelected marks the tapped item through its IsSelected property and
 * reports the choice through DoneHandler, either at once or via OnDoneClicked. After that, CleanUp
 * clears the mark. The search bar filters the loaded list by DisplayName when its items are
 * Company or Loc objects, and it shows a label when nothing matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using talrerio.im.Data;
using talrerio.im.Entity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPickerPopup : ContentView
	{
        private Binding _itemDisplayBinding;
        public Binding ItemDisplayBinding
        {
            get { return _itemDisplayBinding; }
            set
            {
                _itemDisplayBinding = value;
            }
        }
        private static readonly uint ANIMATION_DURATION = 250;
        private double _viewHeight;

        /// <summary>
        /// Held as dynamic, so IsSelected is resolved at run time; an item without a settable
        /// IsSelected throws, and the surrounding catch logs it.
        /// </summary>
        private dynamic PrevSelectedItem;
        /// <summary>
        /// The unfiltered list from the last ShowPopup; clearing the search text restores it.
        /// </summary>
        private IEnumerable originalItemsSource;
        private IList searchedList;
        private List<Company> companiesList;
        private List<Loc> locationList;

        public bool IsCreateTransfer = false;

        /// <summary>
        /// Set to false by ShowPopup when it preselects an item, and set to true after each handled
        /// selection; it decides whether a tap reports through OnDoneClicked.
        /// </summary>
        private bool isSelectingItem;

        public CustomPickerPopup()
        {
            InitializeComponent();

            var grCancel = new TapGestureRecognizer();
            grCancel.Tapped += OnCancelClicked;
            var grDone = new TapGestureRecognizer();
            grDone.Tapped += OnDoneClicked;

            _viewHeight = Height;
        }

        public EventHandler CancelHandler;
        public EventHandler<SelectedItemChangedEventArgs> DoneHandler;

        public object SelectedItem => PickerListView.SelectedItem;

        #region Picker Methods

        /// <summary>
        /// Hides the popup, then notifies CancelHandler, then clears the marked item, in that
        /// order.
        /// </summary>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            HidePopup();

            CancelHandler?.Invoke(sender, e);
            CleanUp();
        }

        private void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                // Hides before notifying, so DoneHandler sees the popup already closed; an
                // exception anywhere here is only logged, and CleanUp is then skipped.
                HidePopup();
                if (PickerListView.ItemsSource != null)
                {
                    var selectedIndex = PickerListView.ItemsSource.Cast<object>().ToList().IndexOf(PickerListView.SelectedItem);
                    DoneHandler?.Invoke(sender, new SelectedItemChangedEventArgs(PickerListView.SelectedItem));
                }

                CleanUp();
            }
            catch (Exception ex)
            {
                App.LoggingService.Debug("custom picker selection done" + ex.StackTrace);
            }
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                App.LoggingService.Debug("in onItemSelected() ");
                // Unmarks the earlier choice so only one item shows IsSelected at a time.
                if (PrevSelectedItem != null)
                {
                    App.LoggingService.Debug("reseting  prev selection ");
                    PrevSelectedItem.IsSelected = false;
                }

                if (e != null && e.SelectedItem != null)
                {
                    PrevSelectedItem = e.SelectedItem;
                    PrevSelectedItem.IsSelected = true;
                    var itemsource = PickerListView.ItemsSource;
                    // Replacing ItemsSource with null and then the same list makes the ListView
                    // rebuild its rows so the changed IsSelected value is shown.
                    PickerListView.ItemsSource = null;
                    PickerListView.ItemsSource = itemsource;

                    PickerListView.SelectedItem = e.SelectedItem;
                    PickerListView.ScrollTo(e.SelectedItem, ScrollToPosition.MakeVisible, false);

                    // In transfer mode the first tap reports the choice at once; later taps report
                    // through OnDoneClicked below.
                    if (IsCreateTransfer && !isSelectingItem)
                    {
                        HidePopup();
                        if (PickerListView.ItemsSource != null)
                        {
                            var selectedIndex = PickerListView.ItemsSource.Cast<object>().ToList().IndexOf(PickerListView.SelectedItem);
                            DoneHandler?.Invoke(sender, new SelectedItemChangedEventArgs(PickerListView.SelectedItem));
                        }
                    }

                    // With isSelectingItem already true, OnDoneClicked hides the popup, reports
                    // the item and runs CleanUp, which clears PrevSelectedItem.
                    if (isSelectingItem)
                    {
                        OnDoneClicked(sender, e);
                    }
                    isSelectingItem = true;

                    ((ListView)sender).SelectedItem = null;
                }

                // A null selection, such as the one produced by clearing SelectedItem above, keeps
                // the last chosen item marked.
                if (e.SelectedItem == null && PrevSelectedItem != null)
                {
                    PrevSelectedItem.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                App.LoggingService.Debug("scroll to exception" + ex.StackTrace);
            }
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// selectedIndex counts from zero into itemsSource; a negative value such as -1 shows the
        /// list with nothing preselected and leaves isSelectingItem unchanged.
        /// </summary>
        public void ShowPopup(int selectedIndex, IList itemsSource)
        {
            App.LoggingService.Debug("showpopup()");
            PickerListView.ItemsSource = null;
            PickerListView.ItemsSource = itemsSource;
            originalItemsSource = PickerListView.ItemsSource;
            if (selectedIndex >= 0 && itemsSource != null && itemsSource.Count > 0)
            {
                isSelectingItem = false;
                PickerListView.SelectedItem = itemsSource[selectedIndex];
                if (PrevSelectedItem != null)
                {
                    // Re-marks an item left over from a previous opening. After CleanUp,
                    // PrevSelectedItem is null, so nothing is re-marked.
                    PrevSelectedItem.IsSelected = true;
                }

                try
                {
                    PickerListView.ScrollTo(itemsSource[selectedIndex], ScrollToPosition.MakeVisible, false);
                }
                catch (Exception ex)
                {
                    App.LoggingService.Debug("ShowPopup scrollto " + ex.StackTrace);
                }
            }

            // The search text and the no-match label are reset only when the popup opens from
            // hidden, so a call while it is visible keeps the typed text.
            if (!IsVisible)
            {
                NoItemFoundLabel.IsVisible = false;
                searchBar.Text = string.Empty;
                IsVisible = true;
            }


            PickerListView.ItemsSource = null;
            PickerListView.ItemsSource = itemsSource;
            // Recorded after the final assignment so that searching always filters the full list
            // passed in.
            originalItemsSource = PickerListView.ItemsSource;

        }

        public void HidePopup()
        {
            searchBar.Unfocus();
            IsVisible = false;
        }

        /// <summary>
        /// Dropping the reference as well as clearing IsSelected keeps the next ShowPopup from
        /// marking a stale item.
        /// </summary>
        private void CleanUp()
        {
            App.LoggingService.Debug("CleanUp() ");
            if (PrevSelectedItem != null)
            {
                App.LoggingService.Debug("reseting  prev selection ");
                PrevSelectedItem.IsSelected = false;
                PrevSelectedItem = null;
            }

            PickerListView.SelectedItem = null;
        }


        #endregion

        #region Search Bar Events
        public void SearchButtonPressed(object sender, EventArgs e)
        {
            //Searches for company 
            var searchBar = (SearchBar)sender;
            // Whitespace-only text is ignored here, whereas OnSearchBarTextChanged still filters
            // on it.
            if (!string.IsNullOrWhiteSpace(searchBar.Text))
            {
                SearchText(searchBar.Text);
            }
        }

        public void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue;
            // An empty search restores the full list and hides the no-match label instead of
            // filtering.
            if (string.IsNullOrEmpty(text))
            {
                NoItemFoundLabel.IsVisible = false;
                PickerListView.ItemsSource = null;
                PickerListView.ItemsSource = originalItemsSource;
                return;
            }
            SearchText(text);
        }

        private void SearchText(string text)
        {
            var Items = originalItemsSource.Cast<object>();

            // An empty list leaves the view and the label unchanged.
            if (Items.Any())
            {
                var o = Items.FirstOrDefault();


                // Only the runtime type of the first item is checked, and only for an exact match,
                // so subclasses are not filtered. For any other type, searchedList keeps whatever
                // an earlier search left in it.
                if (o.GetType() == typeof(Company))
                {
                    companiesList = originalItemsSource.Cast<Company>().ToList();
                    // The match is a case-insensitive substring test: the text "ab" becomes "AB"
                    // and is found in "LAB ROOM".
                    searchedList = (companiesList.Where(x => x.DisplayName.ToUpper().Contains(text.ToUpper()))).ToList();
                }
                else if (o.GetType() == typeof(Loc))
                {
                    locationList = originalItemsSource.Cast<Loc>().ToList();
                    searchedList = (locationList.Where(x => x.DisplayName.ToUpper().Contains(text.ToUpper()))).ToList();
                }

                if (searchedList != null && searchedList.Count > 0)
                {
                    NoItemFoundLabel.IsVisible = false;
                }
                else
                {
                    NoItemFoundLabel.IsVisible = true;
                }
                PickerListView.ItemsSource = null;
                PickerListView.ItemsSource = searchedList;
            }
        }

        #endregion

        /// <summary>
        /// Only hides the view. Unlike OnCancelClicked, it neither calls CancelHandler nor runs
        /// CleanUp, so the marked item and PrevSelectedItem remain.
        /// </summary>
        private void Handle_Tapped(object sender, EventArgs e)
        {
            HidePopup();
        }
    }
}
