/*
 * Builds the item search screen in code: a header and barcode-enabled search entry sit above an
 * item list with an add-to-batch button, a hidden dim layer and a recent-searches panel sit over
 * the list, and hidden scan overlays sit on top.
 */
using talrerio.im.Controls;
using talrerio.im.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    public partial class ItemSearchPage : BasePage
    {
        // The page's view is built in code by InitializeComponent below (there is no ItemSearchPage.xaml).
        PageHeader pageHeader;
        CustomEntry searchBar;
        Label NoItemFoundLabel;
        StackLayout listViewParent;
        Grid gridView;
        NativeListView nativeListView;
        Button addToBatchButton;
        BoxView transparentLayer;
        /// <summary>
        /// Starts hidden with a zero height request, and only its width is constrained, so that
        /// request alone sets its height.
        /// </summary>
        Grid searchListParent;
        ListView recentSearchesListView;
        QuickScanView quickScanView;
        ScanfobView scanfobView;

        /// <summary>
        /// Builds the view tree in code; children added later in a RelativeLayout draw on top, so
        /// quick-scan and scanner panels overlay the content.
        /// </summary>
        private void InitializeComponent()
        {
            var listBackgroundColor = Color.FromHex("#EDEFF2");

            NavigationPage.SetHasNavigationBar(this, false);

            var mainLayout = new RelativeLayout();

            var contentStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            RelativeLayout.SetHeightConstraint(contentStack, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(contentStack, Constraint.RelativeToParent(parent => parent.Width));

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            pageHeader = new PageHeader
            {
                AutomationId = "PageHeader",
                VerticalOptions = LayoutOptions.Start
            };
            headerStack.Children.Add(pageHeader);

            searchBar = new CustomEntry
            {
                AutomationId = "SearchBar",
                HeightRequest = 45d,
                Margin = new Thickness(8d, 5d)
            };
            searchBar.SetValue(CustomEntry.PlaceholderProperty, "Search");
            searchBar.OnTextCompleted += SearchButtonPressed;
            searchBar.OnTextChanged += OnSearchBarTextChanged;
            searchBar.SetValue(CustomEntry.BarcodeActiveProperty, true);
            searchBar.OnHandle_QRCode_Clicked += QRCodeClickedEvent;
            searchBar.OnEntryFocused += SearchBarFocused;
            searchBar.OnEntryUnFocused += SearchBarUnFocused;
            headerStack.Children.Add(searchBar);

            NoItemFoundLabel = new Label
            {
                AutomationId = "NoItemFoundText",
                Margin = new Thickness(0d, 5d, 0d, 0d),
                Text = (string)new TranslateExtension { Text = "SearchItemNotFoundLabel" }.ProvideValue(null),
                IsVisible = false,
                FontSize = 14d,
                TextColor = Color.FromHex("#494949"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            headerStack.Children.Add(NoItemFoundLabel);

            contentStack.Children.Add(headerStack);

            listViewParent = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var listLayout = new RelativeLayout
            {
                BackgroundColor = listBackgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0d
            };

            gridView = new Grid
            {
                Padding = new Thickness(0d, 0d, 0d, 0d),
                BackgroundColor = listBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            RelativeLayout.SetWidthConstraint(gridView, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(gridView, Constraint.RelativeToParent(parent => parent.Height));
            gridView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            nativeListView = new NativeListView
            {
                AutomationId = "NativeItemListView",
                BackgroundColor = listBackgroundColor,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(nativeListView, 0);
            nativeListView.checkBoxItemSelected += OnCheckBoxItemSelectedAsync;
            nativeListView.ItemSelected += OnItemSelected;
            gridView.Children.Add(nativeListView);

            addToBatchButton = new Button
            {
                AutomationId = "AddToBatchButton",
                Text = (string)new TranslateExtension { Text = "AddToBatchText" }.ProvideValue(null),
                BorderRadius = 2,
                BackgroundColor = Color.FromHex("#E06A0A"),
                TextColor = Color.FromHex("#E3E3E3"),
                Margin = new Thickness(10d, 0d, 10d, 10d),
                HeightRequest = 50d
            };
            addToBatchButton.Clicked += btnSebmit_Clicked;
            Grid.SetRow(addToBatchButton, 1);
            gridView.Children.Add(addToBatchButton);

            listLayout.Children.Add(gridView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            transparentLayer = new BoxView
            {
                IsVisible = false,
                BackgroundColor = Color.Black,
                Opacity = 0.4
            };
            RelativeLayout.SetWidthConstraint(transparentLayer, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(transparentLayer, Constraint.RelativeToParent(parent => parent.Height));
            listLayout.Children.Add(transparentLayer, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            searchListParent = new Grid
            {
                IsVisible = false,
                BackgroundColor = listBackgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            RelativeLayout.SetWidthConstraint(searchListParent, Constraint.RelativeToParent(parent => parent.Width));
            searchListParent.HeightRequest = 0d;
            searchListParent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            recentSearchesListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                AutomationId = "RecentSearchesListView",
                RowHeight = 35,
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None
            };
            Grid.SetRow(recentSearchesListView, 0);
            var recentSearchTemplate = new RecentSearchCellTemplate { root = this };
            recentSearchesListView.ItemTemplate = new DataTemplate(recentSearchTemplate.LoadDataTemplate);
            searchListParent.Children.Add(recentSearchesListView);

            listLayout.Children.Add(searchListParent, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width));
            listViewParent.Children.Add(listLayout);
            contentStack.Children.Add(listViewParent);
            mainLayout.Children.Add(contentStack, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            quickScanView = new QuickScanView
            {
                AutomationId = "QuickScanView",
                IsVisible = false
            };
            RelativeLayout.SetHeightConstraint(quickScanView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(quickScanView, Constraint.RelativeToParent(parent => parent.Width));
            mainLayout.Children.Add(quickScanView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            scanfobView = new ScanfobView
            {
                AutomationId = "ScanfobView",
                IsVisible = false
            };
            RelativeLayout.SetHeightConstraint(scanfobView, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(scanfobView, Constraint.RelativeToParent(parent => parent.Width));
            mainLayout.Children.Add(scanfobView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            SetValue(MainContentProperty, mainLayout);
        }
    }
}
