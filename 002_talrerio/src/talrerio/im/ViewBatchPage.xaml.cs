/*
 * Shows either the current batch of inventory items for an issue, return or free-issue
 * replenishment, or a read-only view of one past transaction when the configured transaction type
 * is RecentTransactions. The constructor reads the shared configuration singleton and picks one of
 * two binding paths. The batch path builds rows from the configuration's batch collection and adds
 * the reference fields and notes. The past-transaction path builds the UDF fields, references,
 * item rows and notes from the RecentTransaction it was given. Back and home navigation clear the
 * shared batch items under the conditions in each handler, and OnAppearing sends the user home
 * when they lack permission for the active transaction type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using QuasaLio;
using talrerio.im.Controls;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using QuasaLio.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    public partial class ViewBatchPage : BasePage
    {
        /// <summary>
        /// Helper used for the permission checks and for popping back to HomePage.
        /// </summary>
        private Common _utility = new Common();

        /// <summary>
        /// The setter raises a change notification so that bindings against this page pick up the
        /// new value; the constructor sets BindingContext to this page.
        /// </summary>
        public bool IsVisibleIndicator
        {
            get { return _isVisibleIndicator; }
            set
            {
                _isVisibleIndicator = value;
                OnPropertyChanged(nameof(IsVisibleIndicator));
            }
        }

        /// <summary>
        /// Row views for the batch items. The count of rows already added decides each new row's
        /// style, and OnAppearing refreshes every row.
        /// </summary>
        private List<BatchListItem> _batchItemList = new List<BatchListItem>();
        /// <summary>
        /// OnAppearing re-runs the short-description line count for each replenishment row in this
        /// list.
        /// </summary>
        private List<ReplenishBatchItemView> _replenishBatchItemList = new List<ReplenishBatchItemView>();

        /// <summary>
        /// UDF layouts built by ShowRecentTransactionUDFs; each layout is also added to
        /// stackContainer.
        /// </summary>
        private List<StackLayout> _udfViewList;
        private List<ReferenceEntry> _RefEntries;
        /// <summary>
        /// Maps a reference name to every reference with that name, nested child references
        /// included, so that each distinct name becomes one ReferenceEntry.
        /// </summary>
        private Dictionary<string, List<Ref>> _referenceDict;
        private Configuration _configuration;

        /// <summary>
        /// A single notes editor that the constructor creates; the bind methods place it under a
        /// "Notes" label.
        /// </summary>
        private Editor notes;

        private User userObj;

        private IssueToUserView issueToUserView;

        /// <summary>
        /// The issue, return and replenishment objects are optional constructor arguments. When one
        /// is supplied, its note prefills the editor, and its presence makes back navigation clear
        /// the shared batch items.
        /// </summary>
        private IssueInv _issueInv;

        private ReturnInv _returnInv;

        private ReplenishInventory _replenishInventory;
        public RecentTransaction _recentTransaction;
        /// <summary>
        /// Rows for a past transaction. The count of rows already added alternates the row style,
        /// as with the batch rows.
        /// </summary>
        private List<BatchListItem> transactionItems = new List<BatchListItem>();
        private string mUDFDataTypeScan = "";
        private string mUDFNameScan = "";
        public bool shouldDisableParent;
        private bool _isVisibleIndicator;

        public ViewBatchPage(
            IssueInv issueInv = null,
            ReturnInv returnInv = null,
            ReplenishInventory replenishInventory = null,
            RecentTransaction recentTransaction = null
        )
        {
            // Must run first, because every later step uses named elements that the XAML creates,
            // such as pageHeader and the stack containers.
            InitializeComponent();
            setListenerOnOutsidePopUpLayout();

            setQuickScanView(quickScanView);

            _configuration = ConfigurationManager.Instance.Configuration;

            viewTransactionStackContainer.IsVisible = false;
            // The header differs only in its title: the view-transaction title for a past
            // transaction, and the batch title in every other mode.
            if(_configuration.TransactionType == TransactionType.RecentTransactions)
                pageHeader.GetAppHeader().HeaderSetter(AppResources.ViewTransactionTitle, OnBackButtonClicked, OnHomeButtonClicked, null, true,false, true);
            else
                pageHeader.GetAppHeader().HeaderSetter(AppResources.ViewBatch, OnBackButtonClicked, OnHomeButtonClicked, null, true, false, true);
            pageHeader.GetLocationPicker().LocationPickerPopup = LocationPickerPopup;
            SetPageHeader(pageHeader,false);
            // The location picker is shown but locked, with its dropdown arrow hidden.
            pageHeader.GetLocationPicker().PickerEnabled = false;
            pageHeader.GetLocationPicker().DropDownImageVisible = false;
            _issueInv = issueInv;
     
            _returnInv = returnInv;
            _replenishInventory = replenishInventory;
            _recentTransaction = recentTransaction;
            userObj = _configuration.UserDetails;

            // The editor is created before the binding calls and BindFailedTransactionDetails,
            // because all of them set notes.Text or add the editor to a layout.
            notes = new Editor
            {
                Style = (Style)Resources["Editor"],
                HeightRequest = 80,
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#000000")
            };

            // Past-transaction mode is read-only: the notes area is disabled, the transaction
            // details section is shown and the submit button is hidden.
            if (_configuration.TransactionType == TransactionType.RecentTransactions)
            {
                notesStackContainer.IsEnabled = false;
                viewTransactionStackContainer.IsVisible = true;
                submitBtnLayout.IsVisible = false;
                // This method is async void and is not awaited, so the constructor continues while
                // the awaited reference loading is still pending. Rows and the notes section can
                // therefore be added after the constructor returns.
                BindRecentTransactionItems(_configuration.UserID,_recentTransaction);
            }
            else
                BindBatchItemsAsync(_configuration.UserID);

            UpdateFreeIssueUI();
            BindLocationDetails();
            BindFailedTransactionDetails();
            // Assigned last, after every field that a binding reads has been set.
            BindingContext = this;
        }

        private void setListenerOnOutsidePopUpLayout()
        {
            var outSideTapGesture = new TapGestureRecognizer();
            outSideTapGesture.Tapped += OnOutSidePopUpTouched;
            
        }

        /// <summary>
        /// Hides the reference popup list when it is visible; otherwise this does nothing.
        /// </summary>
        private void OnOutSidePopUpTouched(object sender, EventArgs e)
        {
            if (PopupListContentView.IsVisible)
            {
                PopupListContentView.IsVisible = false;
            }
        }
        /// <summary>
        /// Runs each time the page appears. It re-measures the description labels and reapplies
        /// each row's quantity from its batch item, so a quantity changed on another page shows
        /// here.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_batchItemList != null)
            {
                foreach (var cItem in _batchItemList)
                {
                    cItem.shortDesc.ShortDescLabel.checkLineCount();
                    cItem.updateQuantity(cItem.batchItem.Qty.ToString());
                }
            }

            if (_replenishBatchItemList != null)
            {
                foreach (var cItem in _replenishBatchItemList)
                {
                    cItem.shortDescLabel.ShortDescLabel.checkLineCount();
                }
            }
            // Only the Issue, Return and FreeIssueReplenishment types are checked; any other type,
            // including RecentTransactions, stays on the page. Missing permission pops the
            // navigation stack back to HomePage.
            if (_configuration.TransactionType == TransactionType.Issue && !_utility.CanIssue())
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
            else if (_configuration.TransactionType == TransactionType.Return && !_utility.CanReturn())
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
            else if (_configuration.TransactionType == TransactionType.FreeIssueReplenishment && !_utility.CanFreeIssue())
            {
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Clears the shared batch items only when the page was opened with an issue, return or
        /// replenishment object. Returning false lets the default back navigation go ahead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (_issueInv != null || _replenishInventory != null || _returnInv != null)
            {
                _configuration.BatchItems?.Clear();
            }

            return false;
        }

        private void BindLocationDetails()
        {
        }

        /// <summary>
        /// Prefills the notes from the object that matches the transaction type. Any type other
        /// than Issue and FreeIssueReplenishment reads the return object. A null or empty note
        /// becomes an empty string, and a missing object leaves the editor untouched.
        /// </summary>
        private void BindFailedTransactionDetails()
        {
            if (_configuration.TransactionType == TransactionType.Issue)
            {
                if (_issueInv != null)
                {
                    notes.Text = !string.IsNullOrEmpty(_issueInv._Note) ? _issueInv._Note : string.Empty;
                }
            }
            else if (_configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                if (_replenishInventory != null)
                {
                    if(notes!=null)
                     notes.Text = !string.IsNullOrEmpty(_replenishInventory._Note) ? _replenishInventory._Note : string.Empty;
                }
            }
            else
            {
                if (_returnInv != null)
                {
                    notes.Text = !string.IsNullOrEmpty(_returnInv._Note) ? _returnInv._Note : string.Empty;
                }
            }
        }

        /// <summary>
        /// Toolbar back applies the same clearing rule as the hardware back button, then pops the
        /// page if the navigation stack has any pages.
        /// </summary>
        private async void OnBackButtonClicked(object sender, EventArgs args)
        {
            if (_issueInv != null || _replenishInventory != null || _returnInv != null)
            {
                _configuration.BatchItems?.Clear();
            }

            if (Navigation.NavigationStack.Any())
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// In past-transaction mode, leaving needs no confirmation. The handler clears the batch,
        /// resets the type to ViewTransactions and goes home. In every other mode the user is asked
        /// first: Yes clears the batch and goes home, and No keeps the page open.
        /// </summary>
        private async void OnHomeButtonClicked(object sender, EventArgs args)
        {
            if (_configuration?.TransactionType == TransactionType.RecentTransactions)
            {
                _configuration.BatchItems?.Clear();
                _configuration.TransactionType = TransactionType.ViewTransactions;
                await _utility.PopToPage(Navigation, typeof(HomePage));
                return;
            }
            if (await CustomAlertManager.Instance.DisplayAlert(AppResources.LoseEditsWarningTitle,
                AppResources.CurrentBatchWillCleared, AppResources.Yes, AppResources.No))
            {
                _configuration.BatchItems?.Clear();
                await _utility.PopToPage(Navigation, typeof(HomePage));
            }
        }

        /// <summary>
        /// Issue and Return build their rows through BindBatchItemsForIssueReturn, which is not
        /// awaited. FreeIssueReplenishment shows a loader and awaits BindData. Any other type adds
        /// nothing here.
        /// </summary>
        private async void BindBatchItemsAsync(Guid UserID)
        {
            if (_configuration.TransactionType == TransactionType.Issue ||
                _configuration.TransactionType == TransactionType.Return)
            {
                BindBatchItemsForIssueReturn(UserID);
            }
            else if (_configuration.TransactionType == TransactionType.FreeIssueReplenishment)
            {
                MPLoader.ShowLoader("Loading items details...");
                await BindData();
            }
        }

        /// <summary>
        /// Recursively adds a reference and its chain of child references to the dictionary, keyed
        /// by _Name, and appends when the name already exists. For example, "Dept" with child "Cost
        /// Center", whose child is "Account", gives three keys. A second top-level "Dept" is
        /// appended to Dept's list, so index 0 always holds the first reference seen. The
        /// referenceList argument is replaced by TryGetValue.
        /// </summary>
        private static void AddChildRefCodes(Dictionary<string, List<Ref>> _referenceDict, Ref reference, List<Ref> referenceList)
        {
            if (_referenceDict.TryGetValue(reference._Name, out referenceList))
            {
                referenceList.Add(reference);
            }
            else
            {
                _referenceDict.Add(reference._Name, new List<Ref>() { reference });
            }

            // Recursion stops when the reference has no ChildRef or the ChildRef holds no Ref.
            if (reference.ChildRef != null && reference.ChildRef.Ref != null)
            {
                AddChildRefCodes(_referenceDict, reference.ChildRef.Ref, referenceList);
            }
        }

        /// <summary>
        /// Builds the batch view in this order: UDFs, the issue-to user view, the column header,
        /// item rows, references, then the notes section.
        /// </summary>
        private async void BindBatchItemsForIssueReturn(Guid UserID)
        {
            ShowUDFs();

            string issuedToName;
            

            string TransactionIndicator = string.Empty;

            // An indicator of "R" marks a return for IssueToUserView; every other type passes an
            // empty string.
            if (_configuration.TransactionType == TransactionType.Return)
            {
                TransactionIndicator = "R";
            }
            // The display name is first plus last name, for example "Ana" and "Ruiz" give "Ana
            // Ruiz". It falls back to the full-name field when the first name is null or empty.
            if (string.IsNullOrEmpty(userObj._FN))
            {
                issuedToName = userObj._Userfullname;
            }
            else
            {
                issuedToName = userObj._FN + " " + userObj._LN;
            }
            issueToUserView = new IssueToUserView(issuedToName, IssueToButtonClicked, TransactionIndicator);
            issueToUserView.AutomationId = "IssueToUserView";
            stackContainer.Children.Add(issueToUserView);
            issueToUserView.setUserStatus();

            var headerItem = new BatchHeaderItem(_configuration.TransactionType);
            headerItem.HeightRequest = 35;
            stackItemContainer.Children.Add(headerItem);
            int num = 0;

            // Rows follow the order of the batch collection. The style flag is true when an even
            // number of rows already exist, so the first row gets true, the second false and the
            // third true.
            for (int i = 0; i < _configuration.BatchItems.GetBatchItems().Count; i++)
            {
                var cItem = _configuration.BatchItems.GetBatchItems().ElementAt(i);
                // AutomationIndex is numbered 0, 1, 2 and so on, matching the loop index.
                cItem.AutomationIndex = num++;
                if (_batchItemList.Count() % 2 == 0)
                {
                    var itemView = new BatchListItem(cItem, true, OnRemoveButtonClicked, this);
                    _batchItemList.Add(itemView);
                    stackItemContainer.Children.Add(itemView);
                }
                else
                {
                    var itemView = new BatchListItem(cItem, false, OnRemoveButtonClicked, this);
                    _batchItemList.Add(itemView);
                    stackItemContainer.Children.Add(itemView);
                }
            }

            // The notes section is added only after ShowReference has completed.
            await ShowReference(UserID);
            notesStackContainer.Children.Add(new StackLayout
            {
                Children =
                {
                    new Label {Text = "Notes", Style = (Style)Resources["label"]},
                    notes
                }
            });
            // Reads the user details from the configuration again once the awaited reference step
            // has finished.
            userObj = _configuration.UserDetails;
        }

        /// <summary>
        /// Does nothing when no transaction is given. The issued-to name comes from the
        /// transaction's consumer rather than from the current user.
        /// </summary>
        private async void BindRecentTransactionItems(Guid UserID , RecentTransaction recentTransaction)
        {
            if (recentTransaction != null)
            {
                ShowRecentTransactionUDFs(recentTransaction);

                string issueToName;
                string TransactionIndicator = string.Empty;

                issueToName = recentTransaction?.ConsumedByName;

                // The stored transaction type is a string, so it is compared with the enum
                // member's name; "Return" gives the "R" indicator.
                if (recentTransaction?._TransactionType == $"{TransactionType.Return}")
                {
                    TransactionIndicator = "R";
                }

                issueToUserView = new IssueToUserView(issueToName, IssueToButtonClicked, TransactionIndicator);
                issueToUserView.AutomationId = "IssueToUserView";
                stackContainer.Children.Add(issueToUserView);

                // Reference fields are added to stackContainer after the user view. The item
                // header and rows go into stackItemContainer instead.
                await ShowRecentTransactionReferences(recentTransaction);

                var headerItem = new BatchHeaderItem(_configuration.TransactionType);
                headerItem.HeightRequest = 35;
                stackItemContainer.Children.Add(headerItem);

                for (int i = 0; i < (recentTransaction.TransactionItems.TransactionItem.Count); i++)
                {
                    var Item = recentTransaction.TransactionItems.TransactionItem[i];
                    if (transactionItems.Count() % 2 == 0)
                    {
                        // Past-transaction rows pass null for the batch item and hand over the
                        // stored transaction item as the last argument.
                        var itemView = new BatchListItem(null, true, OnRemoveButtonClicked, this,Item);
                        transactionItems.Add(itemView);
                        stackItemContainer.Children.Add(itemView);
                    }
                    else
                    {
                        var itemView = new BatchListItem(null, false, OnRemoveButtonClicked, this,Item);
                        transactionItems.Add(itemView);
                        stackItemContainer.Children.Add(itemView);
                    }
                }
                notes.Text = recentTransaction._Note;
                notesStackContainer.Children.Add(new StackLayout
                {
                    Children =
                    {
                        new Label {Text = "Notes", Style = (Style)Resources["label"]},
                        notes
                    }
                });
                userObj = _configuration.UserDetails;
                // Fills the labels of the transaction details section that the constructor made
                // visible.
                transactionType.Text = $"Transaction Type: {recentTransaction?._TransactionType}";
                performedBy.Text = $"Performed By: {recentTransaction?.PerformedByName}";
                transactionDate.Text = $"{recentTransaction?.TransactionDateLocal}";
            }
            
        }

        /// <summary>
        /// Adds one labelled entry for each stored UDF, prefilled with its saved value. Required
        /// UDFs get a "* " prefix on both the label and the barcode tag. When Udfs is null or
        /// empty, nothing is added and _udfViewList is left unchanged.
        /// </summary>
        private void ShowRecentTransactionUDFs(RecentTransaction recentTransaction)
        {
            var udfListText = new IssueUDFs();
           
                udfListText = recentTransaction?.Udfs;
            if (udfListText != null && udfListText.Udf.Count() > 0)
            {
                _udfViewList = new List<StackLayout>();
                for (int i = 0; i < udfListText.Udf.Count(); i++)
                {
                    var _udfTextField = udfListText.Udf.ElementAt(i);
                    var _txtFieldText = string.IsNullOrWhiteSpace(_udfTextField._Name) ? string.Empty : _udfTextField._Name;
                    if (_udfTextField._Required)
                    {
                        _txtFieldText = "* " + _txtFieldText;
                    }

                    StackLayout _udfView = null;

                    var textField = new CustomEntry
                    {
                        Style = Resources["Entry"] as Style,
                        ClassId = _txtFieldText,
                        BackgroundColor = Color.Transparent,
                        BarcodeOutSideActive = false,
                        BarCodeTag = _txtFieldText,
                        HeightRequest = 50,
                        Text = _udfTextField._Value,
                        AutomationId = $"UDFEntry_StringNumberInteger_{i}"
                    };

                    _udfView = (new StackLayout
                    {
                        Children =
                            {
                                new Label
                                    {
                                        Text = $"{_txtFieldText}:",
                                        AutomationId = $"UDFName_{i}",
                                        Style = (Style)Resources["label"]
                                    },
                                textField,
                                new BoxView
                                {
                                    HeightRequest = 1,
                                    BackgroundColor = Color.FromHex("#CDCDCD"),
                                    Margin = 5
                                }
                            }
                    });

                    if (_udfView != null)
                    {
                        _udfViewList.Add(_udfView);
                        stackContainer.Children.Add(_udfView);
                    }
                }
            }
        }

        /// <summary>
        /// First removes any existing reference layouts, found by the ClassId "RefField". It walks
        /// backwards so that each removal does not shift the indices still to be visited.
        /// </summary>
        private async Task ShowRecentTransactionReferences(RecentTransaction recentTransaction)
        {
            for (int i = stackContainer.Children.Count - 1; i >= 0; i--)
            {
                if (stackContainer.Children[i].ClassId == "RefField")
                {
                    stackContainer.Children.Remove(stackContainer.Children[i]);
                }
            }

            var refListText = new References();
            if (recentTransaction.Refs != null)
            {
                refListText = recentTransaction.Refs;
                if (refListText != null && refListText.Ref.Count() > 0)
                {
                    _RefEntries = new List<ReferenceEntry>();
                    _referenceDict = new Dictionary<string, List<Ref>>();

                    // Each top-level reference and its children are merged into the shared
                    // dictionary, so two references with the same name end up in one group.
                    for (int i = 0; i < refListText.Ref.Count(); i++)
                    {
                        var reference = refListText.Ref.ElementAt(i);
                        List<Ref> referenceList = new List<Ref>();
                        AddChildRefCodes(_referenceDict, reference, referenceList);
                    }

                    var index = 0;
                    foreach (var item in _referenceDict)
                    {
                        var refName = item.Key;
                        var reference = item.Value[0];

                        if (reference != null)
                        {

                            // _Mandatory is text: only a value that parses as true adds the "* "
                            // prefix. Null, "yes" or any other text counts as not mandatory.
                            if (bool.TryParse(reference._Mandatory, out var value) && value)
                            {
                                refName = "* " + reference._Name;
                            }
                            else
                            {
                                refName = reference._Name;
                            }
                            // Each entry gets its whole same-name group as choices and shares the
                            // page's single popup list. The first reference in the group is
                            // preselected and its value is shown.
                            var cReferenceEntry = new ReferenceEntry(item.Value, PopupListContentView);
                            cReferenceEntry.SelectedRef = reference;
                            cReferenceEntry.ShowValueIfExist(reference);
                            cReferenceEntry.AutomationId = $"ReferenceEntry_{(index)}";
                            _RefEntries.Add(cReferenceEntry);

                            stackContainer.Children.Add(new StackLayout
                            {
                                ClassId = "RefField",
                                Children =
                            {
                                new Label { AutomationId=$"ReferenceEntry_RefName_{index}", Text = $"{refName}:", Style = (Style)Resources["label"] },
                                cReferenceEntry,
                                new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("#CDCDCD"), Margin = 5 }
                            }
                            });

                            // The index counts only the entries actually added, so the automation
                            // ids stay sequential when a null reference is skipped.
                            index += 1;
                        }
                    }
                }
            }
        }
    }
}
