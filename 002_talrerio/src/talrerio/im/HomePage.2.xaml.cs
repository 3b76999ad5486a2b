using System;
using talrerio.im.Helpers;
using talrerio.im.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : BasePage
	{
		/// <summary>
		/// The flags make X, Y and width proportional but height absolute, so a tile layer spans
		/// the full width from the top-left corner and is 120 units high, which matches each grid
		/// row's height.
		/// </summary>
		static readonly Rectangle TileBounds = new Rectangle(0, 0, 1, 120);
		/// <summary>
		/// With proportional Y, a value of 1 places the 6-unit-high underline flush with the bottom
		/// edge of the tile.
		/// </summary>
		static readonly Rectangle UnderlineBounds = new Rectangle(0, 1, 1, 6);
		const AbsoluteLayoutFlags TileFlags = AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional;

		public HomePage ()
		{
			try
			{
				int issuePendingTasks = App.Database.GetIssueTasks();
				int returnPendingTasks = App.Database.GetReturnTasks();
				int transferPendingTasks = App.Database.GetTransferTasks();
				int replenishmentPendingTasks = App.Database.GetReplenishTasks();
				int receivePendingTasks = App.Database.GetReceiveTasks();
				int cyclePendingTasks = App.Database.GetCycleCountTaks();
				int deStockPendingTasks = App.Database.GetDeStockTasks();
				int restockPendingTasks = App.Database.GetRestockTasks();
				int supplementalTasks = App.Database.GetSupplementalRestockTasks();

				// This is the sum of nine per-type pending counts. The send below runs only when
				// at least one task is pending.
				int totalTasks = issuePendingTasks + 
					returnPendingTasks + 
					transferPendingTasks +
					replenishmentPendingTasks +
					receivePendingTasks +
					cyclePendingTasks +
					restockPendingTasks +
					deStockPendingTasks +
					supplementalTasks;

				// This runs before the UI is built, so the tiles appear only after the call
				// returns.
				if (totalTasks > 0)
					SiteSync.SendTasksToSite();

				// This creates pageHeader, so it must run before SetPreviousPage below.
				InitializeComponent();

				NavigationPage.SetHasNavigationBar (this, false);

				pageHeader.SetPreviousPage(this.GetType().Name);
			}
			catch (Exception err) {
				// If a count, the send or the UI build throws, the rest of the constructor is
				// skipped and the page may be left without content. The alert is not awaited.
				DisplayAlert (Languages.ErrorTitle, err.Message, Languages.OkError);
			}
		}

		private void InitializeComponent()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			var iconColor = Color.FromHex("#D7DBE0");
			var tileGray = Color.FromHex("#9EA7B3");

			pageHeader = new PageHeader
			{
				AutomationId = "PageHeader",
				VerticalOptions = LayoutOptions.Start
			};

			var grid = new Grid
			{
				RowSpacing = 15,
				ColumnSpacing = 8
			};
			for (int row = 0; row < 7; row++)
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(120) });

			issueButton = CreateTileButton("IssueButton", OnIssueButtonClicked);
			issueFrame = CreateTileFrame(Color.FromHex("#F27935"), true, 0, 0, 2);
			issueFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uE008", "IconFont1", 30, Color.FromHex("#F8B995"), "IssueIcon"),
					CreateTitleLabel("IssueButton", 22, "IssueText")),
				issueButton, null);
			grid.Children.Add(issueFrame);

			returnButton = CreateTileButton("ReturnButton", OnReturnButtonClicked);
			returnFrame = CreateTileFrame(Color.FromHex("#2CAD6B"), true, 1, 0, 2);
			returnFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uE005", "IconFont1", 30, iconColor, "ReturnIcon"),
					CreateTitleLabel("ReturnButton", 22, "ReturnText")),
				returnButton, null);
			grid.Children.Add(returnFrame);

			checkStockButton = CreateTileButton("CheckStockButton", OnCheckStockButtonClicked);
			checkStockFrame = CreateTileFrame(Color.FromHex("#2F82B2"), true, 2, 0, 2);
			checkStockFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uF0AE", "IconFont2", 30, iconColor, "CheckStockIcon"),
					CreateTitleLabel("CheckStockButton", 22, "CheckStockText")),
				checkStockButton, null);
			grid.Children.Add(checkStockFrame);

			recieveButton = CreateTileButton("RecieveButton", OnRecieveButtonClicked);
			receiveFrame = CreateTileFrame(tileGray, false, 3, 0, 2);
			receiveFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uE007", "IconFont1", 30, iconColor, "ReceiveIcon"),
					CreateTitleLabel("RecieveButton", 22, "ReceiveText")),
				recieveButton,
				CreateUnderline((Color)GetStaticResource("greenUnderlineColor")));
			grid.Children.Add(receiveFrame);

			destockButton = CreateTileButton("DestockButton", OnDestockButtonClicked);
			destockFrame = CreateTileFrame(tileGray, false, 4, 0, 1);
			destockFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uF056", "IconFont2", 20, iconColor, "DestockIcon"),
					CreateTitleLabel("DestockLabel", 16, "DestockText")),
				destockButton,
				CreateUnderline(Color.FromHex("#E54B47")));
			grid.Children.Add(destockFrame);

			supplimentalRestockButton = CreateTileButton("SupplimentRestockButton", OnSupplimentalRestockButtonClicked);
			supplimentalRestockFrame = CreateTileFrame(tileGray, false, 4, 1, 1);
			supplimentalRestockFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uF055", "IconFont2", 20, iconColor, "RestockIcon"),
					CreateTitleLabel("SupplementalRestockButton", 16, "RestockText")),
				supplimentalRestockButton,
				CreateUnderline(Color.FromHex("#2F82B2")));
			grid.Children.Add(supplimentalRestockFrame);

			cycleCountButton = CreateTileButton("CycleCountButton", OnCycleCountButtonClicked);
			cycleCountFrame = CreateTileFrame(tileGray, false, 5, 0, 1);
			cycleCountFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uF021", "IconFont2", 20, iconColor, "CycleCountIcon"),
					CreateTitleLabel("CycleCountButton", 16, "CycleCountText")),
				cycleCountButton,
				CreateUnderline(Color.FromHex("#323A45")));
			grid.Children.Add(cycleCountFrame);

			transferButton = CreateTileButton("TransferButton", OnTransferButtonClicked);
			transferFrame = CreateTileFrame(tileGray, false, 5, 1, 1);
			transferFrame.Content = CreateTileLayout(
				CreateTileStack(
					CreateIconLabel("\uE007", "IconFont1", 20, iconColor, "TransferIcon"),
					CreateTitleLabel("TransferButton", 16, "TransferText")),
				transferButton,
				CreateUnderline((Color)GetStaticResource("yellowUnderlineColor")));
			grid.Children.Add(transferFrame);

			transactionButton = CreateTileButton("TransactionsButton", OnTransactionButtonClicked);
			var transactionFrame = CreateTileFrame(tileGray, true, 6, 0, 1);
			transactionFrame.Content = CreateTileLayout(
				CreateTileStack(
					new Image { Source = "" },
					CreateTitleLabel("TransactionsButton", 16, "FailedTransactionsText")),
				transactionButton, null);
			grid.Children.Add(transactionFrame);

			replenishmentButton = CreateTileButton("ReplenishmentButton", OnReplenishmentButtonClicked);
			replenishmentFrame = CreateTileFrame(tileGray, false, 6, 1, 1);
			var replenishmentStack = CreateTileStack(
				CreateIconLabel("\uF02A", "IconFont2", 20, iconColor, "IssueReplenishmentIcon"),
				CreateTitleLabel("IssueRepLabel", 16, "IssueReplenishmentText"));
			replenishmentStack.HorizontalOptions = LayoutOptions.Center;
			replenishmentFrame.Content = CreateTileLayout(
				replenishmentStack,
				replenishmentButton,
				CreateUnderline(Color.FromHex("#F27935")));
			grid.Children.Add(replenishmentFrame);

			var scrollView = new ScrollView
			{
				BackgroundColor = Color.FromHex("#E5E8ED"),
				Padding = new Thickness(10),
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = grid
			};

			var mainStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent
			};
			RelativeLayout.SetWidthConstraint(mainStack, Constraint.RelativeToParent(parent => parent.Width));
			RelativeLayout.SetHeightConstraint(mainStack, Constraint.RelativeToParent(parent => parent.Height));
			mainStack.Children.Add(pageHeader);
			mainStack.Children.Add(scrollView);

			var relativeLayout = new RelativeLayout();
			relativeLayout.Children.Add(mainStack);

			SetValue(BasePage.MainContentProperty, relativeLayout);
		}

		/// <summary>
		/// The page's own resources are searched first, then the application's. The application
		/// indexer throws if the key is absent there.
		/// </summary>
		object GetStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;

			return Application.Current.Resources[key];
		}

		static string Translate(string key)
		{
			var extension = new TranslateExtension { Text = key };
			// The markup extension is called directly with no service provider to get the
			// translated string in code.
			return (string)((IMarkupExtension)extension).ProvideValue(null);
		}

		static Frame CreateTileFrame(Color backgroundColor, bool hasOutline, int row, int column, int columnSpan)
		{
			var frame = new Frame
			{
				CornerRadius = 6,
				HasShadow = false,
				BackgroundColor = backgroundColor,
				Padding = new Thickness(0)
			};

			// Outlined tiles use their own colour for the outline. Non-outlined tiles clip their
			// children to the frame instead.
			if (hasOutline)
				frame.OutlineColor = backgroundColor;
			else
				frame.IsClippedToBounds = true;

			Grid.SetRow(frame, row);
			Grid.SetColumn(frame, column);
			// Full-width tiles span 2 columns. Tiles in rows 4 to 6 take one column each, so they
			// sit in pairs.
			Grid.SetColumnSpan(frame, columnSpan);

			return frame;
		}

		static AbsoluteLayout CreateTileLayout(View content, Button button, BoxView underline)
		{
			var layout = new AbsoluteLayout();
			layout.Children.Add(content, TileBounds, TileFlags);
			// The button is added after the content so it draws on top. Being transparent with
			// empty text, it covers the whole tile and takes every tap.
			layout.Children.Add(button, TileBounds, TileFlags);

			// Only tiles given an underline get the third layer; null means none.
			if (underline != null)
				layout.Children.Add(underline, UnderlineBounds, TileFlags);

			return layout;
		}

		static StackLayout CreateTileStack(View icon, Label title)
		{
			var stack = new StackLayout { VerticalOptions = LayoutOptions.Center };
			stack.Children.Add(icon);
			stack.Children.Add(title);
			return stack;
		}

		/// <summary>
		/// This is an instance method because the style is looked up through this page's resources.
		/// </summary>
		Label CreateIconLabel(string glyph, string styleKey, double fontSize, Color textColor, string automationId)
		{
			return new Label
			{
				Text = glyph,
				Style = (Style)GetStaticResource(styleKey),
				FontSize = fontSize,
				TextColor = textColor,
				HorizontalTextAlignment = TextAlignment.Center,
				AutomationId = automationId
			};
		}

		static Label CreateTitleLabel(string textKey, double fontSize, string automationId)
		{
			return new Label
			{
				Text = Translate(textKey),
				Margin = new Thickness(5, 0),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
				FontSize = fontSize,
				AutomationId = automationId
			};
		}

		static Button CreateTileButton(string automationId, EventHandler clicked)
		{
			var button = new Button
			{
				Text = "",
				AutomationId = automationId,
				BackgroundColor = Color.Transparent
			};
			// Each tile button subscribes once, when it is created.
			button.Clicked += clicked;
			return button;
		}

		static BoxView CreateUnderline(Color color)
		{
			return new BoxView { BackgroundColor = color };
		}
			
		async void OnIssueButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.IssueButtonTitle);

			int tasks = App.Database.GetIssueTasks();

			// With no pending tasks of this type, a new task page opens. Otherwise the pending
			// task list opens.
			if (tasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new IssueTaskPage());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new IssueTaskListPage());
				else
				{
					await Navigation.PushAsync(new IssueTaskListPage());
				}
			}
		}

		async void OnReturnButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.ReturnButtonTitle);

			int tasks = App.Database.GetReturnTasks();

			if (tasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new ReturnTaskPage());
			}
			else
			{
				//Tasks Exist
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new ReturnTaskListPage());
				else
				{
					await Navigation.PushAsync(new ReturnTaskListPage());
				}
			}			
		}

		async void OnCheckStockButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.CheckStockButtonTitle);

			int tasks = App.Database.GetTransferTasks();

			if (tasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new CheckStockMenu());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new CheckStockMenu());
				else
				{
					await Navigation.PushAsync(new CheckStockMenu());
				}
			}
		}

		async void OnRecieveButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.ReceiveButtonTitle);

			int tasks = App.Database.GetReceiveTasks();

			if (tasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new ReceiveTaskPage());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new ReceiveTaskListPage());
				else
				{
					await Navigation.PushAsync(new ReceiveTaskListPage());
				}
			}
		}

		async void OnDestockButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.DestockButtonTitle);

			int destockTasks = App.Database.GetDeStockTasks();

			if (destockTasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new DestockTaskPage());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new DeStockTaskListPage());
				else
				{
					await Navigation.PushAsync(new DeStockTaskListPage());
				}
			}
		}

		async void OnSupplimentalRestockButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.SupplimentalRestockTitle);

			int tasks = App.Database.GetRestockTasks();

			if (tasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new SupplimentalRestockMenu());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new SupplimentalRestockTaskListPage());
				else
				{
					// Answering Yes opens the restock menu, and No opens the pending list.
					var response = await DisplayAlert(Languages.TaskExistsMessage, Languages.TaskExistsSetNumberMessage, Languages.Yes, Languages.No);

					if (response)
						await Navigation.PushAsync(new SupplimentalRestockMenu());
					else
						await Navigation.PushAsync(new SupplimentalRestockTaskListPage());
				}	
			}
		}

		async void OnCycleCountButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.CycleCountMainMenuTitle);

			int replenishmentTasks = App.Database.GetCycleCountTaks();

			if (replenishmentTasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new CycleCountMenu());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new CycleTaskListPage());
				else
				{
					// Here, Yes opens the pending list and No opens the cycle count menu.
					var response = await DisplayAlert(Languages.TaskExistsMessage, Languages.TaskExistsSetNumberMessage, Languages.Yes, Languages.No);

					if (response)
						await Navigation.PushAsync(new CycleTaskListPage());
					else
						await Navigation.PushAsync(new CycleCountMenu());
				}
			}
		}

		async void OnTransferButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.TransferButtonTitle);

			int tasks = App.Database.GetTransferTasks();

			if (tasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new TransferTaskPage());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new MoveTaskListPage());
				else
				{
					await Navigation.PushAsync(new MoveTaskListPage());
				}
			}
		}

		async void OnTransactionButtonClicked(object sender, EventArgs e)
		{
			// Completed tasks are deleted before the transactions page opens, so that page never
			// lists them.
			App.Database.DeleteCompletedTasks();

			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.TransactionButtonText);

			await Navigation.PushAsync(new TransactionsPage());
		}

		async void OnReplenishmentButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.IssueRepManagerTitle);

			int replenishmentTasks = App.Database.GetReplenishTasks();

			if (replenishmentTasks == 0)
			{
				//No Tasks Exist
				await Navigation.PushAsync(new ReplenishmentTaskPage());
			}
			else
			{
				if (Constants.ForceSetNumbers)
					await Navigation.PushAsync(new ReplenishTaskListPage());
				else
				{
					await Navigation.PushAsync(new ReplenishTaskListPage());
				}
			}
		}
	}
}
