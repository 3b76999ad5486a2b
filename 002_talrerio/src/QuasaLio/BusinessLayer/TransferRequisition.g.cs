#pragma warning disable 108
#pragma warning disable 114

using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuasaLio.BusinessLayer {

    public partial class TransferRequisition : global::talrerio.im.BasePage
    {
		private global::talrerio.im.Controls.PageHeader pageHeader;
		private RelativeLayout detailsView;
		private StackLayout stackContainer;
		private StackLayout stackTopContainer;
		private global::talrerio.im.Controls.LabelValueField destinationLocLbl;
		private global::talrerio.im.Controls.CustomPicker destinationLocPicker;
		private StackLayout SourceLocationLayout;
		private Button SourceLocationToolTipIcon;
		private RelativeLayout ToolTipParent;
		private Label toolTipArrowIcon;
		private StackLayout toolTipArrowText;
		private Label tooltip;
		private global::talrerio.im.Controls.CustomPicker sourceLocPicker;
		private Label dueDateLbl;
		private DatePicker datePicker;
		private Label transactionNote;
		private StackLayout stackEditor;
		private BoxView box;
		private Label udfLbl;
		private StackLayout stackItemsContainer;
		private Label receiveItemsText;
		private StackLayout itemsView;
		private StackLayout stackItemListContainer;
		private Button SelectItemsButton;
		private Button RecieveButton;
		private global::talrerio.im.Controls.QuickScanView quickScanView;

		private void InitializeComponent() {
			object AppResource(string key) => Application.Current.Resources[key];
			string Translate(string key) => (string)((IMarkupExtension)new global::talrerio.im.Helpers.TranslateExtension { Text = key }).ProvideValue(null);

			Resources = new ResourceDictionary();
			Resources.Add("valueColor", Color.FromHex("#0968C6"));
			Resources.Add("label2", new Style(typeof(Label)) {
				Setters = {
					new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#082358") },
					new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = Label.FontSizeProperty, Value = 15d }
				}
			});
			Resources.Add("Entry", new Style(typeof(Entry)) {
				Setters = {
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FBFBFB") },
					new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 10, 5) }
				}
			});
			Resources.Add(new Style(typeof(Picker)) {
				Setters = {
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FBFBFB") },
					new Setter { Property = View.MarginProperty, Value = new Thickness(10, 0, 10, 5) }
				}
			});
			Resources.Add("Editor", new Style(typeof(Editor)) {
				Setters = {
					new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 20) }
				}
			});
			Resources.Add("label", new Style(typeof(Label)) {
				Setters = {
					new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#20205E") },
					new Setter { Property = Label.FontSizeProperty, Value = 15d },
					new Setter { Property = View.MarginProperty, Value = new Thickness(11, 5, 11, 0) }
				}
			});
			Resources.Add("labelForUDF", new Style(typeof(Label)) {
				Setters = {
					new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#274E63") },
					new Setter { Property = Label.FontFamilyProperty, Value = AppResource("BoldFont") },
					new Setter { Property = Label.FontSizeProperty, Value = 15d }
				}
			});

			NavigationPage.SetHasNavigationBar(this, false);
			BackgroundColor = Color.FromHex("#EAEDF1");

			var mainContent = new RelativeLayout { BackgroundColor = Color.Transparent };

			var detailsPage = new StackLayout {
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};
			RelativeLayout.SetWidthConstraint(detailsPage, Constraint.RelativeToParent(parent => parent.Width));
			RelativeLayout.SetHeightConstraint(detailsPage, Constraint.RelativeToParent(parent => parent.Height));
			var detailsPageTap = new TapGestureRecognizer();
			detailsPageTap.Tapped += TapGestureRecognizer_Tapped;
			detailsPage.GestureRecognizers.Add(detailsPageTap);

			pageHeader = new global::talrerio.im.Controls.PageHeader {
				AutomationId = "PageHeader",
				VerticalOptions = LayoutOptions.Start
			};
			detailsPage.Children.Add(pageHeader);

			detailsView = new RelativeLayout {
				Padding = new Thickness(20),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var detailsScroll = new ScrollView();
			RelativeLayout.SetWidthConstraint(detailsScroll, Constraint.RelativeToParent(parent => parent.Width));
			RelativeLayout.SetHeightConstraint(detailsScroll, Constraint.RelativeToParent(parent => parent.Height - 120));

			var scrollContent = new RelativeLayout();
			var scrollContentTap = new TapGestureRecognizer();
			scrollContentTap.Tapped += TapGestureRecognizer_Tapped;
			scrollContent.GestureRecognizers.Add(scrollContentTap);

			stackContainer = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Padding = new Thickness(0)
			};
			RelativeLayout.SetWidthConstraint(stackContainer, Constraint.RelativeToParent(parent => parent.Width));

			stackTopContainer = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Padding = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 10)
			};

			destinationLocLbl = new global::talrerio.im.Controls.LabelValueField {
				AutomationId = "DestinationLocationText",
				HeightRequest = 51
			};
			destinationLocLbl.LabelText = Translate("DestinationLocationText");
			destinationLocLbl.SetBinding(global::talrerio.im.Controls.LabelValueField.ValueTextProperty, "DestinationLocName");
			stackTopContainer.Children.Add(destinationLocLbl);

			destinationLocPicker = new global::talrerio.im.Controls.CustomPicker {
				AutomationId = "DestinationLocationPicker",
				HeightRequest = 50,
				BackgroundColor = Color.White
			};
			destinationLocPicker.SetValue(global::talrerio.im.Controls.CustomPicker.TextColorProperty, Color.Black);
			destinationLocPicker.SetValue(global::talrerio.im.Controls.CustomPicker.IsSettingsProperty, true);
			stackTopContainer.Children.Add(destinationLocPicker);

			var sourceLocationRow = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 50
			};
			var sourceLocationHost = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

			SourceLocationLayout = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0)
			};
			var sourceLocationText = new Label {
				AutomationId = "SourceLocationText",
				Text = Translate("SourceLocationText"),
				TextColor = Color.FromHex("#274E63"),
				FontFamily = (OnPlatform<string>)AppResource("BoldFont"),
				FontSize = 15,
				WidthRequest = 50,
				Margin = new Thickness(10),
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
			};
			SourceLocationLayout.Children.Add(sourceLocationText);

			SourceLocationToolTipIcon = new Button {
				Padding = new Thickness(0),
				WidthRequest = 40,
				AutomationId = "SourceLocationToolTip",
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Start,
				Text = global::talrerio.im.MaterialIcon.ToolTip,
				Style = (Style)AppResource("ToolTipIconStyle"),
				Visual = VisualMarker.Default
			};
			SourceLocationToolTipIcon.Clicked += SourceLocationToolTipIcon_Clicked;
			SourceLocationLayout.Children.Add(SourceLocationToolTipIcon);
			((ICollection<View>)sourceLocationHost.Children).Add(SourceLocationLayout);

			ToolTipParent = new RelativeLayout();
			RelativeLayout.SetXConstraint(ToolTipParent, Constraint.RelativeToView(SourceLocationLayout, (parent, view) => view.Width * 0.9));
			RelativeLayout.SetYConstraint(ToolTipParent, Constraint.RelativeToView(SourceLocationLayout, (parent, view) => view.Height - 105));

			var toolTip = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.Transparent,
				Spacing = 0
			};
			toolTipArrowIcon = new Label {
				Text = global::talrerio.im.MaterialIcon.ArrowBelow,
				Rotation = 90,
				TextColor = Color.FromHex("#828F99"),
				FontSize = 35,
				Style = (Style)AppResource("ToolTipIconStyle"),
				Margin = new Thickness(0, 0, -16, 25)
			};
			toolTip.Children.Add(toolTipArrowIcon);

			toolTipArrowText = new StackLayout {
				HeightRequest = 180,
				WidthRequest = 250
			};
			tooltip = new Label {
				FontSize = 17,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White
			};
			var toolTipFrame = new Frame {
				BackgroundColor = Color.FromHex("#828F99"),
				Padding = new Thickness(10),
				HasShadow = false,
				CornerRadius = 10,
				Content = tooltip
			};
			toolTipArrowText.Children.Add(toolTipFrame);
			toolTip.Children.Add(toolTipArrowText);
			((ICollection<View>)ToolTipParent.Children).Add(toolTip);
			((ICollection<View>)sourceLocationHost.Children).Add(ToolTipParent);
			sourceLocationRow.Children.Add(sourceLocationHost);
			stackTopContainer.Children.Add(sourceLocationRow);

			stackTopContainer.Children.Add(new BoxView {
				HeightRequest = 1,
				Margin = new Thickness(10, 0, 10, 10),
				BackgroundColor = Color.FromHex("#CCCCCC")
			});

			sourceLocPicker = new global::talrerio.im.Controls.CustomPicker {
				AutomationId = "SourceLocationPicker",
				HeightRequest = 50,
				BackgroundColor = Color.White
			};
			sourceLocPicker.SetValue(global::talrerio.im.Controls.CustomPicker.TextColorProperty, Color.Black);
			sourceLocPicker.SetValue(global::talrerio.im.Controls.CustomPicker.IsSettingsProperty, true);
			stackTopContainer.Children.Add(sourceLocPicker);

			dueDateLbl = new Label {
				AutomationId = "DueDateText",
				Margin = new Thickness(10, 0, 10, 5),
				Style = (Style)Resources["labelForUDF"],
				Text = Translate("DueDate")
			};
			stackTopContainer.Children.Add(dueDateLbl);

			datePicker = new DatePicker {
				AutomationId = "DatePicker",
				BackgroundColor = Color.White,
				TextColor = Color.Black,
				HeightRequest = 51,
				Margin = new Thickness(10, 0, 0, 10)
			};
			datePicker.Focused += datePicker_Focused;
			datePicker.SetBinding(DatePicker.MinimumDateProperty, "minimumDate");
			stackTopContainer.Children.Add(datePicker);

			transactionNote = new Label {
				AutomationId = "TransactionNoteText",
				Margin = new Thickness(10, 0, 10, 5),
				Style = (Style)Resources["labelForUDF"],
				Text = Translate("Note")
			};
			stackTopContainer.Children.Add(transactionNote);

			stackEditor = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
			stackTopContainer.Children.Add(stackEditor);

			box = new BoxView {
				HeightRequest = 1,
				BackgroundColor = Color.FromHex("#CDCDCD"),
				Margin = new Thickness(5)
			};
			stackTopContainer.Children.Add(box);

			udfLbl = new Label {
				AutomationId = "UDFText",
				Margin = new Thickness(10, 0, 10, 5),
				Style = (Style)Resources["labelForUDF"],
				Text = Translate("UdfText")
			};
			stackTopContainer.Children.Add(udfLbl);
			stackContainer.Children.Add(stackTopContainer);

			stackItemsContainer = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			var itemsHeader = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.FromHex("#828F99"),
				HeightRequest = 30,
				Padding = new Thickness(10, 0, 0, 0)
			};
			receiveItemsText = new Label {
				AutomationId = "ReceiveItemsText",
				TextColor = Color.White,
				Text = Translate("ItemsToReceive"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
			};
			itemsHeader.Children.Add(receiveItemsText);
			stackItemsContainer.Children.Add(itemsHeader);

			itemsView = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			stackItemListContainer = new StackLayout {
				AutomationId = "StackItemListContainer",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Padding = new Thickness(0)
			};
			itemsView.Children.Add(new ScrollView { Content = stackItemListContainer });
			stackItemsContainer.Children.Add(itemsView);
			stackItemsContainer.Children.Add(new BoxView {
				Color = Color.FromHex("#CBCCCD"),
				HeightRequest = 1
			});
			stackContainer.Children.Add(stackItemsContainer);

			SelectItemsButton = new Button {
				AutomationId = "SelectItemsButton",
				Margin = new Thickness(10, 10, 10, 0),
				Text = Translate("SelectItems"),
				BackgroundColor = Color.FromHex("#828F99"),
				HeightRequest = 50,
				TextColor = Color.White,
				WidthRequest = 200,
				HorizontalOptions = LayoutOptions.Center
			};
			SelectItemsButton.SetValue(Button.FontProperty, new FontTypeConverter().ConvertFromInvariantString("Bold"));
			SelectItemsButton.Clicked += OnSelectButtonClicked;
			stackContainer.Children.Add(SelectItemsButton);

			((ICollection<View>)scrollContent.Children).Add(stackContainer);
			detailsScroll.Content = scrollContent;
			((ICollection<View>)detailsView.Children).Add(detailsScroll);
			detailsPage.Children.Add(detailsView);
			((ICollection<View>)mainContent.Children).Add(detailsPage);

			var bottomBar = new RelativeLayout { HeightRequest = 70 };
			RelativeLayout.SetWidthConstraint(bottomBar, Constraint.RelativeToParent(parent => parent.Width));
			RelativeLayout.SetYConstraint(bottomBar, Constraint.RelativeToParent(parent => parent.Height - 70));

			var bottomBarLine = new BoxView {
				Color = Color.FromHex("#CBCCCD"),
				HeightRequest = 1
			};
			RelativeLayout.SetYConstraint(bottomBarLine, Constraint.Constant(0));
			RelativeLayout.SetWidthConstraint(bottomBarLine, Constraint.RelativeToParent(parent => parent.Width));
			((ICollection<View>)bottomBar.Children).Add(bottomBarLine);

			RecieveButton = new Button {
				AutomationId = "RecieveButton",
				Margin = new Thickness(10, 0, 10, 0),
				Text = Translate("CreateTransfers"),
				BackgroundColor = Color.FromHex("#29A567"),
				HeightRequest = 50,
				TextColor = Color.White
			};
			RecieveButton.SetValue(Button.FontProperty, new FontTypeConverter().ConvertFromInvariantString("Bold"));
			RecieveButton.Clicked += OnTransferButtonClicked;
			RelativeLayout.SetYConstraint(RecieveButton, Constraint.Constant(10));
			RelativeLayout.SetWidthConstraint(RecieveButton, Constraint.RelativeToParent(parent => parent.Width));
			((ICollection<View>)bottomBar.Children).Add(RecieveButton);
			((ICollection<View>)mainContent.Children).Add(bottomBar);

			quickScanView = new global::talrerio.im.Controls.QuickScanView {
				AutomationId = "QuickScanView",
				IsVisible = false,
				BackgroundColor = Color.Transparent
			};
			mainContent.Children.Add(quickScanView, widthConstraint: Constraint.RelativeToParent(parent => parent.Width), heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

			SetValue(global::talrerio.im.BasePage.MainContentProperty, mainContent);
		}
	}
}
