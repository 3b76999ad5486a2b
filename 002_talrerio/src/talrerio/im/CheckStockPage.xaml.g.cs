using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talrerio.im.Controls;
using talrerio.im.DM;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Sync.DAL;

namespace talrerio.im
{
[global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class CheckStockPage : BasePage {
	
	private talrerio.im.Entity.Configuration configuration;
	private talrerio.im.Entity.MoreDetails _moreDetails;
	private MoreDetailsView _moreDetailsView;
	private string _ID { get; set; }
	private string _itemID { get; set; }
	private string _itemShortDescription { get; set; }
	private string _PRestockQ { get; set; }
	private string _PXferInQ { get; set; }
	private string _IssueUOM { get; set; }
	private string _QOH { get; set; }
	private string _Min { get; set; }
	private string _Max { get; set; }
	private string _Crit { get; set; }
	private string _PXferOutQ { get; set; }
	private string _PIssueQ { get; set; }
	private string _ROQ { get; set; }
	private string _ReplMethod { get; set; }
	public string ItemID {
		get {
			return QuasaLio.AppResources.Item + " #: " + _itemID;
		}
		set {
			_itemID = value;
			OnPropertyChanged("ItemID");
		}
	}
	public string ItemLongDescription {
		get {
			return _itemLongDescription;
		}
		set {
			_itemLongDescription = value;
			OnPropertyChanged("ItemLongDescription");
		}
	}
	public string ItemShortDescription {
		get {
			return _itemShortDescription;
		}
		set {
			_itemShortDescription = value;
			OnPropertyChanged("ItemShortDescription");
		}
	}
	public string PRestockQ {
		get {
			return _PRestockQ;
		}
		set {
			_PRestockQ = value;
			OnPropertyChanged("PRestockQ");
		}
	}
	public string PXferInQ {
		get {
			return _PXferInQ;
		}
		set {
			_PXferInQ = value;
			OnPropertyChanged("PXferInQ");
		}
	}
	public string IssueUOM {
		get {
			return _IssueUOM;
		}
		set {
			_IssueUOM = value;
			OnPropertyChanged("IssueUOM");
		}
	}
	public string QOH {
		get {
			return _QOH;
		}
		set {
			_QOH = value;
			OnPropertyChanged("QOH");
		}
	}
	public string Min {
		get {
			return _Min;
		}
		set {
			_Min = value;
			OnPropertyChanged("Min");
		}
	}
	public string Max {
		get {
			return _Max;
		}
		set {
			_Max = value;
			OnPropertyChanged("Max");
		}
	}
	public string Crit {
		get {
			return _Crit;
		}
		set {
			_Crit = value;
			OnPropertyChanged("Crit");
		}
	}
	public string PXferOutQ {
		get {
			return _PXferOutQ;
		}
		set {
			_PXferOutQ = value;
			OnPropertyChanged("PXferOutQ");
		}
	}
	public string PIssueQ {
		get {
			return _PIssueQ;
		}
		set {
			_PIssueQ = value;
			OnPropertyChanged("PIssueQ");
		}
	}
	public string ROQ {
		get {
			return _ROQ;
		}
		set {
			_ROQ = value;
			OnPropertyChanged("ROQ");
		}
	}
	public string ReplMethod {
		get {
			return _ReplMethod;
		}
		set {
			_ReplMethod = value;
			OnPropertyChanged("ReplMethod");
		}
	}

	talrerio.im.Utility.Common utility = new talrerio.im.Utility.Common();
	List<talrerio.im.Entity.Loc> otherLoc = new List<talrerio.im.Entity.Loc>();
	string _itemLongDescription = "";
	
	public CheckStockPage (talrerio.im.Entity.Item item)
	{
		BindingContext = this;
		InitializeComponent ();
		pageHeader.GetAppHeader().HeaderSetter(QuasaLio.AppResources.StockDetails, OnLogoutButtonClicked, OnSettingsButtonClicked, null, true, false, true);
		pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
		pageHeader.GetLocationPicker().PickerEnabled = false;
		SetPageHeader(pageHeader, false);
		pageHeader.GetLocationPicker().DropDownImageVisible = false;
		configuration = talrerio.im.Helpers.ConfigurationManager.Instance.Configuration;
		setLocButtonVisibility();
		BindDetails(item);
		GetInventoryBins(item.ItemID);
	}

    async Task GetInventoryBins(Guid ItemID)
    {
        var inventory =
            await DataManager.Instance.InventoryRepository.Get(x =>
                x.ItemID == ItemID && x.InventoryLocationID == configuration.DefaultLocationID);
        
        var inventoryBins =
            await DataManager.Instance.InventoryBinRepository.GetAllWithChildren(
                x => x.InventoryID == inventory.ID && x.DeleteDate == null);

        FormattedString formattedString = null;
        if (inventoryBins != null)
        {
            formattedString = new FormattedString();
            foreach (var inventoryBin in inventoryBins)
            {
                formattedString.Spans.Add(new Span()
                {
                    Text = $"Bin:\n",
                    TextColor = Color.FromHex("#333333")
                  
                });
                formattedString.Spans.Add(new Span()
                {
                    Text = $"{inventoryBin.Description}\n",
                    TextColor = Color.FromHex("#1165D4"),
                    FontSize = 13
                });
            }
        }

        if (formattedString != null)
        {
            binsContent.FormattedText = formattedString;
        }

    }

    public void setLocButtonVisibility()
	{
	    locButton.IsEnabled = true;
	}

	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);

		if (!string.IsNullOrEmpty(ShortDesc.CustomLabelName.Text))
		{
			ShortDesc.CustomLabelName.OrientationChanged = true;
		}

		if (!string.IsNullOrEmpty(LongDesc.LongDescLabel.Text))
		{
			LongDesc.LongDescLabel.OrientationChanged = true;
		}
	}


	async void OnLogoutButtonClicked(object sender, EventArgs args)
	{
		await Navigation.PopAsync();
	}

	async void OnSettingsButtonClicked(object sender, EventArgs args)
	{
		await utility.PopToPage(Navigation, typeof(HomePage));
	}

	
	async void BindDetails(talrerio.im.Entity.Item item)
	{
	
		if (utility.CanAccessMobile() == false)
		{
			await utility.PopToPage(Navigation, typeof(HomePage));
			return;
		}
		
		_moreDetails = new talrerio.im.Entity.MoreDetails();
		
		var availableLocations = item.Locs.Loc;
		_ID = item._Id;
		ItemID = item._Id;
		_moreDetails.ItemId = ItemID;
		ItemShortDescription = item._sDesc;
		ShortDesc.CustomLabelName.Text = ItemShortDescription;
		OtherLocationShortDesc.CustomLabelName.Text = ItemShortDescription;
		_moreDetails.ItemShortDesc = ItemShortDescription;
		if (!string.IsNullOrWhiteSpace(item._ImageUrl))
			itemImage.Source = item._ImageUrl;
		if (!string.IsNullOrEmpty(item._lDesc) && !string.Equals(item._lDesc, item._sDesc, StringComparison.OrdinalIgnoreCase))
		{
			ItemLongDescription = item._lDesc;
			LongDesc.LongDescLabel.Text = ItemLongDescription;
			OtherLocationLongDesc.LongDescLabel.Text = ItemLongDescription;
		}
		_moreDetails.ItemLongDesc = ItemLongDescription;
		_moreDetails.Attachments = item.Attachments;
		var stockDetail = new talrerio.im.Entity.Loc();
		for (int i = 0; i < availableLocations.Count; i++)
		{
			if (availableLocations[i]._Mnemonic == configuration.DefaultLocation)
			{
				stockDetail = availableLocations[i];
			} else {
				otherLoc.Add(availableLocations[i]);
			}
		}

        UpdateDetails(stockDetail);
		_moreDetailsView = new MoreDetailsView(_moreDetails, configuration.TransactionType);

		parentContainer.Children.Add(_moreDetailsView,
			null,
			Constraint.RelativeToParent((parent) =>
				{
					return 0;
				}),
			Constraint.RelativeToParent((parent) =>
				{
					return parent.Width;
				}),
			Constraint.RelativeToParent((parent) =>
				{
					return parent.Height - 92;
				})
		);
	}

	void UpdateDetails(talrerio.im.Entity.Loc stockDetails)
	{
		var val = stockDetails;
		PXferInQ = val._PXferInQ.ToString();
		PRestockQ = val._PRestockQ.ToString();
		IssueUOM = val._IssueUOM;
		QOH = (val._QOH).ToString();
		Min = val._Min.ToString();
		Max = val._Max.ToString();
		Crit = val._Crit.ToString();
		PXferOutQ = val._PXferOutQ.ToString();
		ROQ = val._ROQ.ToString();
		PIssueQ = val._PIssueQ.ToString();
		ReplMethod = val._ReplMethod;
        
		_moreDetails.Min = utility.ConvertInt(Min);
		_moreDetails.Max = utility.ConvertInt(Max);
		_moreDetails.Roq =  utility.ConvertInt(ROQ);
		_moreDetails.Qoh = utility.ConvertInt(QOH);
		_moreDetails.Uom = utility.ConvertInt(val._UOMConvFactor);
		_moreDetails.Prq = utility.ConvertInt(PRestockQ);
		_moreDetails.Ptiq = utility.ConvertInt(PXferInQ);
		_moreDetails.Piq = utility.ConvertInt(PIssueQ);
		_moreDetails.Ptoq = utility.ConvertInt(PXferOutQ);
		_moreDetails.IssueUom = IssueUOM;
		_moreDetails.ReplMethod = ReplMethod;
		_moreDetails.Blocked = (val._Blocked ? QuasaLio.AppResources.BlockedYes : QuasaLio.AppResources.BlockedNo);
		_moreDetails.EnableAutoRepl = (val._AutoReplenish ? QuasaLio.AppResources.BlockedYes : QuasaLio.AppResources.BlockedNo);
		var grandCritTotal = 0;
		int crit;
		if (int.TryParse(val._Crit, out crit))
		{
			grandCritTotal = crit;
		}
		_moreDetails.Critical = grandCritTotal;

	}

	void UpdateOtherLocTab(List<talrerio.im.Entity.Loc> otherLocDetails)
	{
		if (otherLocDetails.Count > 0)
		{
			OtherLocationsLayout.Children.Clear();
			foreach (var val in otherLocDetails)
			{
				string locationName = "[location name]";
				var displayLocation = configuration.SyncedLocationList.FirstOrDefault((x) => x._Mnemonic == val._Mnemonic);
				if (displayLocation != null)
				{
					locationName = displayLocation.DisplayName.ToUpper();
				}

				var locationTitle = new Label()
				{
					Text = locationName,
					FontSize = 18,
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(5, 18, 0, 5),  
					HorizontalOptions = LayoutOptions.Center,
					TextColor = Color.FromHex("#949494")
				};

                OtherLocationsLayout.Children.Add(new StackLayout()
                {
	                Padding = 0, Margin = 0, Spacing = 0,
                    Children =
                    {
	                    locationTitle,
	                    new LabelValueField() { LabelText = QuasaLio.AppResources.QOH, ValueText = val._QOH.ToString() },
						new LabelValueField() { LabelText = QuasaLio.AppResources.RestockQuantity, ValueText = val._PRestockQ.ToString() },
						new LabelValueField() { LabelText = QuasaLio.AppResources.TransferInQuantity, ValueText = val._PXferInQ.ToString() },
						new LabelValueField() { LabelText = QuasaLio.AppResources.UOM, ValueText = val._IssueUOM },
                    }
                });

            }

		}
		else
		{
			NoOtherLocations.IsVisible = true;
		}

	}

	void OnDetailsButtonClicked(object sender, EventArgs e)
	{
		detailsButton.BackgroundColor = Color.FromHex("#2F82B2");
		moreDetailsButton.BackgroundColor = Color.FromHex("#323A45");
		locButton.BackgroundColor = Color.FromHex("#323A45");

		detailsView.IsVisible = true;
		_moreDetailsView.IsVisible = false;
		LocView.IsVisible = false;
	}

	void OnMoreDetailsButtonClicked(object sender, EventArgs e)
	{
		detailsButton.BackgroundColor = Color.FromHex("#323A45");
		moreDetailsButton.BackgroundColor = Color.FromHex("#2F82B2");
		locButton.BackgroundColor = Color.FromHex("#323A45");

		detailsView.IsVisible = false;
		_moreDetailsView.IsVisible = true;
		LocView.IsVisible = false;

		_moreDetailsView.longDescHyperlinkExpandable.LongDescLabel.checkLineCount();
		_moreDetailsView.shortDesc.ShortDescLabel.checkLineCount();

	}
	void OnLocationButtonClicked(object sender, EventArgs e)
	{
		detailsButton.BackgroundColor = Color.FromHex("#323A45");
		moreDetailsButton.BackgroundColor = Color.FromHex("#323A45");
		locButton.BackgroundColor = Color.FromHex("#2F82B2");

		UpdateOtherLocTab(otherLoc);
		detailsView.IsVisible = false;
		_moreDetailsView.IsVisible = false;
		LocView.IsVisible = true;

		OtherLocationLongDesc.LongDescLabel.checkLineCount();
		OtherLocationShortDesc.ShortDescLabel.checkLineCount();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		if (ShortDesc != null)
		{
			ShortDesc.ShortDescLabel.checkLineCount();
		}
		
		if (LongDesc != null)
		{
			LongDesc.LongDescLabel.checkLineCount();
		}
	}

    public override void OnInternetConnected()
    {
      base.OnInternetConnected();
      if (_moreDetailsView != null)
      {
        _moreDetailsView.isInternetConnected = true;
      }
    }
    
    public override void OnInternetDisconnected()
    {
      base.OnInternetDisconnected();
      if (_moreDetailsView != null)
      {
        _moreDetailsView.isInternetConnected = false;
      }
    }
	
}
}
