/*
 * Builds the receive screen in code: local styles become the page resources, then come a header, a
 * scrolling area of bound transaction fields, an item filter entry and column headings, a fixed
 * receive-button footer and a hidden quick-scan overlay over everything.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using talrerio.im.Controls;
using talrerio.im.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    public partial class ReceivePage : BasePage
    {
        private PageHeader pageHeader;
        private RelativeLayout detailsView;
        private StackLayout stackContainer;
        private StackLayout stackTopContainer;
        private LabelValueField destinationLocLbl;
        private LabelValueField typeLbl;
        private LabelValueField requisitionLbl;
        private LabelValueField stateLbl;
        private LabelValueField dueDateLbl;
        private Label transactionNote;
        private StackLayout stackEditor;
        private BoxView box;
        private Label udfLbl;
        private Label receiveItemsText;
        private CustomEntry searchBar;
        private Button OpenButton;
        private Label RecvLbl;
        private StackLayout stackListContainer;
        /// <summary>
        /// Sits 10 below the top of a 70-high footer pinned at parent height minus 70.
        /// </summary>
        private Button RecieveButton;
        private QuickScanView quickScanView;

        /// <summary>
        /// Builds the page in code; handlers named here must exist on ReceivePage.
        /// </summary>
        private void InitializeComponent()
        {
            Func<string, string> translate = key =>
                (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);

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
            labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#20205E") });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            labelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(11, 5, 11, 0) });
            resources.Add("label", labelStyle);

            var labelForUdfStyle = new Style(typeof(Label));
            labelForUdfStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#274e63") });
            labelForUdfStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = Application.Current.Resources["BoldFont"] });
            labelForUdfStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            resources.Add("labelForUDF", labelForUdfStyle);

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromHex("#EAEDF1");
            Resources = resources;

            var rootLayout = new RelativeLayout();

            var mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            RelativeLayout.SetWidthConstraint(mainStack, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(mainStack, Constraint.RelativeToParent(parent => parent.Height));

            pageHeader = new PageHeader
            {
                AutomationId = "PageHeader",
                VerticalOptions = LayoutOptions.Start
            };
            mainStack.Children.Add(pageHeader);

            detailsView = new RelativeLayout
            {
                Padding = new Thickness(20),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var scrollView = new ScrollView();
            RelativeLayout.SetWidthConstraint(scrollView, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(scrollView, Constraint.RelativeToParent(parent => parent.Height - 120));

            stackContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0)
            };

            stackTopContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 10)
            };

            destinationLocLbl = new LabelValueField
            {
                AutomationId = "DestinationLocationText",
                HeightRequest = 51,
                LabelText = translate("DestinationLocationText")
            };
            destinationLocLbl.SetBinding(LabelValueField.ValueTextProperty, new Binding("DestinationLocName"));
            stackTopContainer.Children.Add(destinationLocLbl);

            typeLbl = new LabelValueField
            {
                AutomationId = "TypeText",
                HeightRequest = 51,
                LabelText = translate("Type")
            };
            typeLbl.SetBinding(LabelValueField.ValueTextProperty, new Binding("Type"));
            stackTopContainer.Children.Add(typeLbl);

            requisitionLbl = new LabelValueField
            {
                AutomationId = "RequistionText",
                HeightRequest = 51,
                LabelText = translate("Requisition")
            };
            requisitionLbl.SetBinding(LabelValueField.ValueTextProperty, new Binding("Requisition"));
            stackTopContainer.Children.Add(requisitionLbl);

            stateLbl = new LabelValueField
            {
                AutomationId = "StateText",
                HeightRequest = 51,
                LabelText = translate("State")
            };
            stateLbl.SetBinding(LabelValueField.ValueTextProperty, new Binding("State"));
            stackTopContainer.Children.Add(stateLbl);

            dueDateLbl = new LabelValueField
            {
                AutomationId = "DueDateText",
                HeightRequest = 51,
                LabelText = translate("DueDate")
            };
            dueDateLbl.SetBinding(LabelValueField.ValueTextProperty, new Binding("DueDate"));
            stackTopContainer.Children.Add(dueDateLbl);

            transactionNote = new Label
            {
                AutomationId = "NoteText",
                Margin = new Thickness(10, 0, 10, 5),
                Style = labelForUdfStyle,
                Text = translate("Note")
            };
            stackTopContainer.Children.Add(transactionNote);

            stackEditor = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stackTopContainer.Children.Add(stackEditor);

            box = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("#CDCDCD"),
                Margin = new Thickness(5)
            };
            stackTopContainer.Children.Add(box);

            udfLbl = new Label
            {
                AutomationId = "UDFText",
                Margin = new Thickness(10, 0, 10, 5),
                Style = labelForUdfStyle,
                Text = translate("UdfText")
            };
            stackTopContainer.Children.Add(udfLbl);

            stackContainer.Children.Add(stackTopContainer);

            var itemsHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#828F99"),
                HeightRequest = 30,
                Padding = new Thickness(10, 0, 0, 0)
            };

            receiveItemsText = new Label
            {
                AutomationId = "ItemsToReceiveText",
                TextColor = Color.White,
                Text = translate("ItemsToReceive"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            itemsHeader.Children.Add(receiveItemsText);

            stackContainer.Children.Add(itemsHeader);

            searchBar = new CustomEntry
            {
                AutomationId = "SearchBar",
                HeightRequest = 45,
                Margin = new Thickness(8, 5)
            };
            searchBar.SetValue(CustomEntry.PlaceholderProperty, "Filter by Item Number, Description");
            searchBar.SetValue(CustomEntry.BarcodeActiveProperty, true);
            searchBar.OnEntryUnFocused += OnSearchBarEntryUnFocused;
            searchBar.OnTextChanged += OnSearchBarTextChanged;
            searchBar.OnTextCompleted += OnSearchBarTextCompleted;
            searchBar.OnHandle_QRCode_Clicked += SearchItemEvent;
            stackContainer.Children.Add(searchBar);

            var columnHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#9EA7B3"),
                HeightRequest = 40,
                Spacing = 0,
                Padding = new Thickness(10, 0, 10, 0)
            };

            var columnGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#9EA7B3")
            };
            columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var numberLabel = new Label
            {
                AutomationId = "#Text",
                TextColor = Color.White,
                Text = "#",
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(numberLabel, 0);
            columnGrid.Children.Add(numberLabel);

            var itemLabel = new Label
            {
                AutomationId = "ItemText",
                TextColor = Color.White,
                Text = translate("Item"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(itemLabel, 1);
            columnGrid.Children.Add(itemLabel);

            OpenButton = new Button
            {
                AutomationId = "OpenButton",
                BorderRadius = 0,
                Text = translate("Open"),
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#29A567"),
                Image = "copy.png",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Right, 4)
            };
            Grid.SetColumn(OpenButton, 2);
            OpenButton.Clicked += OnOpenButtonClicked;
            columnGrid.Children.Add(OpenButton);

            RecvLbl = new Label
            {
                AutomationId = "RecieveText",
                TextColor = Color.White,
                Text = "Recv.",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(RecvLbl, 3);
            columnGrid.Children.Add(RecvLbl);

            columnHeader.Children.Add(columnGrid);
            stackContainer.Children.Add(columnHeader);

            stackListContainer = new StackLayout
            {
                AutomationId = "StackListContainer",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            stackContainer.Children.Add(stackListContainer);

            scrollView.Content = stackContainer;
            ((ICollection<View>)detailsView.Children).Add(scrollView);
            mainStack.Children.Add(detailsView);
            ((ICollection<View>)rootLayout.Children).Add(mainStack);

            var footer = new RelativeLayout
            {
                HeightRequest = 70
            };
            RelativeLayout.SetWidthConstraint(footer, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetYConstraint(footer, Constraint.RelativeToParent(parent => parent.Height - 70));

            var footerLine = new BoxView
            {
                Color = Color.FromHex("#CBCCCD"),
                HeightRequest = 1
            };
            RelativeLayout.SetYConstraint(footerLine, Constraint.RelativeToParent(parent => 0));
            RelativeLayout.SetWidthConstraint(footerLine, Constraint.RelativeToParent(parent => parent.Width));
            ((ICollection<View>)footer.Children).Add(footerLine);

            RecieveButton = new Button
            {
                AutomationId = "RecieveButton",
                Margin = new Thickness(10, 0, 10, 0),
                Text = translate("RecieveButton"),
                BackgroundColor = Color.FromHex("#29A567"),
                HeightRequest = 50,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            RecieveButton.Clicked += OnReceiveButtonClicked;
            RelativeLayout.SetYConstraint(RecieveButton, Constraint.RelativeToParent(parent => 10));
            RelativeLayout.SetWidthConstraint(RecieveButton, Constraint.RelativeToParent(parent => parent.Width));
            ((ICollection<View>)footer.Children).Add(RecieveButton);

            ((ICollection<View>)rootLayout.Children).Add(footer);

            quickScanView = new QuickScanView
            {
                AutomationId = "QuickScanView",
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };
            rootLayout.Children.Add(quickScanView, widthConstraint: Constraint.RelativeToParent(parent => parent.Width), heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            SetValue(MainContentProperty, rootLayout);
        }
    }
}
