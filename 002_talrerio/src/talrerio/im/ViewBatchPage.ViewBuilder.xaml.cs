/*
 * Lays out the batch-view page in code. It fills the page resources with styles; only the Picker
 * style has no key, so it applies to every Picker implicitly. It then stacks a header over a
 * scrolling column of four containers, places a 70-high submit bar with its top 70 units above the
 * bottom, and adds a hidden full-size quick-scan view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Controls;
using talrerio.im.Helpers;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewBatchPage : BasePage
    {
        private PageHeader pageHeader;
        private RelativeLayout parentContainer;
        private RelativeLayout detailsView;
        private StackLayout stackContainer;
        private StackLayout stackItemContainer;
        private StackLayout notesStackContainer;
        private StackLayout viewTransactionStackContainer;
        private Label transactionType;
        private Label performedBy;
        private Label transactionDate;
        private RelativeLayout submitBtnLayout;
        private Button SubmitButton;
        private QuickScanView quickScanView;

        /// <summary>
        /// Builds the page in code; children are added to mainLayout in order, so the hidden
        /// quick-scan overlay added last draws on top.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("valueColor", Color.FromHex("#0968C6"));

            var label2Style = new Style(typeof(Label));
            label2Style.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#082358") });
            label2Style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            label2Style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            resources.Add("label2", label2Style);

            var entryStyle = new Style(typeof(Entry));
            entryStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FBFBFB") });
            entryStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 10, 5) });
            resources.Add("Entry", entryStyle);

            var pickerStyle = new Style(typeof(Picker));
            pickerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FBFBFB") });
            pickerStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 10, 5) });
            resources.Add(pickerStyle);

            var editorStyle = new Style(typeof(Editor));
            editorStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 20) });
            resources.Add("Editor", editorStyle);

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Application.Current.Resources["BoldFont"] });
            labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#20205E") });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 13d });
            labelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(11, 5, 11, 0) });
            resources.Add("label", labelStyle);

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromHex("#EDEEEF");
            AutomationId = "ViewBatchPage";
            Resources = resources;

            var mainLayout = new RelativeLayout();

            var rootStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            pageHeader = new PageHeader
            {
                AutomationId = "PageHeader",
                VerticalOptions = LayoutOptions.Start
            };
            rootStack.Children.Add(pageHeader);

            parentContainer = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.End
            };

            detailsView = new RelativeLayout
            {
                Padding = new Thickness(20)
            };

            var scrollView = new ScrollView();

            var contentStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0)
            };

            stackContainer = new StackLayout
            {
                AutomationId = "StackContainer",
                Spacing = 0,
                Padding = new Thickness(0)
            };
            contentStack.Children.Add(stackContainer);

            stackItemContainer = new StackLayout
            {
                AutomationId = "StackItemContainer",
                Spacing = 0,
                Padding = new Thickness(0)
            };
            contentStack.Children.Add(stackItemContainer);

            notesStackContainer = new StackLayout
            {
                AutomationId = "NotesStackContainer",
                Spacing = 0,
                Padding = new Thickness(0)
            };
            contentStack.Children.Add(notesStackContainer);

            viewTransactionStackContainer = new StackLayout
            {
                AutomationId = "ViewTransactionStackContainer",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0,
                Margin = new Thickness(10, 0, 10, 10),
                VerticalOptions = LayoutOptions.Center
            };

            transactionType = new Label
            {
                Text = "Transaction Type: Issue",
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                FontSize = 14
            };
            viewTransactionStackContainer.Children.Add(transactionType);

            performedBy = new Label
            {
                Text = "Performed By: Sample User",
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                FontSize = 14
            };
            viewTransactionStackContainer.Children.Add(performedBy);

            transactionDate = new Label
            {
                Text = "04/15/21 02:45:33 PM",
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                FontSize = 14
            };
            viewTransactionStackContainer.Children.Add(transactionDate);

            contentStack.Children.Add(viewTransactionStackContainer);
            scrollView.Content = contentStack;

            detailsView.Children.Add(scrollView,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            parentContainer.Children.Add(detailsView,
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height - 92));

            rootStack.Children.Add(parentContainer);

            mainLayout.Children.Add(rootStack,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            submitBtnLayout = new RelativeLayout
            {
                HeightRequest = 70
            };

            var separator = new BoxView
            {
                Color = Color.FromHex("#CBCCCD"),
                HeightRequest = 1
            };
            submitBtnLayout.Children.Add(separator,
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width));

            SubmitButton = new Button
            {
                AutomationId = "SubmitBatchButton",
                Margin = new Thickness(10, 0, 10, 0),
                Text = (string)new TranslateExtension { Text = "SubmitBatchButton" }.ProvideValue(null),
                BackgroundColor = Color.FromHex("#29A567"),
                HeightRequest = 50,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            SubmitButton.Clicked += OnSubmitBatchButtonClicked;
            submitBtnLayout.Children.Add(SubmitButton,
                yConstraint: Constraint.Constant(10),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width));

            mainLayout.Children.Add(submitBtnLayout,
                yConstraint: Constraint.RelativeToParent(parent => parent.Height - 70),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width));

            quickScanView = new QuickScanView
            {
                AutomationId = "QuickScanView",
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };
            mainLayout.Children.Add(quickScanView,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            SetValue(BasePage.MainContentProperty, mainLayout);
        }
    }
}
