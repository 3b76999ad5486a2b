/*
 * Shows a multi-select user-defined field as a text entry whose value is picked from a popup list.
 * Tapping the overlaid touchView fills the shared PopupListContentView with a UDFList built over
 * _ItemSources, and that list calls back into OnItemSelected and DoneButtonPressed. Selection
 * state lives on each PopUpContentModel's isSelected flag. SaveChanges and ShowUdfs read those
 * flags to rebuild the display text and the pipe-separated selectedUdfValues and locationMnemonics
 * strings. A QR scan can also select values, and clearing the entry text clears every selection.
 */
using QuasaLio;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Controls
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class UDFEntry : ContentView
	{
        private bool NavigateFromSettings;
       public bool IsClickable = true;
        public string UDFName { get; set; } = "";
        public string UDFDataType { get; set; } = "";

        PopUpContentModel SelectedUDF { get; set; }
        public List<PopUpContentModel> SelectedLocations = new List<PopUpContentModel>();
        public List<PopUpContentModel> _ItemSources;
		ContentView PopupListContentView;
		public string selectedUdfValues;
		public string locationMnemonics;
		public string unSelectedlocationMnemonics;
		UDFList uDFList;
		public bool IsValueNotAvailable=false;
		public string gesture;
		public string Thickness;
		Configuration _configuration;

        /// <summary>
        /// A non-empty thickness selects a compact layout: height 50, no cross image, a full-size
        /// touch area and no margin. Otherwise the touch area is sized for the device and the entry
        /// gets 10-unit side margins.
        /// </summary>
        public UDFEntry (List<PopUpContentModel> itemSources, ContentView contentView, bool isSelected = false, string udfName ="",string udfType = "", bool IsBarCodeShow=true, bool IsTapped=true, string thickness = null,bool navigateFromSettings=false)
		{
			InitializeComponent ();
            _configuration = ConfigurationManager.Instance.Configuration;
            Thickness = thickness;
            NavigateFromSettings = navigateFromSettings;
            BindingContext = this;

			_ItemSources = itemSources;
			PopupListContentView = contentView;
			displayText.BarcodeOutSideActive = IsBarCodeShow;
            IsClickable = IsTapped;
            if (!string.IsNullOrEmpty(thickness))
            {
                displayText.IsCrossImageVisible = false;
                udfEntry.HeightRequest = 50;
                AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, 1, 1));
                absolute.Margin = new Thickness(0,0,0,0);
            }
            else
            {
                TextEntryLayoutChanged();
                absolute.Margin = new Thickness(10, 0, 10, 0);
            }
            // With isSelected set, the popup is built and shown, then SaveChanges at once fills
            // the text from items already flagged and hides the popup again.
            if (isSelected)
            {
                uDFList = new UDFList(_ItemSources, OnItemSelected, DoneButtonPressed, PopupListContentView, this);
                PopupListContentView.IsVisible = true;
                PopupListContentView.Content = uDFList;
                SaveChanges();
            }
            // For recent transactions no tap listener is attached, so the field can't open the
            // list, and its cross and barcode controls are turned off.
            if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                displayText.IsCrossImageVisible = false;
                displayText.BarcodeOutSideActive = false;
            }
            else
            {
                InitializeView();
            }
            UDFName = udfName;
            UDFDataType = udfType;
            displayText.BarCodeTag = udfName;
            displayText.BarCodeUDFType = udfType;
		}

        /// <summary>
        /// Sets touchView's bounds by idiom, orientation, platform and whether there is text.
        /// Widths below 1 leave a strip on the right uncovered, and that strip is wider when text
        /// is present (for example .78 instead of .85 on a phone in portrait). With the outside
        /// barcode off, touchView covers the whole area.
        /// </summary>
        private void TextEntryLayoutChanged()
        {
            if (displayText.BarcodeOutSideActive)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                    {
                        // A null Text counts as empty.
                        if (!string.IsNullOrEmpty(displayText.Text?.Trim()))
                        {
                            AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .89, 1));
                        }
                        else
                        {
                            AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .93, 1));
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(displayText.Text?.Trim()))
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .935, 1));
                            }
                            else
                            {
                                AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .925, 1));
                            }
                        }
                        else
                        {
                            AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .953, 1));
                        }
                    }
                }
                else
                {
                    if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                    {
                        if (!string.IsNullOrEmpty(displayText.Text?.Trim()))
                        {
                            AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .78, 1));
                        }
                        else
                        {
                            AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .85, 1));
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(displayText.Text?.Trim()))
                        {
                            AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .9, 1));
                        }
                        else
                        {
                            AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, .935, 1));
                        }
                    }
                }
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(touchView, new Rectangle(0, 0, 1, 1));
            }
        }

        private void InitializeView()
        {
            AddTouchListener();
        }
        private void AddTouchListener()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            touchView.GestureRecognizers.Add(tapGestureRecognizer);
        }
        protected override void OnSizeAllocated(double width, double height)
        {
           // Only the non-compact layout is recomputed on resize or rotation; the compact layout
           // keeps the full-size bounds set in the constructor.
           if(string.IsNullOrEmpty(Thickness))
            {
                TextEntryLayoutChanged();
            }
            base.OnSizeAllocated(width, height);
        }
        void OnTapped(object sender, EventArgs e)
		{
            // Nothing opens when IsClickable is false or the list has no items. Each tap builds a
            // new UDFList over the same item objects, so earlier selections show up in it.
            if (IsClickable == true && _ItemSources.Count > 0)
            {
                uDFList = new UDFList(_ItemSources, OnItemSelected, DoneButtonPressed, PopupListContentView, this);
                PopupListContentView.IsVisible = true;
                PopupListContentView.Content = uDFList;
            }

        }

		public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// A tap toggles the row's isSelected flag. SelectedLocations gains the item only if no
			// entry with the same LocationMnemonic is already there, and deselecting does not
			// remove it.
			var selectedUDF = e.SelectedItem as PopUpContentModel;
			if (selectedUDF != null)
			{
				selectedUDF.isSelected = !selectedUDF.isSelected;
				if (SelectedLocations.FirstOrDefault(x => x.LocationMnemonic == selectedUDF.LocationMnemonic)==null)
				{
					SelectedLocations.Add(selectedUDF);
				}
			}
			if (uDFList!=null)
			{
				// Taking focus off the list's search bar after a pick closes its keyboard.
				uDFList.SearchBarRef.Unfocus();
			}
           
            ((ListView)sender).SelectedItem = null;
			
		}

		public void DoneButtonPressed(object sender, EventArgs e)
		{
			SaveChanges();
		}

		/// <summary>
		/// Rebuilds the outputs from the isSelected flags in list order. For selected items "A"
		/// (L1) and "B" (L2), the text becomes "A, B", selectedUdfValues becomes "A|B" and
		/// locationMnemonics becomes "L1|L2". With no selection all three stay empty, and the
		/// trimming is skipped.
		/// </summary>
		public void SaveChanges()
		{
			selectedUdfValues = "";
			string displayValue = "";
			locationMnemonics ="";
			foreach (PopUpContentModel item in _ItemSources)
			{
				if (item.isSelected)
				{
					displayValue += item.DisplayVal + ", ";
					selectedUdfValues += item.DisplayVal + "|";
					locationMnemonics += item.LocationMnemonic + "|";
				}
			}
			displayText.Text = displayValue;
            // The display string ends in ", " and the two other strings end in "|" whenever
            // anything was added, so dropping 2 and 1 characters removes exactly the trailing
            // separators.
            if (displayText.Text.Length>0)
            {
                displayText.Text = displayText.Text.Remove(displayText.Text.Length - 2);
                selectedUdfValues = selectedUdfValues.Remove(selectedUdfValues.Length - 1);
                locationMnemonics = locationMnemonics.Remove(locationMnemonics.Length - 1);
            }
              
			PopupListContentView.IsVisible = false;
		}

		/// <summary>
		/// Builds the same three values as SaveChanges, but leaves the popup's visibility
		/// unchanged.
		/// </summary>
		public void ShowUdfs()
		{
			selectedUdfValues = "";
			string displayValue = "";
			locationMnemonics="";
			foreach (PopUpContentModel item in _ItemSources)
			{
				if (item.isSelected)
				{
					displayValue += item.DisplayVal + ", ";
					selectedUdfValues += item.DisplayVal + "|";
					locationMnemonics += item.LocationMnemonic + "|";
				}
			}
			displayText.Text = displayValue;
            if (displayText.Text.Length > 0)
            {
                displayText.Text = displayText.Text.Remove(displayText.Text.Length - 2);
                selectedUdfValues = selectedUdfValues.Remove(selectedUdfValues.Length - 1);
                locationMnemonics = locationMnemonics.Remove(locationMnemonics.Length - 1);
            }
		}

        public event EventHandler OnHandle_QRCode_Clicked;
        private void QRCodeClickedEvent(System.Object sender, EventArgs e)
        {
            // Handle Button Event   
            OnHandle_QRCode_Clicked?.Invoke(sender, e);
        }

        /// <summary>
        /// Every item whose DisplayVal equals the scanned ID is selected; items already selected
        /// stay selected. On a match the outputs are rebuilt, the popup is hidden and the flag is
        /// reset to false for the next scan. With no match an error sound plays and an alert is
        /// shown.
        /// </summary>
        public async void AfterQRCodeScan(string itemID)
        {
            foreach (PopUpContentModel item in _ItemSources)
            {
                if (item.DisplayVal == itemID)
                {
                    IsValueNotAvailable = true;
                    item.isSelected = true;
                }
            }
            
            if (IsValueNotAvailable == true)
            {
                SaveChanges();
                IsValueNotAvailable = !IsValueNotAvailable;
            }
            else
            {
                AudioManager.Instance.PlayError();
                await CustomAlertManager.Instance.DisplayAlert(AppResources.DialogTitleError, AppResources.NotFoundMultiSelectUDFValue, AppResources.OkButtonTitle);
            }
        }

        internal void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the text deselects every item and sets selectedUdfValues to null rather
            // than empty. When the control was opened from settings, an empty text leaves the
            // selections as they are.
            if (!NavigateFromSettings && string.IsNullOrEmpty(e.NewTextValue))
            {
                selectedUdfValues = null;
                displayText.Text = "";
                locationMnemonics = "";

                foreach (PopUpContentModel item in _ItemSources)
                {
                    item.isSelected = false;
                }
            }
            // The touch area's width depends on whether there is text, so it is recomputed on
            // every change.
            TextEntryLayoutChanged();
        }

    }
}
