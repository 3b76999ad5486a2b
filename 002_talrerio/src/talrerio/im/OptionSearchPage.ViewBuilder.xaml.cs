/*
 * Builds the option screen in code: a header over a scrolling column of three tiles for quick
 * scan, search and batch view. In each tile a transparent full-width button sits over the icon and
 * caption to take taps. A small top-right frame shows a failed-transaction or batch count. Two
 * hidden scan overlays are added last so they cover the page when shown.
 */
using global::System;
using global::System.IO;
using global::System.Collections.Generic;
using global::System.Linq;
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using talrerio.im.Listeners;
using talrerio.im.Controls;
using talrerio.im.Helpers;
namespace talrerio.im {
    public partial class OptionSearchPage : BasePage, IFailedCountUpdateListener {

        // The page's view is built in code by InitializeComponent below (there is no OptionSearchPage.xaml).
        PageHeader pageHeader;
        Frame quickButtonFrame, searchButtonFrame, FailedTransactionCountFrame, batchMode;
        Button quickButton, searchButton, batchButton;
        /// <summary>
        /// quickLabel and searchLabel get no Text here, and both count labels start at "0".
        /// </summary>
        Label quickIconLabel, quickLabel, searchIconLabel, searchLabel, failedTransactionCountLabel, batchLabel, batchCount;
        QuickScanView quickScanView;
        ScanfobView scanfobView;

        /// <summary>
        /// Builds the page in code; the two overlays are added after the main stack so they draw
        /// above it, and both stay hidden and fill the parent until shown.
        /// </summary>
        private void InitializeComponent() {
            NavigationPage.SetHasNavigationBar(this, false);
            Style iconStyle = FindStyleResource("IconFont1");

            var relativeLayout = new RelativeLayout();

            var mainStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            pageHeader = new PageHeader {
                StyleId = "pageHeader",
                AutomationId = "PageHeader",
                VerticalOptions = LayoutOptions.Start
            };
            mainStack.Children.Add(pageHeader);

            var scrollView = new ScrollView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20),
                BackgroundColor = Color.FromHex("#EDEEEF")
            };

            var contentStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 10
            };

            // Quick scan tile
            quickButtonFrame = new Frame {
                StyleId = "quickButtonFrame",
                CornerRadius = 6f,
                HasShadow = false,
                HeightRequest = 120,
                OutlineColor = Color.FromHex("#F27935"),
                BackgroundColor = Color.FromHex("#F27935"),
                Padding = new Thickness(0)
            };
            Grid.SetRow(quickButtonFrame, 0);
            Grid.SetColumnSpan(quickButtonFrame, 2);

            var quickLayout = new AbsoluteLayout();

            var quickStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            AbsoluteLayout.SetLayoutBounds(quickStack, new Rectangle(0, 0, 1, 120));
            AbsoluteLayout.SetLayoutFlags(quickStack, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            quickIconLabel = new Label {
                StyleId = "quickIconLabel",
                AutomationId = "QuickScanIcon",
                Text = "\uE02A",
                Style = iconStyle,
                FontSize = 22,
                TextColor = Color.FromHex("#F8B995"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            quickStack.Children.Add(quickIconLabel);

            quickLabel = new Label {
                StyleId = "quickLabel",
                AutomationId = "QuickScanText",
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 22
            };
            quickStack.Children.Add(quickLabel);
            quickLayout.Children.Add(quickStack);

            quickButton = new Button {
                StyleId = "quickButton",
                AutomationId = "QuickScanButton",
                Text = "",
                BackgroundColor = Color.Transparent
            };
            quickButton.Clicked += OnQuickButtonClicked;
            AbsoluteLayout.SetLayoutBounds(quickButton, new Rectangle(0, 0, 1, 120));
            AbsoluteLayout.SetLayoutFlags(quickButton, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            quickLayout.Children.Add(quickButton);

            quickButtonFrame.Content = quickLayout;
            contentStack.Children.Add(quickButtonFrame);

            // Search tile
            searchButtonFrame = new Frame {
                StyleId = "searchButtonFrame",
                CornerRadius = 6f,
                HasShadow = false,
                HeightRequest = 120,
                OutlineColor = Color.FromHex("#9EA7B3"),
                BackgroundColor = Color.FromHex("#9EA7B3"),
                Padding = new Thickness(0)
            };
            Grid.SetRow(searchButtonFrame, 0);
            Grid.SetColumnSpan(searchButtonFrame, 2);

            var searchLayout = new AbsoluteLayout();

            var searchStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            AbsoluteLayout.SetLayoutBounds(searchStack, new Rectangle(0, 0, 1, 120));
            AbsoluteLayout.SetLayoutFlags(searchStack, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            searchIconLabel = new Label {
                StyleId = "searchIconLabel",
                AutomationId = "SearchIcon",
                Text = "\uE02B",
                Style = iconStyle,
                FontSize = 22,
                TextColor = Color.FromHex("#D7DBE0"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            searchStack.Children.Add(searchIconLabel);

            searchLabel = new Label {
                StyleId = "searchLabel",
                AutomationId = "SearchText",
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 22
            };
            searchStack.Children.Add(searchLabel);
            searchLayout.Children.Add(searchStack);

            searchButton = new Button {
                StyleId = "searchButton",
                AutomationId = "SearchButton",
                Text = "",
                BackgroundColor = Color.Transparent
            };
            searchButton.Clicked += OnSearchButtonClicked;
            AbsoluteLayout.SetLayoutBounds(searchButton, new Rectangle(0, 0, 1, 120));
            AbsoluteLayout.SetLayoutFlags(searchButton, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            searchLayout.Children.Add(searchButton);

            FailedTransactionCountFrame = new Frame {
                StyleId = "FailedTransactionCountFrame",
                CornerRadius = 5f,
                HasShadow = false,
                Margin = new Thickness(8),
                Padding = new Thickness(3),
                BackgroundColor = Color.FromHex("#7C8897")
            };
            AbsoluteLayout.SetLayoutBounds(FailedTransactionCountFrame, new Rectangle(1, 0, 40, 42));
            AbsoluteLayout.SetLayoutFlags(FailedTransactionCountFrame, AbsoluteLayoutFlags.PositionProportional);

            failedTransactionCountLabel = new Label {
                StyleId = "failedTransactionCountLabel",
                AutomationId = "FailedTransactionsCount",
                Text = "0",
                TextColor = Color.White,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            FailedTransactionCountFrame.Content = failedTransactionCountLabel;
            searchLayout.Children.Add(FailedTransactionCountFrame);

            searchButtonFrame.Content = searchLayout;
            contentStack.Children.Add(searchButtonFrame);

            // Batch tile
            batchMode = new Frame {
                StyleId = "batchMode",
                CornerRadius = 6f,
                HasShadow = false,
                HeightRequest = 120,
                OutlineColor = Color.FromHex("#9EA7B3"),
                BackgroundColor = Color.FromHex("#9EA7B3"),
                Padding = new Thickness(0)
            };
            Grid.SetRow(batchMode, 0);
            Grid.SetColumnSpan(batchMode, 2);

            var batchLayout = new AbsoluteLayout();

            var batchStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            AbsoluteLayout.SetLayoutBounds(batchStack, new Rectangle(0, 0, 1, 120));
            AbsoluteLayout.SetLayoutFlags(batchStack, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            var batchIconLabel = new Label {
                AutomationId = "ViewBatchIcon",
                Text = "\uE026",
                Style = iconStyle,
                FontSize = 30,
                TextColor = Color.FromHex("#D7DBE0"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            batchStack.Children.Add(batchIconLabel);

            var translateExtension = new TranslateExtension { Text = "ViewBatch" };
            batchLabel = new Label {
                StyleId = "batchLabel",
                AutomationId = "ViewBatchText",
                Text = (string)((IMarkupExtension)translateExtension).ProvideValue(null),
                Margin = new Thickness(5, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 22
            };
            batchStack.Children.Add(batchLabel);
            batchLayout.Children.Add(batchStack);

            batchButton = new Button {
                StyleId = "batchButton",
                AutomationId = "BatchButton",
                BackgroundColor = Color.Transparent
            };
            batchButton.Clicked += OnBatchButtonClicked;
            AbsoluteLayout.SetLayoutBounds(batchButton, new Rectangle(0, 0, 1, 120));
            AbsoluteLayout.SetLayoutFlags(batchButton, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            batchLayout.Children.Add(batchButton);

            var batchCountFrame = new Frame {
                CornerRadius = 5f,
                HasShadow = false,
                Margin = new Thickness(8),
                Padding = new Thickness(3),
                BackgroundColor = Color.FromHex("#7C8897")
            };
            AbsoluteLayout.SetLayoutBounds(batchCountFrame, new Rectangle(1, 0, 50, 50));
            AbsoluteLayout.SetLayoutFlags(batchCountFrame, AbsoluteLayoutFlags.PositionProportional);

            batchCount = new Label {
                StyleId = "batchCount",
                AutomationId = "BatchCountText",
                Text = "0",
                TextColor = Color.White,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            batchCountFrame.Content = batchCount;
            batchLayout.Children.Add(batchCountFrame);

            batchMode.Content = batchLayout;
            contentStack.Children.Add(batchMode);

            scrollView.Content = contentStack;
            mainStack.Children.Add(scrollView);

            relativeLayout.Children.Add(mainStack,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            quickScanView = new QuickScanView {
                StyleId = "quickScanView",
                AutomationId = "QuickScanView",
                IsVisible = false
            };
            relativeLayout.Children.Add(quickScanView,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            scanfobView = new ScanfobView {
                StyleId = "scanfobView",
                AutomationId = "ScanfobView",
                IsVisible = false
            };
            relativeLayout.Children.Add(scanfobView,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            this.SetValue(BasePage.MainContentProperty, relativeLayout);
        }

        /// <summary>
        /// Looks in page resources first, then application resources; returns null when the key is
        /// missing or the value is not a Style.
        /// </summary>
        private Style FindStyleResource(string key) {
            object value;
            // A page-level entry under the key wins even when it is not a Style; the method then
            // returns null and never checks the application resources.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
