/*
 * Shows a paged list of users fetched from DataSource.GetUserList, with a load-more button and a
 * search field. The constructor and the search handlers reset paging state and call
 * BindUserDetails, and LoadClicked advances startIndex before calling it again. BindUserDetails
 * works out the page size, shows the shared loader, fetches a page, removes or marks the current
 * user, appends the rows and updates the button. Tapping a row raises UserListSelected with the
 * tapped User.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using talrerio.im.Controls;
using talrerio.im.Entity;
using talrerio.im.Utility;
using QuasaLio;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDetails : BasePage
    {
        public Configuration configuration;

        /// <summary>
        /// Offset of the page to fetch next; LoadClicked advances it by range, and searching or
        /// clearing the search resets it to 0.
        /// </summary>
        private int startIndex;
        /// <summary>
        /// Total match count from the last response (Item2), used to shorten the final page
        /// request.
        /// </summary>
        private int totalRecords;
        private int range = 10;
        private int userCount = 1;
        private User currentUser;
        ObservableCollection<User> userListSource = new ObservableCollection<User>();
        string _loadButtonStatus = AppResources.LoadMoreButtonText;

		public event EventHandler<User> UserListSelected;

        public string LoadButtonStatus
        {
            get { return _loadButtonStatus; }
            set
            {
                _loadButtonStatus = value;
                OnPropertyChanged(nameof(LoadButtonStatus));
            }
        }

        /// <summary>
        /// When a current user is given, it is flagged IsCurrentUser and pinned at the top of the
        /// unsearched list.
        /// </summary>
        public UserDetails(User currentUser = null)
        {
            InitializeComponent();
            BindingContext = this;

            if (currentUser != null)
            {
                this.currentUser = currentUser;
                this.currentUser.IsCurrentUser = true;
            }
            pageHeader.GetAppHeader().HeaderSetter(AppResources.SelectUserTitle, OnLogoutButtonClicked);
            SetPageHeader(pageHeader);
            pageHeader.GetLocationPicker().PickerEnabled = false;
            pageHeader.GetLocationPicker().DropDownImageVisible = false;
            userList.ItemsSource = userListSource;
            // Clears the selection straight away so no row stays highlighted; taps are handled in
            // UserListItemTapped instead.
            userList.ItemSelected += (sender, e) =>
            {
                ((ListView)sender).SelectedItem = null;
            };

            BindUserDetails(startIndex, range);
		}

        async Task BindUserDetails(int? startIndex, int? range, string searchItem = null, bool showProgressBar = true)
        {
            int recordsToFetch;
            (List<User>, int) response;
            // Only the first page of an unsearched list gets the pinned current user, so it is
            // added once, above the fetched rows.
            if (string.IsNullOrEmpty(searchBar.TextField.Text) && startIndex == 0 && currentUser != null)
            {
                userListSource.Add(currentUser);
            }

            loadButton.Opacity = 1;
            loadButton.IsEnabled = true;
            await SetLoadButtonStatus(AppResources.LoadingText, true);

            // On the first page totalRecords is not known yet, so a full range is requested.
            // Example: totalRecords 25, startIndex 20, range 10 gives 30 > 25, so only 5 are
            // requested.
            if (startIndex == 0)
            {
                recordsToFetch = range.Value;
            }
            else if ((startIndex + range) > totalRecords)
            {
                recordsToFetch = totalRecords - startIndex.Value;
            }
            else
            {
                recordsToFetch = range.Value;
            }

			// The loader is shown only if it is not already visible and the caller asked for it;
			// LoadClicked passes false and relies on the button animation.
			if(!AppLoaderViewModel.Instance.LoaderVisibility && showProgressBar)
			{
				AppLoaderViewModel.Instance.LoaderVisibility = true;
				AppLoaderViewModel.Instance.LoadingLabelText = AppResources.GettingUsers;
			}

			DataSource db = new DataSource(null, startIndex, recordsToFetch);
            response = await db.GetUserList(searchItem);

			// The loader is hidden after every fetch, including one the caller asked not to show
			// it for.
			AppLoaderViewModel.Instance.LoaderVisibility = false;

			totalRecords = response.Item2;
            if(totalRecords == 0)
            {
                NoMatchFoundLabel.IsVisible = true;
                userList.IsVisible = false;
            }
            else
            {
                if (currentUser != null)
                {
                    if(string.IsNullOrWhiteSpace(searchBar.TextField.Text))
                    {
                        // With no search text the current user is already pinned at the top, so
                        // its copy in the fetched page is removed to avoid a duplicate row; names
                        // are compared ignoring case.
                        int index = response.Item1.FindIndex(a => string.Equals(a._UserName, currentUser._UserName, StringComparison.OrdinalIgnoreCase));
                        if (index != -1)
                        {
                            response.Item1.RemoveAt(index);
                        }
                    }
                    else
                    {
                        var currentUserSearch = response.Item1.Find(a => string.Equals(a._UserName, currentUser._UserName, StringComparison.OrdinalIgnoreCase));
                        if (currentUserSearch != null && !string.IsNullOrEmpty(currentUserSearch.FirstLastName))
                        {
                            currentUserSearch.FirstLastName.Insert(currentUserSearch.FirstLastName.Length, " (You)");
                            currentUserSearch.IsCurrentUser = true;
                        }
                    }
                }

                NoMatchFoundLabel.IsVisible = false;
                userList.IsVisible = true;

                    // When startIndex + range reaches the total there are no more pages, so the
                    // rows are appended, the button is dimmed and disabled, and the method
                    // returns. Example: startIndex 0, range 10, total 8 disables it after the
                    // first page.
                    if ((startIndex + range) >= response.Item2)
                    {
                        foreach (var user in response.Item1)
                        {
                            userListSource.Add(user);
                        }
                        await SetLoadButtonStatus(AppResources.NoMoreDataText, false);
                        loadButton.Opacity = .8;
                        loadButton.IsEnabled = false;
                        return;
                    }
                    else
                    {
                      
                        foreach (var user in response.Item1)
                        {
                            userListSource.Add(user);
                        }
                        
                        await SetLoadButtonStatus(AppResources.LoadMoreButtonText, false);
                    }

                // Numbers every row in the list in order, counting on from userCount.
                userListSource?.ForEach(user => user.AutomationIndex = userCount++);
            }
        }

        void OnLogoutButtonClicked(object sender, EventArgs args)
        {
            Navigation.PopAsync();
        }

        async void LoadClicked(object sender, EventArgs e)
        {
            // The offset is advanced before the fetch, so the request starts after the rows
            // already shown.
            startIndex += range;
			if (string.IsNullOrWhiteSpace(searchBar.Text))
			{ 
				await BindUserDetails(startIndex, range, null, false);
			}
			else
			{
				await BindUserDetails(startIndex, range, searchBar.Text, false);
			}
		}

        /// <summary>
        /// With animStatus true the load image is shown and a repeating animation starts; each 1700
        /// ms cycle grows the image to 1.29 and back while turning it 360 degrees. With false the
        /// image is hidden and the animation is stopped by the same name. The method then sets the
        /// button text and returns true.
        /// </summary>
        async Task<bool> SetLoadButtonStatus(string status, bool animStatus)
        {
            if(animStatus)
            {
                loadImage.IsVisible = true;
                Device.BeginInvokeOnMainThread(() => 
                {
                    var animation = new Animation();
                    animation.Add(0, 0.5, new Animation(v => loadImage.Scale = v, 1, 1.29));
                    animation.Add(0, 1, new Animation(v => loadImage.Rotation = v, 0, 360));
                    animation.Add(0.5, 1, new Animation(v => loadImage.Scale = v, 1.29, 1));
                    animation.Commit(this, "loaderAnimation", 15, 1700, Easing.Linear, (v, c) => loadImage.Scale = 1, () => true);
                });
            }
            else
            {
                loadImage.IsVisible = false;
                this.AbortAnimation("loaderAnimation");
            }
            LoadButtonStatus = status;
            await Task.Delay(20);
            return true;
        }

		void UserListItemTapped(object sender, ItemTappedEventArgs e)
		{
			UserListSelected?.Invoke(this, e.Item as User);
		}

		async void SearchBarSearchButtonPressed(object sender, EventArgs e)
		{
            var searchbar = sender as Entry;

			if (!string.IsNullOrWhiteSpace(searchbar.Text))
			{
				// Special characters are replaced in the search text before it is sent. Offset,
				// counter and list are then cleared so the results start from index 0.
				string formattedText = new Common().ReplaceSpecialCharacters(searchbar.Text);
				startIndex = 0;
				userCount = 0;
				userListSource.Clear();
				await BindUserDetails(startIndex, range, formattedText);
			}
        }

        async void SearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            // Emptying the search field reloads the full list from the start, and the current user
            // is pinned again because the text is empty and startIndex is 0.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                startIndex = 0;
                userCount = 0;
                userListSource.Clear();
                await BindUserDetails(startIndex, range);
            }
        }
    }
}
