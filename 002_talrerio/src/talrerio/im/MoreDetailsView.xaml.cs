using System;
using System.Linq;
using DownloadManager;
using talrerio.im.Controls;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using QuasaLio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuasaLio.Helpers;

namespace talrerio.im
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MoreDetailsView : RelativeLayout
	{
		/// <summary>
		/// Holds the XAML-defined LongDesc control; the constructor assigns it after setting its
		/// text.
		/// </summary>
		public talrerio.im.Controls.LongDescHyperlinkExpandableLabel longDescHyperlinkExpandable;
		/// <summary>
		/// Holds the XAML-defined ShortDesc control; the constructor assigns it after setting its
		/// text.
		/// </summary>
		public talrerio.im.Controls.ShortDescExpandableLabel shortDesc;
		public MoreDetails MoreDetails { get; set; }
       
		/// <summary>
		/// Read by each attachment tap handler, and nothing in this class sets it. It starts false,
		/// so taps show the error alert until a caller sets it to true.
		/// </summary>
		public bool isInternetConnected;
		private IDownloader downloader;
		/// <summary>
		/// Remembers the label most recently tapped that had both text and a URI.
		/// </summary>
		Controls.AttachmentLabel CurrentAttachment;

		/// <summary>
		/// Fills the description labels and computes the stock status. For free-issue replenishment
		/// it hides four fields. It binds the view to the model, then builds one tappable section
		/// for each attachment that has both a name and a path.
		/// </summary>
		public MoreDetailsView (MoreDetails moreDetails,TransactionType transactionType)
		{
			InitializeComponent ();
			downloader = DependencyService.Get<IDownloader>();
			MoreDetails = moreDetails;
			ShortDesc.CustomLabelName.Text = MoreDetails.ItemShortDesc;
			LongDesc.LongDescLabel.Text = MoreDetails.ItemLongDesc;
			longDescHyperlinkExpandable = LongDesc;
			shortDesc = ShortDesc;
			// Runs before BindingContext is assigned, so the bound status field sees the computed
			// Status when binding first applies.
			UpdateStatus ();
			if (transactionType == TransactionType.FreeIssueReplenishment)
				{
				statusField.IsVisible = false;
				penIssueField.IsVisible = false;
				penTransferOutField.IsVisible = false;
				autoReplenishField.IsVisible = false;
			}
			this.BindingContext = MoreDetails;
			// A null Attachments object or an empty list takes the else branch, which hides the
			// whole attachment area.
			if (moreDetails.Attachments != null && moreDetails.Attachments.Attachment.Any()) {
				attachmentLayout.IsVisible = true;
				attachmentLabel.IsVisible = true;
                // Increments only for kept attachments. If entries 0 and 2 are kept and entry 1 is
                // skipped, the ids are "_0" and "_1".
                int attachmentCounter = 0;
				foreach (var attachment in moreDetails.Attachments.Attachment) {
                    if (!string.IsNullOrEmpty(attachment.Name) && !string.IsNullOrEmpty(attachment.AttachmentPath))
                    {
                        string attachmentName = attachment.Name.ToString();
                        // The name was already checked to be non-empty, so "N/A" appears only for
                        // a whitespace-only name such as "  ".
                        attachmentName = !string.IsNullOrWhiteSpace(attachmentName) ? attachmentName : "N/A";

                        Controls.AttachmentLabel attachmentHeader = new Controls.AttachmentLabel()
                        {
                            Text = attachmentName,
                            AttachmentName = attachmentName,
                            AutomationId = string.Format("AttachmentName_" + attachmentCounter),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            VerticalTextAlignment = TextAlignment.Center,
                            TextColor = Color.FromHex("#082358"),
                            FontAttributes = FontAttributes.Bold
						};

						var Desc = new Label () {
							Text = attachment.Description,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							VerticalOptions = LayoutOptions.FillAndExpand,
							VerticalTextAlignment = TextAlignment.Center,
							FontSize = 14,
                            TextColor = Color.FromHex("#082358"),
                            AutomationId = string.Format("AttachmentDesc_" + attachmentCounter)
                        };
						// Stores the path on the label so the tap handler can read it back from
						// the section.
						attachmentHeader.URI = attachment.AttachmentPath;
						StackLayout attachmentSection = new StackLayout {
							VerticalOptions = LayoutOptions.FillAndExpand,
							Padding = new Thickness (0, 2, 0, 0),
							Children = {
								attachmentHeader,
								Desc,
								new BoxView() { HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = new Thickness (0, 0, 0, 0) }
							}
						};
						var tapGestureRecognizer = new TapGestureRecognizer();
						tapGestureRecognizer.Tapped += async (s, e) => {
                                // on Tapped
                                if (isInternetConnected)
                                {
                                    // The header is Children[0] because the section is built as
                                    // header, description, divider; reordering those children
                                    // would break this lookup.
                                    var selectedAttachment = attachmentSection.Children[0] as Controls.AttachmentLabel;
                                    if (selectedAttachment != null && !string.IsNullOrEmpty(selectedAttachment.Text.ToString()) && !string.IsNullOrEmpty(selectedAttachment.URI))
                                    {
                                        CurrentAttachment = selectedAttachment;
										// Link paths open outside the app. Any other path is
										// downloaded and then opened in the viewer by the
										// completion handler.
										if (Utility.Common.isAttachmentIsLinkToURl (selectedAttachment.URI)) {
											Device.OpenUri (new Uri (selectedAttachment.URI));
										} else {
											// The handler is removed before it is added, so at
											// most one is attached, and it is removed again when
											// the download completes.
											downloader.OnFileDownloaded -= Downloader_OnFileDownloaded;
											downloader.OnFileDownloaded += Downloader_OnFileDownloaded;
											// attachmentName is declared inside the loop, so each
											// handler downloads under its own attachment's name.
											downloader.DownloadFile (selectedAttachment.URI, attachmentName);
										}
                                    }
                                }
                                else
                                {
                                    await CustomAlertManager.Instance.DisplayAlert("", AppResources.ViewAttachmentError, AppResources.OkButtonTitle);
                                }
						};
						attachmentSection.GestureRecognizers.Add (tapGestureRecognizer);
						attachmentLayout.Children.Add (attachmentSection);
                        attachmentCounter++;
                    }
				}
			} else {
				attachmentLayout.IsVisible = false;
				attachmentLabel.IsVisible = false;
			}
				
		}

        /// <summary>
        /// Detaches the download handler, then passes the saved file name as both arguments to the
        /// platform viewer.
        /// </summary>
        private void openAttachment(string fileName)
        {
            downloader.OnFileDownloaded -= Downloader_OnFileDownloaded;
			DependencyService.Get<IAttachmentViewer>().openAttachment (fileName, fileName);
        }



		/// <summary>
		/// Detaches itself first, so one completed download triggers at most one open or alert. It
		/// then hides the loader and opens the file if it was saved, otherwise it shows an error.
		/// </summary>
		void Downloader_OnFileDownloaded (object sender, DownloadEventArgs e)
		{
			downloader.OnFileDownloaded -= Downloader_OnFileDownloaded;
			AppLoaderViewModel.Instance.LoaderVisibility = false;
			if (e.FileSaved)
				openAttachment (e.FileName);
			else
				CustomAlertManager.Instance.DisplayAlert ("", "Error while saving the file", "Close");
		}

        /// <summary>
        /// The checks run in order, so the first match wins. With Critical 5, Min 10 and Max 50:
        /// Qoh 3 gives Critical (red), Qoh 10 gives BelowMin, Qoh 60 gives AboveMax, and Qoh 30
        /// gives Ok. The Ok branch leaves the text color unchanged.
        /// </summary>
        void UpdateStatus() {
            if (MoreDetails.Qoh < MoreDetails.Critical) {
                MoreDetails.Status = AppResources.StatusCritical;
                statusField.ValueTextColor = Xamarin.Forms.Color.Red;
            } else if (MoreDetails.Qoh <= MoreDetails.Min) {
                MoreDetails.Status = AppResources.StatusBelowMin;
                statusField.ValueTextColor = Xamarin.Forms.Color.FromHex("#2F82B2");
            } else if (MoreDetails.Qoh > MoreDetails.Max) {
                MoreDetails.Status = AppResources.StatusAboveMax;
                statusField.ValueTextColor = Xamarin.Forms.Color.FromHex("#2F82B2");
            } else {
                MoreDetails.Status = AppResources.StatusOk;
            }
        }

        void attachmentList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {}
	}
}
