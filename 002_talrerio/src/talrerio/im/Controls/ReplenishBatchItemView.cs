/*
 * A Xamarin.Forms row that shows one BatchItem for replenishment: the item id, an optional short
 * description, an editable quantity, the preferred supplier's name and purchase unit, and a delete
 * button. The constructor stores the item and the removal callback, builds the XAML, fills the
 * controls through UpdateUi, then gives each control an automation id ending in the item's
 * AutomationIndex. Quantity edits are written back to BatchItem.Qty, and delete clicks are passed
 * to the callback given at construction.
 */
using System;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReplenishBatchItemView : ContentView
{
	private EventHandler _removeEventHandler;

	public ShortDescExpandableLabel shortDescLabel;

	public BatchItem BatchItem { get; set; }

	public ReplenishBatchItemView(BatchItem batchItem, bool isFirstRow, EventHandler removeEventHandler)
	{
		BatchItem = batchItem;
		_removeEventHandler = removeEventHandler;
		// InitializeComponent creates the named controls, so it must run after BatchItem is set
		// and before UpdateUi reads both.
		InitializeComponent();
		shortDescLabel = shortDesc;
		UpdateUi(isFirstRow);
		SetAutomationIds(batchItem);
	}

	private void SetAutomationIds(BatchItem batchItem)
	{
		((Element)itemIdLabel).AutomationId = $"ReplenishBatchItemView_itemIdLabel_{batchItem.AutomationIndex}";
		((Element)entryQty).AutomationId = $"ReplenishBatchItemView_entryQty_{batchItem.AutomationIndex}";
		((Element)purchaseUomLabel).AutomationId = $"ReplenishBatchItemView_purchaseUomLabel_{batchItem.AutomationIndex}";
		((Element)deleteButton).AutomationId = $"ReplenishBatchItemView_deleteButton_{batchItem.AutomationIndex}";
		((Element)supplierNameLabel).AutomationId = $"ReplenishBatchItemView_supplierNameLabel_{batchItem.AutomationIndex}";
		((Element)supplierNameValueLabel).AutomationId = $"ReplenishBatchItemView_supplierNameValueLabel_{batchItem.AutomationIndex}";
		((Element)shortDesc).AutomationId = $"ReplenishBatchItemView_shortDesc_{batchItem.AutomationIndex}";
	}

	public void UpdateUi(bool isFirstRow)
	{
		// The first row gets the slightly darker shade so it stands apart from the rows after it.
		if (isFirstRow)
		{
			((VisualElement)root).BackgroundColor = Color.FromHex("#EFEFEF");
		}
		else
		{
			((VisualElement)root).BackgroundColor = Color.FromHex("#F8F8F8");
		}
		itemIdLabel.Text = BatchItem.Item._Id;
		// An empty description hides the label instead of leaving a blank area.
		if (string.IsNullOrEmpty(BatchItem.Item._sDesc))
		{
			((VisualElement)shortDesc).IsVisible = false;
		}
		else
		{
			shortDesc.ShortDescLabel.Text = BatchItem.Item._sDesc;
		}
		entryQty.Text = BatchItem.Qty.ToString();
		// With no supplier, purchaseUomLabel keeps its XAML text, because only the supplier branch
		// sets it.
		if (BatchItem.PreferredSupplier != null)
		{
			supplierNameValueLabel.Text = BatchItem.PreferredSupplier._Name;
			purchaseUomLabel.Text = BatchItem.PreferredSupplier._PurchUOM;
		}
		else
		{
			supplierNameValueLabel.Text = "No supplier assigned";
		}
	}

	private async void OnTextChanged(object sender, TextChangedEventArgs e)
	{
		// Clearing the entry counts as a quantity of zero.
		if (string.IsNullOrEmpty(entryQty.Text))
		{
			BatchItem.Qty = 0;
			return;
		}
		// Text such as "3a" fails to parse, so an alert is shown and Qty keeps its last parsed
		// value.
		if (!int.TryParse(Convert.ToString(entryQty.Text), out var result))
		{
			await CustomAlertManager.Instance.DisplayAlert(QuasaLio.AppResources.DialogTitleError, QuasaLio.AppResources.ErrorPositiveIntegersAllowed, QuasaLio.AppResources.OkButtonTitle);
		}
		else
		{
			BatchItem.Qty = result;
		}
	}

	private void OnDeleteButtonClicked(object sender, EventArgs e)
	{
		if (_removeEventHandler != null)
		{
			_removeEventHandler(this, EventArgs.Empty);
		}
		else
		{
			// With no callback, a delete click only writes a debug log and the row stays.
			App.LoggingService.Debug("No handler for click", 130, "OnDeleteButtonClicked");
		}
	}

	public string GetQuantity()
	{
		// This returns the raw entry text, which may not parse, rather than BatchItem.Qty.
		return entryQty.Text;
	}

	public void GetOrientationChanged()
	{
		if (!string.IsNullOrEmpty(shortDesc.CustomLabelName.Text))
		{
			shortDesc.CustomLabelName.OrientationChanged = true;
		}
	}
}
