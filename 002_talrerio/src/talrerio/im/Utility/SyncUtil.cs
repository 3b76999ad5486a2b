/*
 * Pushes transactions recorded while offline to the server, one at a time, and records each
 * outcome in the local database. SyncTransactions reads the offline queue from DataManager and
 * skips any transaction already stored as failed. For each remaining one, DAL2SALConverter builds
 * the request for its transaction type, RestClient posts it, and handleResponse either deletes the
 * transaction or stores a FailedTransaction holding the server's error messages. When a post comes
 * back with error details, a matching revert step restores local inventory or requisition state.
 * One shared instance and a static flag keep passes from overlapping, and a shared progress bar is
 * turned on while work is in progress.
 */
using QuasaLio.BusinessLayer.Entity;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Db_Entity;
using talrerio.im.DM;
using talrerio.im.Entity;
using Plugin.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace talrerio.im.Utility
{
    /// <summary>
    /// Singleton: the constructor is private, so Instance is the only way to get an object.
    /// </summary>
    public sealed class SyncUtil
    {
        /// <summary>
        /// Used only by RevertRestockRequistion, to turn the server's open-quantity string into a
        /// number.
        /// </summary>
        private Common _utility = new Common();
        /// <summary>
        /// Created lazily by Instance while holding padlock.
        /// </summary>
        static SyncUtil instance = null;
        /// <summary>
        /// Static, so it guards every caller of the one instance. SyncTransactions sets it at the
        /// start of a pass and clears it in its finally block.
        /// </summary>
        static bool isSyncing = false;
        static readonly object padlock = new object();
        /// <summary>
        /// Its CurrentCompany is sent with every post made by the Sync methods.
        /// </summary>
        Configuration configuration;

        /// <summary>
        /// Turns local TransactionDetail rows into the request objects that each RestClient post
        /// expects.
        /// </summary>
        DAL2SALConverter _dAL2SALConverter;

        private SyncUtil()
        {
            // Captured when Instance is first read.
            configuration = talrerio.im.Helpers.ConfigurationManager.Instance.Configuration;
            _dAL2SALConverter = new DAL2SALConverter();
        }

        public static SyncUtil Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so two threads reading
                // Instance at the same moment still share one object.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new SyncUtil();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Switches the shared progress bar on only when it is not already running, so calling it
        /// once per transaction leaves it running.
        /// </summary>
        void ShowSyncLoader()
        {
            if (!SyncProgressBar.Instance.Run)
            {
                SyncProgressBar.Instance.Run = true;
            }
        }

        /// <summary>
        /// Entry point for a sync pass. Each post is awaited before the next transaction starts, so
        /// the response, revert and bookkeeping for one transaction finish before the next is sent.
        /// </summary>
        public async Task SyncTransactions()
        {
            // A second call made while a pass is running returns at once, so the same queue is not
            // posted twice.
            if (isSyncing)
            {
                App.LoggingService.Debug("Already syncing, Returning from here", 60, "SyncTransactions");
                return;
            }
            App.LoggingService.Debug("Syncing started", 64, "SyncTransactions");
            isSyncing = true;
            // The try/finally clears isSyncing even when a DataManager or handleResponse call
            // throws, so a later call can start a new pass.
            try
            {
            var offline_transactions = await DataManager.Instance.GetOfflineTransactions();
            if (offline_transactions != null)
            {
                foreach (var offlineTrans in offline_transactions)
                {
                    // handleResponse puts rejected transactions in the failed table, so this check
                    // stops them from being resent on every pass.
                    var failedTrans = await DataManager.Instance.CheckTransactionExistInFailedTransaction(offlineTrans.transaction_id);
                    if (!failedTrans)
                    {
                        ShowSyncLoader();
                        App.LoggingService.Debug("SyncTransactions trans id: " + offlineTrans.transaction_id.ToString(), 82, "SyncTransactions");
                        // Stays null when no case posts anything. handleResponse then does
                        // nothing, and the transaction stays in the offline queue.
                        ResponseDetails response = null;
                        var transDetails = await DataManager.Instance.GetTransactionDetail(offlineTrans.transaction_id);
                        if (transDetails != null)
                        {
                            TransactionType transactionType;
                            // The stored type is turned into text and parsed. If parsing fails,
                            // the out value is the enum's zero value, and the switch goes to
                            // whichever case has that value, or to default.
                            Enum.TryParse(offlineTrans.transaction_type + "", out transactionType);
                            switch (transactionType)
                            {
                                case TransactionType.Issue:
                                    response = await SyncIssue(transDetails);
                                    break;
                                case TransactionType.Return:
                                    response = await SyncReturn(transDetails);
                                    break;
                                case TransactionType.FreeIssueReplenishment:
                                    response = await SyncFreeIssue(transDetails);
                                    break;
                                case TransactionType.Destock:
                                // These three share one request shape; SyncCycleCountIssue picks
                                // the endpoint and the revert kind from transactionType.
                                case TransactionType.SupplementalRestock:
                                case TransactionType.CycleCount:
                                    response = await SyncCycleCountIssue(transDetails, transactionType);
                                    break;
                                case TransactionType.Receive:
                                    response = await SyncReceive(transDetails);
                                    break;
                                // Outbound transfers also go through SyncReceive. That method
                                // picks the endpoint from the req_type on the detail rows, not
                                // from this case.
                                case TransactionType.OutboundTransfer:
                                    response = await SyncReceive(transDetails);
                                    break;
                                default:
                                    break;
                            }
                            // Reached only when details were found. A transaction with no details
                            // is neither deleted nor marked failed.
                            await handleResponse(response, offlineTrans);
                        }
                        response = null;
                    }
                }
                // Turned off once, after the whole loop, inside the null check on the queue.
                SyncProgressBar.Instance.Run = false;
            }
            }
            finally
            {
                isSyncing = false;
            }
            App.LoggingService.Debug("Syncing completed", 124, "SyncTransactions");
        }

        /// <summary>
        /// Decides what happens locally to a posted transaction. It needs both a response and a
        /// ResponseMessage; without them, as when a post threw, the offline transaction is kept for
        /// the next pass.
        /// </summary>
        async Task handleResponse(ResponseDetails response, OfflineTransaction offlineTransaction)
        {
            if (response != null && response.ResponseMessage != null)
            {
                // Only a status code equal to RESPONSE_CODE_OK counts as success; any other code
                // is handled as a failure.
                if (response.ResponseMessage.Status._Code.Equals(Constants.RESPONSE_CODE_OK))
                {
                    App.LoggingService.Debug("In method handle response: success ", 135, "handleResponse");
                    // Deletes the transaction together with its child rows, so it is not sent
                    // again.
                    await DataManager.Instance.DeleteTransactionWithChild(offlineTransaction);
                }
                else
                {
                    App.LoggingService.Debug("In method handle response: fail ", 141, "handleResponse");
                    // Stores the failure under the same transaction id and location, which is what
                    // makes SyncTransactions skip it on later passes.
                    FailedTransaction failedTransaction = new FailedTransaction();
                    failedTransaction.transaction_id = offlineTransaction.transaction_id;
                    failedTransaction.LocationID = offlineTransaction.LocationID;
                    List<FailTransactionReason> lstFailReasons = new List<FailTransactionReason>();
                    // Any level of the error chain may be null. When one is, fail_reasons stays
                    // unset and only the id, location and time are stored.
                    if (response.ResponseMessage.Error != null && response.ResponseMessage.Error.ErrorDetails != null && response.ResponseMessage.Error.ErrorDetails.ErrorDetail != null)
                    {
                        foreach (ErrorDetail errordetail in response.ResponseMessage.Error.ErrorDetails.ErrorDetail)
                        {
                            var failReason = new FailTransactionReason
                            {
                                error_message = errordetail._ErrorMsg
                            };
                            lstFailReasons.Add(failReason);
                        }
                        failedTransaction.fail_reasons = lstFailReasons;
                    }
                    // The device's local time of the failure, not a server time.
                    failedTransaction.datetime = DateTime.Now;
                    await DataManager.Instance.InsertFailedTransaction(failedTransaction);
                }
            }
        }

        /// <summary>
        /// Posts an issue transaction. hasKits becomes true as soon as any detail row has bundle
        /// components. Example: with three rows where only the second has components, the loop
        /// stops at the second row and hasKits is true.
        /// </summary>
        public async Task<ResponseDetails> SyncIssue(List<TransactionDetail> transactionDetails)
        {
            ResponseDetails response = null;
            var restClient = new RestClient<ResponseDetails>();
            bool hasKits = false;
            // Built before the try, so an exception from the converter reaches SyncTransactions
            // instead of being logged here.
            var issueInv = _dAL2SALConverter.DAL2SALIssueInv(transactionDetails);
            foreach (TransactionDetail td in transactionDetails)
            {
                if (td.offline_Bundle_Components != null && td.offline_Bundle_Components.Count > 0)
                {
                    hasKits = true;
                    break;
                }
            }
            try
            {
                response = await restClient.PostIssueItemInventory(
                   configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint,
                   issueInv, hasKits);

                //revert back if any one issue fails in the transaction
                if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                {
                    // The revert receives the whole converted payload as soon as at least one
                    // error detail comes back. handleResponse then also records the transaction as
                    // failed from the same response.
                    await DataManager.Instance.RevertBackInventory<IssueInv>(issueInv, TransactionType.Issue);
                }

            }
            catch (Exception e)
            {
                // When the post throws, response stays null, so handleResponse leaves the
                // transaction in the offline queue. If the revert throws instead, the response
                // from the post is still returned.
                App.LoggingService.Info("Exception in SyncIssue:" + e.Message, null, 193, "SyncIssue");
                // Stops the progress bar; ShowSyncLoader switches it back on for the next
                // transaction that is sent.
                SyncProgressBar.Instance.Run = false;
            }
            return response;
        }

        /// <summary>
        /// Same flow as SyncIssue, for returns: convert, detect kits, post, and revert local
        /// inventory when any error detail comes back.
        /// </summary>
        private async Task<ResponseDetails> SyncReturn(List<TransactionDetail> transactionDetails)
        {
            ResponseDetails response = null;
            var restClient = new RestClient<ResponseDetails>();
            bool hasKits = false;
            // Built outside the try, as in SyncIssue.
            var returnInv = _dAL2SALConverter.DAL2SALReturnInv(transactionDetails);
            foreach (TransactionDetail td in transactionDetails)
            {
                if (td.offline_Bundle_Components != null && td.offline_Bundle_Components.Count > 0)
                {
                    hasKits = true;
                    break;
                }
            }
            try
            {
                // hasKits is worked out the same way as in SyncIssue: true when any row has bundle
                // components.
                response = await restClient.PostReturnItemInventory(
                   configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint,
                   returnInv, hasKits);


                //revert back if any one issue fails in the transaction
                if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                {
                    await DataManager.Instance.RevertBackInventory<ReturnInv>(returnInv, TransactionType.Return);
                }
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in SyncReturn:" + e.Message, null, 229, "SyncReturn");
                SyncProgressBar.Instance.Run = false;
            }
            return response;
        }

        /// <summary>
        /// Posts a free-issue replenishment. Unlike the other senders it has no revert step; on
        /// success it reloads restock requisitions instead.
        /// </summary>
        private async Task<ResponseDetails> SyncFreeIssue(List<TransactionDetail> transactionDetails)
        {
            ResponseDetails response = null;
            var restClient = new RestClient<ResponseDetails>();
            var replenishInv = _dAL2SALConverter.DAL2SALReplenishInv(transactionDetails);
            try
            {
                response = await restClient.PostFreeIssueData(
                   configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint, replenishInv);
                if (response != null)
                {
                    // Success is judged by the status text matching the name of HttpStatusCode.OK,
                    // which is "OK". handleResponse, by contrast, compares the status code with
                    // RESPONSE_CODE_OK.
                    if (response.ResponseMessage.Status._Text.Equals(System.Net.HttpStatusCode.OK.ToString()))
                    {
                        //refresh restock requistions
                        await BackgroundSyncService.Instance.GetRestockRequistions();
                        // Requisition headers are fetched before their lines, and each call is
                        // awaited in that order.
                        await BackgroundSyncService.Instance.GetRestockRequistionLines();
                    }
                }
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in SyncFree Issue:" + e.Message, null, 256, "SyncFreeIssue");
                SyncProgressBar.Instance.Run = false;
            }
            return response;
        }

        /// <summary>
        /// One converted payload serves all three count-style types. Each case posts to its own
        /// endpoint and passes its own TransactionType to the revert, so DataManager knows which
        /// kind of change to undo.
        /// </summary>
        async Task<ResponseDetails> SyncCycleCountIssue(List<TransactionDetail> transactionDetails, TransactionType transactionType)
        {
            ResponseDetails response = null;
            var restClient = new RestClient<ResponseDetails>();
            // Built before the switch, so a type with no case still converts the details and then
            // returns null.
            var countInv = _dAL2SALConverter.DAL2SALCycleCountInv(transactionDetails);
            switch (transactionType)
            {
                case TransactionType.Destock:
                    try
                    {
                        response = await restClient.PostDestock(
                       configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint, countInv);

                        //revert back if any one issue fails in the transaction
                        if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                        {
                            // Destock failure: the whole payload is reverted as a Destock.
                            await DataManager.Instance.RevertBackInventory<CycleCountInv>(countInv, TransactionType.Destock);
                        }
                    }
                    catch (Exception e)
                    {
                        App.LoggingService.Info("Exception in Sync Destock Issue:" + e.Message, null, 298, "SyncCycleCountIssue");
                        SyncProgressBar.Instance.Run = false;
                    }
                    break;
                case TransactionType.SupplementalRestock:
                    try
                    {
                        response = await restClient.PostRestock(
                       configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint, countInv);

                        //revert back if any one issue fails in the transaction
                        if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                        {
                            // Restock failure: the same payload is reverted as a
                            // SupplementalRestock.
                            await DataManager.Instance.RevertBackInventory<CycleCountInv>(countInv, TransactionType.SupplementalRestock);
                        }
                    }
                    catch (Exception e)
                    {
                        App.LoggingService.Info("Exception in Sync Restock Issue:" + e.Message, null, 315, "SyncCycleCountIssue");
                        SyncProgressBar.Instance.Run = false;
                    }
                    break;
                case TransactionType.CycleCount:
                    try
                    {
                        response = await restClient.PostCycleCount(
                       configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint, countInv);

                        //revert back if any one issue fails in the transaction
                        if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                        {
                            // Cycle count failure: the payload is reverted as a CycleCount.
                            await DataManager.Instance.RevertBackInventory<CycleCountInv>(countInv, TransactionType.CycleCount);
                        }
                    }
                    catch (Exception e)
                    {
                        App.LoggingService.Info("Exception in Sync Cycle count Issue:" + e.Message, null, 282, "SyncCycleCountIssue");
                        SyncProgressBar.Instance.Run = false;
                    }
                    break;
                // SyncTransactions only calls this with the three types above, so from there this
                // branch is not reached.
                default:
                    break;
            }
            return response;
        }

        /// <summary>
        /// Undoes the local effects of a restock requisition receive that the server rejected. For
        /// each posted requisition found by number, it resets each matching line's open receive
        /// quantity and returns the line quantity to the item's on-hand count. It then recomputes
        /// the requisition state from all of its lines.
        /// </summary>
        private async Task RevertRestockRequistion(List<PostRestockReq> postRestockReqs)
        {
            // Declared once and overwritten by every TryParse call.
            var lineId = Guid.Empty;
            foreach (var postRestockReq in postRestockReqs)
            {
                // A requisition number that is not found locally is skipped, together with all of
                // its lines.
                var req = await DataManager.Instance.RestockRequisitionRepository.Get(x => x.RequisitionNo == postRestockReq._ReqNum, 1);
                if (req != null)
                {
                    var statusCode = "";
                    foreach (var postLine in postRestockReq.Lines.Line)
                    {
                        Guid.TryParse(postLine._LineId, out lineId);
                        //update reqisition line
                        var reqLine = await DataManager.Instance.RestockRequisitionLineRepository.Get(x => x.RestockRequisitionID == req.ID && x.ID == lineId, 1);
                        if (reqLine != null)
                        {
                            // The open quantity is set from the posted line's _OpenQty, not added
                            // back. Example: an _OpenQty of "4" sets OpenReceiveQuantity to 4,
                            // whatever it held before.
                            reqLine.OpenReceiveQuantity = Convert.ToDouble(_utility.ConvertInt(postLine._OpenQty));
                            await DataManager.Instance.RestockRequisitionLineRepository.Update(reqLine);

                            int quantity = 0;
                            // When _Qty does not parse, quantity stays 0, and the on-hand revert
                            // for that line uses 0.
                            Int32.TryParse(postLine._Qty, out quantity);
                            await DataManager.Instance.RevertItemQOHInLocalDB(reqLine.ItemID, quantity, Constants.RESTOCK_REQ);
                        }
                    }

                    //update reqisition status
                    var reqLines = await DataManager.Instance.RestockRequisitionLineRepository.GetAllWithChildren(x => x.RestockRequisitionID == (Guid?)req.ID);
                    // A line counts as fully open when its open quantity equals the requested
                    // quantity. Example: lines requesting 10 and 5, with open quantities 10 and 5,
                    // give 2 of 2 open, so the state becomes released. Open quantities of 10 and 3
                    // give 1 of 2, so it becomes in progress. A requisition with no lines gives 0
                    // of 0 and becomes released.
                    var reqLinesOpen = reqLines.Where(x => x.QuantityRequested == x.OpenReceiveQuantity).ToList();
                    if (reqLines.Count == reqLinesOpen.Count)
                    {
                        statusCode = Constants.REQ_STATE_RELEASED;
                    }
                    else
                    {
                        statusCode = Constants.REQ_STATE_IN_PROGRESS;
                    }
                    //get state code id
                    var codeTypeSystem = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.Code == statusCode);
                    if (codeTypeSystem != null)
                    {
                        req.StatusID = codeTypeSystem.ID;
                    }
                    //set requisition status
                    req.current_state = statusCode;
                    // Saved once per requisition, after all of its lines are updated.
                    await DataManager.Instance.RestockRequisitionRepository.Update(req);
                }
            }
        }

        /// <summary>
        /// Outbound version of the restock revert. It adds the posted quantity back to
        /// OpenTransferQuantity instead of setting it, then recomputes the state by comparing
        /// requested with open transfer quantities.
        /// </summary>
        private async Task RevertOutboundRequistion(List<PostTransferReq> postTransferReqs)
        {
            var lineId = Guid.Empty;
            foreach (var postTransferReq in postTransferReqs)
            {
                var req = await DataManager.Instance.TransferRequistionRepository.Get(x => x.RequisitionNo == postTransferReq._ReqNum, 1);
                if (req != null)
                {
                    var statusCode = "";
                    foreach (var postLine in postTransferReq.Lines.Line)
                    {
                        Guid.TryParse(postLine._LineId, out lineId);
                        //update reqisition line
                        var reqLine = await DataManager.Instance.TransferRequistionLineRespository.Get(x => x.TransferRequisitionID == req.ID && x.ID == lineId, 1);
                        if (reqLine != null)
                        {
                            int quantity = 0;
                            Int32.TryParse(postLine._Qty, out quantity);
                            // Example: an open transfer quantity of 2 and a posted _Qty of "3"
                            // give 5.
                            reqLine.OpenTransferQuantity = reqLine.OpenTransferQuantity + quantity;
                            await DataManager.Instance.TransferRequistionLineRespository.Update(reqLine);
                            await DataManager.Instance.RevertItemQOHInLocalDB(reqLine.ItemID, quantity, Constants.OUTBOUND_TRANSFER_REQ);
                        }
                    }

                    //update reqisition status
                    var reqLines = await DataManager.Instance.TransferRequistionLineRespository.GetAllWithChildren(x => x.TransferRequisitionID == (Guid?)req.ID);
                    // A line counts as open only when nothing of its requested quantity is left
                    // out of OpenTransferQuantity, as in the restock version.
                    var reqLinesOpen = reqLines.Where(x => x.QuantityRequested == x.OpenTransferQuantity).ToList();
                    if (reqLines.Count == reqLinesOpen.Count)
                    {
                        statusCode = Constants.REQ_STATE_RELEASED;
                    }
                    else
                    {
                        statusCode = Constants.REQ_STATE_IN_PROGRESS;
                    }
                    //get state code id
                    var codeTypeSystem = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.Code == statusCode);
                    if (codeTypeSystem != null)
                    {
                        req.StatusID = codeTypeSystem.ID;
                    }
                    //set requisition status
                    req.current_state = statusCode;
                    await DataManager.Instance.TransferRequistionRepository.Update(req);

                }
            }
        }

        /// <summary>
        /// Reverts a transfer receipt. It adds each posted quantity back to OpenReceiveQuantity and
        /// always sets the requisition to in progress, without checking whether its lines are fully
        /// open again.
        /// </summary>
        private async Task RevertTransferRequistion(List<PostTransferReq> postTransferReqs)
        {
            var lineId = Guid.Empty;
            foreach (var postTransferReq in postTransferReqs)
            {
                var req = await DataManager.Instance.TransferRequistionRepository.Get(x => x.RequisitionNo == postTransferReq._ReqNum, 1);
                if (req != null)
                {
                    foreach (var postLine in postTransferReq.Lines.Line)
                    {
                        Guid.TryParse(postLine._LineId, out lineId);
                        //update reqisition line
                        var reqLine = await DataManager.Instance.TransferRequistionLineRespository.Get(x => x.TransferRequisitionID == req.ID && x.ID == lineId, 1);
                        if (reqLine != null)
                        {
                            int quantity = 0;
                            Int32.TryParse(postLine._Qty, out quantity);
                            reqLine.OpenReceiveQuantity = reqLine.OpenReceiveQuantity + quantity;
                            await DataManager.Instance.TransferRequistionLineRespository.Update(reqLine);
                            // Passes OUTBOUND_TRANSFER_REQ as the kind, the same value
                            // RevertOutboundRequistion uses.
                            await DataManager.Instance.RevertItemQOHInLocalDB(reqLine.ItemID, quantity, Constants.OUTBOUND_TRANSFER_REQ);
                        }
                    }

                    //get in progress state id
                    var codeTypeSystem = await DataManager.Instance.CodeTypeSystemRepository.Get(x => x.Code == Constants.REQ_STATE_IN_PROGRESS);

                    if (codeTypeSystem != null)
                    {
                        req.StatusID = codeTypeSystem.ID;
                    }
                    //set requisition status to in progress
                    req.current_state = Constants.REQ_STATE_IN_PROGRESS;
                    await DataManager.Instance.TransferRequistionRepository.Update(req);
                }
            }
        }

        /// <summary>
        /// Posts receive-style transactions. The endpoint is chosen from the first detail row with
        /// a non-empty req_type, and the types of later rows are ignored. When no row has one, or
        /// it matches none of the three constants, nothing is posted and null is returned.
        /// </summary>
        private async Task<ResponseDetails> SyncReceive(List<TransactionDetail> transactionDetails)
        {
            ResponseDetails response = null;
            var restClient = new RestClient<ResponseDetails>();
            string reqType = "";
            foreach (TransactionDetail td in transactionDetails)
            {
                if (td.req_type != null && !td.req_type.Equals(""))
                {
                    reqType = td.req_type;
                    break;
                }
            }

            // Restock receipt: on error details, the open quantities come back from the server's
            // own line values through RevertRestockRequistion.
            if (reqType.Equals(Constants.RESTOCK_REQ))
            {
                var postRestockReq = _dAL2SALConverter.DAL2SALPostRestockReq(transactionDetails);
                try
                {
                    response = await restClient.PostRestockRequisition(
                    configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint, postRestockReq);

                    //revert back if any one issue fails in the transaction
                    if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                    {
                        await RevertRestockRequistion(postRestockReq);
                    }
                }
                catch (Exception e)
                {
                    App.LoggingService.Info("Exception in Sync Restock reqisition Issue:" + e.Message, null, 500, "SyncReceive");
                    SyncProgressBar.Instance.Run = false;
                }
            }
            else if (reqType.Equals(Constants.OUTBOUND_TRANSFER_REQ))
            {
                // Outbound transfers post with TransactionType.OutboundTransfer; their revert
                // restores OpenTransferQuantity.
                var _postTransferReqs = _dAL2SALConverter.DAL2SALPostTransferReq(transactionDetails);
                try
                {
                    response = await restClient.PostTransferRequisition(
                    configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint, _postTransferReqs, TransactionType.OutboundTransfer, null);

                    //revert back if any one issue fails in the transaction
                    if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                    {
                        await RevertOutboundRequistion(_postTransferReqs);
                    }
                }
                catch (Exception e)
                {
                    App.LoggingService.Info("Exception in Sync transfer reqisition Issue:" + e.Message, null, 518, "SyncReceive");
                    SyncProgressBar.Instance.Run = false;

                }
            }
            else if (reqType.Equals(Constants.TRANSFER_REQ))
            {
                // Transfer receipts use the same converter and endpoint as outbound transfers but
                // pass TransactionType.Receive. Their revert restores OpenReceiveQuantity and
                // forces the in-progress state.
                var _postTransferReqs = _dAL2SALConverter.DAL2SALPostTransferReq(transactionDetails);
                try
                {
                    response = await restClient.PostTransferRequisition(
                    configuration.CurrentCompany, talrerio.im.Helpers.Settings.Token, talrerio.im.Helpers.Settings.AppEndPoint, _postTransferReqs, TransactionType.Receive, null);

                    //revert back if any one issue fails in the transaction
                    if (response?.ResponseMessage?.Error?.ErrorDetails?.ErrorDetail?.Count > 0)
                    {
                        await RevertTransferRequistion(_postTransferReqs);
                    }
                }
                catch (Exception e)
                {
                    App.LoggingService.Info("Exception in Sync transfer reqisition Issue:" + e.Message, null, 536, "SyncReceive");
                    SyncProgressBar.Instance.Run = false;

                }
            }
            // Null when nothing was posted or the post threw; SyncTransactions passes it on to
            // handleResponse.
            return response;
        }
    }
}
