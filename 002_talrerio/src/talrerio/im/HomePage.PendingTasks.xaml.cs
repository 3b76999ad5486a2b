/*
 * The home menu page counts pending tasks of nine kinds in the local database and, if any exist,
 * calls SiteSync.SendTasksToSite before building the page. Each button handler logs an analytics
 * event under EventCategory.ActionTask and reads the pending count for its own task kind. A count
 * of zero opens the page for starting new work, while a nonzero count usually opens a task list.
 * When Constants.ForceSetNumbers is false, the supplemental restock and cycle count handlers first
 * ask the user to choose with a yes/no alert.
 */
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

		public HomePage ()
		{
			// The whole body sits in one try, so an exception from a count query, the sync or
			// InitializeComponent becomes an alert showing the exception message. If the failure
			// comes before InitializeComponent, the page is shown without its XAML controls.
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

				// The sum only decides whether to sync. For example, 0 issue plus 2 return plus 0
				// of every other kind gives 2, so SendTasksToSite runs.
				int totalTasks = issuePendingTasks + 
					returnPendingTasks + 
					transferPendingTasks +
					replenishmentPendingTasks +
					receivePendingTasks +
					cyclePendingTasks +
					restockPendingTasks +
					deStockPendingTasks +
					supplementalTasks;

				// The sync runs before InitializeComponent, so it happens before any control on
				// this page exists.
				if (totalTasks > 0)
					SiteSync.SendTasksToSite();

				InitializeComponent();

				NavigationPage.SetHasNavigationBar (this, false);

				// pageHeader comes from the XAML and is set only by InitializeComponent, so this
				// call must stay after it. It receives the runtime type name, "HomePage".
				pageHeader.SetPreviousPage(this.GetType().Name);
			}
			catch (Exception err) {
				DisplayAlert (Languages.ErrorTitle, err.Message, Languages.OkError);
			}
		}

		/// <summary>
		/// With no issue tasks this opens IssueTaskPage. Otherwise it opens IssueTaskListPage under
		/// either ForceSetNumbers value.
		/// </summary>
		async void OnIssueButtonClicked(object sender, EventArgs e)
		{
			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.IssueButtonTitle);

			int tasks = App.Database.GetIssueTasks();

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

		/// <summary>
		/// This follows the same pattern with return tasks: ReturnTaskPage when there are none,
		/// otherwise ReturnTaskListPage.
		/// </summary>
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

		/// <summary>
		/// The count comes from GetTransferTasks, but all three branches push CheckStockMenu.
		/// </summary>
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

		/// <summary>
		/// With no receive tasks this opens ReceiveTaskPage, otherwise ReceiveTaskListPage.
		/// </summary>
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

		/// <summary>
		/// With no destock tasks this opens DestockTaskPage, otherwise DeStockTaskListPage.
		/// </summary>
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

			int tasks = App.Database.GetSupplementalRestockTasks();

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
					// Answering Yes opens SupplimentalRestockMenu to start new work, and No opens
					// the existing task list.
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
					// Here Yes opens CycleTaskListPage and No opens CycleCountMenu, which is the
					// reverse of the mapping in the supplemental restock handler.
					var response = await DisplayAlert(Languages.TaskExistsMessage, Languages.TaskExistsSetNumberMessage, Languages.Yes, Languages.No);

					if (response)
						await Navigation.PushAsync(new CycleTaskListPage());
					else
						await Navigation.PushAsync(new CycleCountMenu());
				}
			}
		}

		/// <summary>
		/// With no transfer tasks this opens TransferTaskPage, otherwise MoveTaskListPage.
		/// </summary>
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
			// Completed tasks are deleted from the local database before TransactionsPage is
			// created, so that page opens after they have been removed.
			App.Database.DeleteCompletedTasks();

			Analytics.TrackEvent<EventCategory>(EventCategory.ActionTask, Languages.TransactionButtonText);

			await Navigation.PushAsync(new TransactionsPage());
		}

		async void OnReplenishmentButtonClicked(object sender, EventArgs e)
		{
			// Replenishment is logged with the IssueRepManagerTitle label. It opens
			// ReplenishmentTaskPage when there are no tasks, otherwise ReplenishTaskListPage.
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
