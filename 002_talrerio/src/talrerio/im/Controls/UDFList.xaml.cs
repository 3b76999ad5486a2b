using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UDFList : RelativeLayout
    {
        List<Entity.PopUpContentModel> _ItemSource;

        public SearchBar SearchBarRef;
        /// <summary>
        /// Pop up content that appears when a finalizable field is clicked.
        /// A search field appears to find a specific pop up item.
        /// </summary>
        /// <param name="udfs">List of select items.</param>
        /// <param name="indexChangedListener">Index that changed event.</param>
        /// <param name="doneButtonClicked">The done button clicked event.</param>
        /// <param name="PopupListContentView">The view that holds the pop up.</param>
        /// <param name="entryRef">The Entry instance</param>
        public UDFList(List<Entity.PopUpContentModel> udfs, EventHandler<SelectedItemChangedEventArgs> indexChangedListener, EventHandler doneButtonClicked, ContentView PopupListContentView, UDFEntry entryRef)
        {
            InitializeComponent();

            if (udfs != null)
            {
                int automationIndex = 0;
                // Numbers the caller's items 0, 1, 2… in list order. These values feed the
                // AutomationId of each row.
                udfs.ForEach(udf => udf.AutomationIndex = automationIndex++);
            }

            _ItemSource = udfs;
            searchList.ItemsSource = _ItemSource;
            searchList.ItemSelected += indexChangedListener;
            doneButton.Clicked += doneButtonClicked;

            SearchBarRef = this.searchBar;

            // To handle when a user presses outside of the popup and to dismiss the popup
            var tapGestureRecognizer = new TapGestureRecognizer();
            // tappableLayout fills the whole parent behind the Frame, so any tap that misses the
            // Frame hides the popup's container.
            tapGestureRecognizer.Tapped += (sender, e) => 
            {
                PopupListContentView.IsVisible = false;
            };
			tappableLayout.GestureRecognizers.Add(tapGestureRecognizer);
        }



        public void SearchButtonPressed(object sender, EventArgs e)
        {
            var searchBar = (SearchBar)sender;

            // A blank or whitespace-only search leaves the current list unchanged.
            if (!string.IsNullOrWhiteSpace(searchBar.Text))
            {
                SearchText(searchBar.Text);
            }
        }

        public void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                NoItemFoundLabel.IsVisible = false;

                // _ItemSource is the same list instance already bound, so it is nulled first to
                // force the list to redraw in full.
                searchList.ItemsSource = null;
                searchList.ItemsSource = _ItemSource;
            }
            else
            {
                SearchText(searchBar.Text);
            }
        }

        private void SearchText(string text)
        {
            List<Entity.PopUpContentModel> resultItems = new List<Entity.PopUpContentModel>();
            int automationIndex = 0;
            if (_ItemSource != null)
            {
                foreach (var item in _ItemSource)
                {
                    // Matches a substring anywhere in DisplayVal, ignoring case.
                    if (item.DisplayVal.ToUpper().Contains(text.ToUpper()))
                    {
                        // Matches are numbered by their position in the filtered list. For
                        // example, items at positions 2 and 5 become 0 and 1, giving
                        // UDFList_ViewCell_0 and UDFList_ViewCell_1.
                        item.AutomationIndex = automationIndex++;
                        resultItems.Add(item);
                    }
                }
            }

            // This also shows when _ItemSource is null.
            if (resultItems.Count == 0)
            {
                NoItemFoundLabel.IsVisible = true;
            }
            else
            {
                NoItemFoundLabel.IsVisible = false;
            }

            // Clearing ItemsSource before assigning makes the ListView rebuild its cells, so the
            // renumbered AutomationIndex values show up in the cell ids.
            searchList.ItemsSource = null;
            searchList.ItemsSource = resultItems;
        }
    }
}
