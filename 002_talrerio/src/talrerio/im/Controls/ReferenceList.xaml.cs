/*
 * Shows a searchable list of Ref items in a layout that hides a caller-supplied popup view when
 * tapped. The constructor numbers the items, binds them and wires the caller's selection handler.
 * Search text filters by case-insensitive substring on _Value, and clearing it restores the full
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using talrerio.im.Entity;

namespace talrerio.im.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReferenceList : RelativeLayout
	{
		/// <summary>
		/// Full unfiltered list, null when the constructor receives null.
		/// </summary>
		List<Ref> _ItemSource; 
		public SearchBar SearchBarRef;

		public ReferenceList(List<Ref> refs, EventHandler<SelectedItemChangedEventArgs> indexChangedListener, Ref selectedRef, ContentView PopupListContentView)
		{
			InitializeComponent();

			int automationIndex = 0;
			if (refs != null) {
				// Indexes run 0, 1, 2 in list order.
				refs.ForEach(reference => reference.AutomationIndex = automationIndex++);
			}

			_ItemSource = refs;
			searchList.ItemsSource = _ItemSource;
			searchList.ItemSelected += indexChangedListener;
			searchList.SelectedItem = selectedRef;
			SearchBarRef = searchBar;

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (sender, e) =>
			{
				PopupListContentView.IsVisible = false;
			};
			this.tappableLayout.GestureRecognizers.Add(tapGestureRecognizer);
		}

		public void SearchButtonPressed(object sender, EventArgs e)
		{
			var searchBar = (SearchBar)sender;
			// Blank or whitespace-only text leaves the current list as it is.
			if (!String.IsNullOrWhiteSpace(searchBar.Text)) {
				SearchText(searchBar.Text);
			}
		}

		public void OnSearchBarTextChanged(object sender, TextChangedEventArgs e)
		{
			if (String.IsNullOrEmpty(e.NewTextValue))
			{
				NoItemFoundLabel.IsVisible = false;

				// Assigning null first makes the list view reload even though the same list
				// instance is bound again.
				searchList.ItemsSource = null;
				searchList.ItemsSource = _ItemSource;
				return;
			}
			else
			{
				SearchText(searchBar.Text);

				return;
			}
		}

		void SearchText(string text)
		{
			var newList = new List<Ref>();
			int automationIndex = 0;

			foreach (Ref reference in _ItemSource ?? new List<Ref>())
			{
				if (reference._Value.ToUpper().Contains(text.ToUpper()))
				{
					// Matches are renumbered from 0, so matches at positions 1 and 4 get indexes 0
					// and 1.
					reference.AutomationIndex = automationIndex++;
				    newList.Add(reference);
				}
			}

			if (newList.Count == 0)
			{
				NoItemFoundLabel.IsVisible = true;
			}
			else
			{
				NoItemFoundLabel.IsVisible = false;
			}

			searchList.ItemsSource = null;
            searchList.ItemsSource = newList;
		}
	}
}
