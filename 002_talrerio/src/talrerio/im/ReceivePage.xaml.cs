/*
 * Builds the page that shows one requisition for receiving, or for transferring its items when the
 * configured transaction type is outbound transfer. The constructor stores the requisition and the
 * optional restock and transfer request objects. It adds a notes editor prefilled from the
 * requisition note, then sets header text and label visibility for the configured transaction
 * type. In receive mode it picks the transfer-receive or restock-receive UDF definitions by
 * requisition type, and each builder turns them into labeled input rows appended to
 * stackTopContainer. Only after that does it bind requisition, location and failed transaction
 * details and make the page its own binding context.
 */
using talrerio.im.Controls;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using QuasaLio;
using talrerio.im.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivePage : BasePage
    {
        #region Private Variables

        /// <summary>
        /// Requisition passed to the constructor. Its note, type and destination name are read
        /// there, and it is handed to BindRequisitionDetails.
        /// </summary>
        private Requisition _itemDetails = null;
        /// <summary>
        /// Configuration read once in the constructor. It decides receive versus outbound transfer
        /// mode and supplies the UDF definition sets.
        /// </summary>
        private Configuration _configuration;
        private List<ReceiveListItem> _receiveItemList = new List<ReceiveListItem>();
        private List<ReceiveListItem> _receiveListForOpenQTy = new List<ReceiveListItem>();
        private Common _utility = new Common();
        private CustomEditor _notes;
        private CustomEditor transactionEditorNotes;

        /// <summary>
        /// Lower-case data type names, matching the literals the UDF builders compare against.
        /// </summary>
        private List<string> supportedUdfTpes = new List<string>() { "string", "number", "integer", "multiselect" };
        PostTransferReq _postTransReq;
        PostRestockReq _postRestockReq;
        /// <summary>
        /// Rows built for rendered UDFs, in definition order. A builder recreates it only when at
        /// least one definition exists, so it stays null if none are configured.
        /// </summary>
        private List<StackLayout> _udfViewList;
        public string mUDFNameScan { get; set; } = "";
        public string mUDFDataType { get; set; } = "";
        /// <summary>
        /// Holds the definition set last loaded by a builder. It is replaced by the configuration's
        /// own object, which may be null.
        /// </summary>
        private UDFs udfs = new UDFs();
        private ResponseDetails inventoryResponse = new ResponseDetails();
       
        private ObservableCollection<DataSource> itemListSource;

        #endregion

        #region Properties

        public string Type { get; set; }

        public string DestinationLoc { get; set; }

        public string Requisition { get; set; }

        public string State { get; set; }

        public string DueDate { get; set; }

        /// <summary>
        /// Each builder overwrites this for every text, number or integer UDF, so afterwards it
        /// refers only to the last such entry created.
        /// </summary>
        public CustomEntry customEntryUDF { get; set; }
        public ReceiveSearchPage receiveSearchPage { get; set; }
        public float EPSILON { get; private set; }

        bool isAndroidBack = false;

        #endregion

        #region Constructor

        /// <summary>
        /// All three arguments default to null, but item is read for its note and, in both handled
        /// modes, for its type or destination name, so a requisition must be passed.
        /// </summary>
        public ReceivePage(Requisition item = null,PostRestockReq postRestockReq=null,PostTransferReq postTransferReq=null)
        {
            // Must run first so that XAML-named controls such as transactionNote, stackEditor and
            // pageHeader exist before they are used below.
            InitializeComponent();
            setQuickScanView(quickScanView);
            _configuration = ConfigurationManager.Instance.Configuration;
            _itemDetails = item;
            _postRestockReq = postRestockReq;
            _postTransReq = postTransferReq;
            transactionNote.IsVisible = true;
            // Notes editor built in code with the page's Editor style, limited to 1024 characters
            // and placed inside stackEditor.
            transactionEditorNotes = new CustomEditor
            {
                Style = (Style)Resources["Editor"],
                HeightRequest = 80,
                MaxLength = 1024,
                isEdit = false,
                AutomationId = "TransactionEditorNotes",
                BackgroundColor = Color.White
            };
            stackEditor.Children.Add(transactionEditorNotes);
            // A null or empty note leaves the editor blank; otherwise the note is shown trimmed.
            if (!string.IsNullOrEmpty(_itemDetails._Note))
            {
                transactionEditorNotes.Text = _itemDetails._Note.Trim();
            }
            // Only Receive and OutboundTransfer are handled. For any other type the header and
            // labels keep their XAML state and no UDF rows are built.
            if (_configuration.TransactionType == TransactionType.Receive)
            {
                pageHeader.GetAppHeader().HeaderSetter(AppResources.RecieveButton, OnBackButtonClicked, OnHomeButtonClicked, null,true,false,true);
                destinationLocLbl.IsVisible = false;
                udfLbl.IsVisible = false;
                // Transfer requisitions use the transfer-receive UDF set; every other requisition
                // type falls back to the restock-receive set.
                if(item._RequisitionType== Constants.TRANSFER_REQ)
                {
                    GetTransferRecieveUDfs();
                }
                else
                {
                    GetRestockRecieveUDfs();
                }
               
            }
            else if (_configuration.TransactionType == TransactionType.OutboundTransfer)
            {
                // Outbound mode relabels the page for transferring: it shows the destination
                // location, hides the type label and renames the action button and the items
                // heading.
                destinationLocLbl.ValueText = item.DestinationLocName;
                RecvLbl.Text = AppResources.Trans;
                pageHeader.GetAppHeader().HeaderSetter(AppResources.TransferSearchLabel, OnBackButtonClicked, OnHomeButtonClicked, null, true, false,true);
                destinationLocLbl.IsVisible = true;
                typeLbl.IsVisible = false;
                RecieveButton.Text = AppResources.TransferButton;
                receiveItemsText.Text = AppResources.ItemsToTransfer;
                receiveItemsText.HorizontalOptions = LayoutOptions.CenterAndExpand;
                GetTransferUDfs();
            }
            

            // The header's location picker is wired to the page popup, then disabled with its
            // drop-down arrow hidden, so the location cannot be changed here.
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader);
            pageHeader.GetLocationPicker().PickerEnabled = false;
            pageHeader.GetLocationPicker().DropDownImageVisible = false;
            // Widths are fractions of the main page width. On a 400-unit-wide screen OpenButton
            // gets 108 and RecvLbl 80.
            OpenButton.WidthRequest = Application.Current.MainPage.Width * 0.27;
            RecvLbl.WidthRequest = Application.Current.MainPage.Width * 0.2;
            BindRequisitionDetails(_itemDetails);
            BindLocationDetails();
            BindGlobaLFailedTransactionDetails();
            // With the page as binding context, XAML bindings resolve against its own properties
            // such as Type, State and DueDate.
            BindingContext = this;
        }

        #endregion

        #region SearchReceive UDfs
        /// <summary>
        /// Renders the transfer-receive UDF definitions as input rows under stackTopContainer. It
        /// shows udfLbl only when at least one definition exists.
        /// </summary>
        public void GetTransferRecieveUDfs()
        {
            udfs = new UDFs();

            udfs = _configuration.TransferRecieveUdfDetails;
            // A null definition set or an empty UDF list hides udfLbl and adds no rows.
            if (udfs != null && udfs.UDF.Count() > 0)
            {

                udfLbl.IsVisible = true;
                _udfViewList = new List<StackLayout>();
                // The index i also forms each row's AutomationId. It counts every definition,
                // including skipped types, so the third definition gets
                // UDFEntry_StringNumberInteger_2 even if an earlier one produced no row.
                for (int i = 0; i < udfs.UDF.Count(); i++)
                {
                    var udf = udfs.UDF.ElementAt(i);
                    List<UDF> tempUdf = new List<UDF>();
                    tempUdf.Add(udf);
                    var nameToShow = !string.IsNullOrWhiteSpace(udf._Name) ? udf._Name : string.Empty;
                    var valueToShow = !string.IsNullOrWhiteSpace(udf._Desc) ? udf._Desc : udf._Name;

                    bool result;
                    // Required fields get an asterisk prefix: an _IsReq of "true" turns the name
                    // Lot into "* Lot". A value that does not parse as a boolean counts as not
                    // required. The prefixed name also becomes ClassId and BarCodeTag.
                    if (bool.TryParse(udf._IsReq, out result) && result)
                        nameToShow = "* " + nameToShow;

                    // Value saved from a failed transaction for this UDF name, if any. It takes
                    // priority over the definition's _DataValues when prefilling text entries.
                    var failedTransData = GetFailedTransactionDetailsForUDF(udf._Name);
                    StackLayout udfItem = null;

                    // Data types are compared after ToLower. A type other than string, number,
                    // integer or multiselect leaves udfItem null, so no row is added for it.
                    if (udf._DataType.ToLower() == "string" || udf._DataType.ToLower() == "number" || udf._DataType.ToLower() == "integer")
                    {
                        string barCodeType = udf._DataType.ToLower();

                        // Number and integer types get a numeric keyboard; string gets the text
                        // keyboard.
                        customEntryUDF = new CustomEntry()
                        {
                            Style = (Style)Resources["Entry"],
                            ClassId = nameToShow,
                            HeightRequest = 50,
                            BarcodeOutSideActive = true,
                            BarCodeUDFType = barCodeType,
                            BarCodeTag = nameToShow,
                            Keyboard = barCodeType == "number" || barCodeType == "integer" ? Keyboard.Numeric : Keyboard.Text,
                            Text = failedTransData != null ? failedTransData._Value : udf._DataValues,
                            AutomationId = string.Format("UDFEntry_StringNumberInteger_{0}", i),//UI Automation
                            BackgroundColor = Color.Transparent
                        };

                        // Removing before adding leaves exactly one subscription of
                        // UDFScannerClickedEvent on the entry.
                        customEntryUDF.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                        customEntryUDF.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;

                        // Each row stacks the name label with a colon, the input and a one-unit
                        // grey divider.
                        udfItem = new StackLayout
                        {
                            Children = {
                                new Label{AutomationId = string.Format("UDFName_{0}", i),//UI Automation
                                    Text = $"{nameToShow}:",
                                    Margin = new Thickness(10, 0, 0, 0),FontSize= 15,Style=(Style)Resources["labelForUDF"]
                                },
                                customEntryUDF, new BoxView
                                {
                                    HeightRequest = 1,
                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                    Margin=5
                                }
                            }

                        };
                    }
                    else if (udf._DataType.ToLower() == "multiselect")
                    {
                        List<PopUpContentModel> popUpContent = new List<PopUpContentModel>();
                        // Options come from _DataValues split on '|', and empty segments are
                        // skipped, so "A||B|" yields the options A and B.
                        var dataVal = udf._DataValues.Split('|');
                        for (int j = 0; j < dataVal.Length; j++)
                        {
                            string item = dataVal[j];
                            if (item != "")
                                popUpContent.Add(new PopUpContentModel
                                {
                                    DisplayVal = item,
                                });
                        }
                        // Multiselect rows are built from the option list and PopupListContentView
                        // only; failed transaction data is not used to prefill them.
                        UDFEntry udfEntry = new UDFEntry(popUpContent, PopupListContentView, false, nameToShow, udf._DataType.ToLower(), true, true);//(re-use) for Multiselect

                        udfEntry.AutomationId = string.Format("UDFEntry_Multiselect_{0}", i);//UI Automation

                        udfEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                        udfEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;

                        udfItem = new StackLayout
                        {
                            Children = {
                                new Label{AutomationId = string.Format("UDFName_{0}", i),//UI Automation
                                    Text = $"{nameToShow}:",
                                    Margin = new Thickness(10, 0, 0, 0),FontSize= 15,Style=(Style)Resources["labelForUDF"]
                                },
                                udfEntry, new BoxView
                                {
                                    HeightRequest = 1,
                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                    Margin=5
                                }
                            }

                        };
                    }

                    // Each row goes into both the tracked list and the visible container, keeping
                    // definition order.
                    if (udfItem != null)
                    {
                        _udfViewList.Add(udfItem);
                        stackTopContainer.Children.Add(udfItem);
                    }
                }
            }
            else
            {
                // With no definitions, udfLbl stays hidden and _udfViewList keeps whatever it held
                // before.
                udfLbl.IsVisible = false;
            }
        }

        /// <summary>
        /// Builds rows the same way as GetTransferRecieveUDfs, but reads RestockRecieveUdfDetails
        /// and prefills text entries from failed restock transaction data.
        /// </summary>
        public void GetRestockRecieveUDfs()
        {
            udfs = new UDFs();

            udfs = _configuration.RestockRecieveUdfDetails;
            if (udfs != null && udfs.UDF.Count() > 0)
            {

                udfLbl.IsVisible = true;
                _udfViewList = new List<StackLayout>();
                for (int i = 0; i < udfs.UDF.Count(); i++)
                {
                    var udf = udfs.UDF.ElementAt(i);
                    List<UDF> tempUdf = new List<UDF>();
                    tempUdf.Add(udf);
                    var nameToShow = !string.IsNullOrWhiteSpace(udf._Name) ? udf._Name : string.Empty;
                    var valueToShow = !string.IsNullOrWhiteSpace(udf._Desc) ? udf._Desc : udf._Name;

                    bool result;
                    if (bool.TryParse(udf._IsReq, out result) && result)
                        nameToShow = "* " + nameToShow;

                    // Uses the restock-specific lookup, so values saved from failed transfer
                    // transactions do not prefill these fields.
                    var failedTransData = GetFailedRestockTransactionDetailsForUDF(udf._Name);
                    StackLayout udfItem = null;

                    if (udf._DataType.ToLower() == "string" || udf._DataType.ToLower() == "number" || udf._DataType.ToLower() == "integer")
                    {
                        string barCodeType = udf._DataType.ToLower();

                        customEntryUDF = new CustomEntry()
                        {
                            Style = (Style)Resources["Entry"],
                            ClassId = nameToShow,
                            HeightRequest = 50,
                            BarcodeOutSideActive = true,
                            BarCodeUDFType = barCodeType,
                            BarCodeTag = nameToShow,
                            Keyboard = barCodeType == "number" || barCodeType == "integer" ? Keyboard.Numeric : Keyboard.Text,
                            Text = failedTransData != null ? failedTransData._Value : udf._DataValues,
                            AutomationId = string.Format("UDFEntry_StringNumberInteger_{0}", i),//UI Automation
                            BackgroundColor = Color.Transparent
                        };

                        customEntryUDF.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                        customEntryUDF.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;

                        udfItem = new StackLayout
                        {
                            Children = {
                                new Label{AutomationId = string.Format("UDFName_{0}", i),//UI Automation
                                    Text = $"{nameToShow}:",
                                    Margin = new Thickness(10, 0, 0, 0),FontSize= 15,Style=(Style)Resources["labelForUDF"]
                                },
                                customEntryUDF, new BoxView
                                {
                                    HeightRequest = 1,
                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                    Margin=5
                                }
                            }

                        };
                    }
                    else if (udf._DataType.ToLower() == "multiselect")
                    {
                        List<PopUpContentModel> popUpContent = new List<PopUpContentModel>();
                        // Same split-and-skip rule as the transfer builder: "A||B|" yields A and
                        // B.
                        var dataVal = udf._DataValues.Split('|');
                        for (int j = 0; j < dataVal.Length; j++)
                        {
                            string item = dataVal[j];
                            if (item != "")
                                popUpContent.Add(new PopUpContentModel
                                {
                                    DisplayVal = item,
                                });
                        }
                        UDFEntry udfEntry = new UDFEntry(popUpContent, PopupListContentView, false, nameToShow, udf._DataType.ToLower(), true, true);//(re-use) for Multiselect

                        udfEntry.AutomationId = string.Format("UDFEntry_Multiselect_{0}", i);//UI Automation

                        udfEntry.OnHandle_QRCode_Clicked -= UDFScannerClickedEvent;
                        udfEntry.OnHandle_QRCode_Clicked += UDFScannerClickedEvent;

                        udfItem = new StackLayout
                        {
                            Children = {
                                new Label{AutomationId = string.Format("UDFName_{0}", i),//UI Automation
                                    Text = $"{nameToShow}:",
                                    Margin = new Thickness(10, 0, 0, 0),FontSize= 15,Style=(Style)Resources["labelForUDF"]
                                },
                                udfEntry, new BoxView
                                {
                                    HeightRequest = 1,
                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                    Margin=5
                                }
                            }

                        };
                    }

                    if (udfItem != null)
                    {
                        _udfViewList.Add(udfItem);
                        stackTopContainer.Children.Add(udfItem);
                    }
                }
            }
            else
            {
                // As in the transfer builder, an absent or empty set hides udfLbl and adds no
                // rows.
                udfLbl.IsVisible = false;
            }
        }

        #endregion


    }
}
