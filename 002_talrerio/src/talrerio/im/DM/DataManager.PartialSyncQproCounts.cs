/*
 * Applies per-line quantity counts to a restock or transfer requisition identified by a GUID
 * string, then closes that requisition out. Each incoming line whose LineID is a GUID is matched
 * to a stored requisition line at the updated record version. A zero count soft-deletes that line,
 * a positive count overwrites its quantity, and an unmatched line instead soft-deletes every line
 * of the requisition still at the created record version. The requisition header is then marked
 * complete and posted, and the remaining non-deleted lines not at the updated version are moved to
 * version 3. In the transfer branch the header and sweep steps sit inside the line loop, so they
 * run once per parsed line.
 */
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using talrerio.im.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace talrerio.im.DM
    {
    public sealed partial class DataManager
        {
        /// <summary>
        /// If reqId is not a GUID, or reqType matches neither constant, the method returns without
        /// touching any record. When reqType matches, lines is enumerated and must be non-null.
        /// </summary>
        private async Task PartialSyncQproCounts(string reqId, string reqType, talrerio.im.Entity.Lines lines)
            {
            // lineId is shared by both loops and overwritten by each TryParse; a line whose LineID
            // does not parse is skipped entirely.
            Guid lineId = System.Guid.Empty;
            var restockReqId = System.Guid.Empty;
            // The parsed value is the requisition ID that every query below filters on, whether it
            // names a restock or a transfer requisition.
            if (System.Guid.TryParse(reqId, out restockReqId))
                {
                if (reqType == talrerio.im.Utility.Constants.RESTOCK_REQ)
                    {
                    foreach (var line in lines)
                        {
                        if (System.Guid.TryParse(line.LineID, out lineId))
                            {
                            List<RestockRequisitionLine> restockRequisitionLine_ToBeDeleted = null;
                            // Only a non-deleted line at UPDATED_RECORD_VERSION that belongs to
                            // this requisition can match, so a line already moved to another
                            // version counts as not found and takes the fallback path.
                            var restockRequisitionLine = await DataManager.Instance.restockrequisitionlineRepository.Get(x => x.DeleteDate == null
                            && x.Version == Constants.UPDATED_RECORD_VERSION && x.ID == lineId && x.RestockRequisitionID == restockReqId);
                            if (restockRequisitionLine != null)
                                {
                                // A negative count matches neither branch and leaves the stored
                                // line unchanged.
                                if (line.Qty_on_hand == 0)
                                    {
                                    // Zero means the line is soft-deleted: DeleteDate is stamped
                                    // and the row is written back rather than removed.
                                    restockRequisitionLine.Version = 2;
                                    restockRequisitionLine.DeleteDate = DateTime.Now;
                                    await DataManager.Instance.restockrequisitionlineRepository.Update(restockRequisitionLine);
                                    }
                                else if (line.Qty_on_hand > 0)
                                    {
                                    // The counted quantity replaces RestockQuantity outright; for
                                    // example, a count of 7 stores 7 whatever the previous value
                                    // was.
                                    restockRequisitionLine.RestockQuantity = line.Qty_on_hand;
                                    restockRequisitionLine.Version = 3;
                                    restockRequisitionLine.UpdateDate = DateTime.Now;
                                    await DataManager.Instance.restockrequisitionlineRepository.Update(restockRequisitionLine);
                                    }
                                }
                            else
                                {
                                // With no matching line, the fallback clears every line of the
                                // requisition still at CREATED_RECORD_VERSION, not just one. A
                                // later unmatched line finds none left, because their DeleteDate
                                // is now set.
                                restockRequisitionLine_ToBeDeleted = await DataManager.Instance.restockrequisitionlineRepository.Find(x => x.DeleteDate == null && x.Version == Constants.CREATED_RECORD_VERSION && x.RestockRequisitionID == restockReqId);
                                if (restockRequisitionLine_ToBeDeleted?.Count > 0)
                                    {
                                    // Each update is awaited in turn, so later steps start only
                                    // after they finish.
                                    foreach (RestockRequisitionLine reqline in restockRequisitionLine_ToBeDeleted)
                                    {
                                        // Version is left as it was here; only the two dates
                                        // change.
                                        reqline.DeleteDate = DateTime.Now;
                                        reqline.UpdateDate = DateTime.Now;

                                        await DataManager.Instance.restockrequisitionlineRepository.Update(reqline);
                                    }
                                    }
                                }
                            }
                        }
                    // Runs once, after all lines are processed. The header is closed only if it is
                    // still non-deleted and at UPDATED_RECORD_VERSION.
                    var restockRequisition = await DataManager.Instance.restockrequisitionRepository.Get(x => x.DeleteDate == null
                        && x.Version == Constants.UPDATED_RECORD_VERSION && x.ID == restockReqId);
                    if (restockRequisition != null)
                        {
                        restockRequisition.CompleteDate = System.DateTime.Now;
                        restockRequisition.Posted = true;
                        restockRequisition.Version = 3;
                        restockRequisition.UpdateDate = System.DateTime.Now;
                        await DataManager.Instance.restockrequisitionRepository.Update(restockRequisition);
                        }
                    // Lines soft-deleted above drop out through the DeleteDate test. Every other
                    // non-deleted line of this requisition not at UPDATED_RECORD_VERSION is set to
                    // version 3.
                    var restockRequisitionLines = await DataManager.Instance.restockrequisitionlineRepository.Find(x => x.DeleteDate == null
                    && x.Version != Constants.UPDATED_RECORD_VERSION && x.RestockRequisitionID == restockReqId);
                    if (restockRequisitionLines?.Count > 0)
                        {
                        // As above, each update is awaited in turn.
                        foreach (RestockRequisitionLine grp in restockRequisitionLines)
                        {
                            grp.Version = 3;
                            grp.UpdateDate = System.DateTime.Now;
                            await DataManager.Instance.restockrequisitionlineRepository.Update(grp);
                        }
                        }
                    }
                else if (reqType == talrerio.im.Utility.Constants.TRANSFER_REQ)
                    {
                    // Unlike the restock branch, the header close and version sweep below sit
                    // inside this loop, so they run again after each line whose LineID parses.
                    foreach (var line in lines)
                        {
                        if (Guid.TryParse(line.LineID, out lineId))
                            {
                            List<TransferRequisitionLine> transferRequisitionLine_ToBeDeleted = null;
                            // Same matching rule as the restock branch, applied against
                            // TransferRequisitionID.
                            var transferRequisitionLine = await DataManager.Instance.transferrequitionlineRepository.Get(x => x.DeleteDate == null
                            && x.Version == Constants.UPDATED_RECORD_VERSION && x.ID == lineId && x.TransferRequisitionID == restockReqId);
                            if (transferRequisitionLine != null)
                                {
                                if (line.Qty_on_hand == 0)
                                    {
                                    // Unlike the restock zero case, UpdateDate is stamped here as
                                    // well as DeleteDate.
                                    transferRequisitionLine.Version = 2;
                                    transferRequisitionLine.DeleteDate = DateTime.Now;
                                    transferRequisitionLine.UpdateDate = DateTime.Now;
                                    await DataManager.Instance.transferrequitionlineRepository.Update(transferRequisitionLine);
                                    }
                                else if (line.Qty_on_hand > 0)
                                    {
                                    // TransferQuantity is overwritten with the count, as
                                    // RestockQuantity is for restocks.
                                    transferRequisitionLine.TransferQuantity = line.Qty_on_hand;
                                    transferRequisitionLine.UpdateDate = DateTime.Now;
                                    transferRequisitionLine.Version = 3;
                                    await DataManager.Instance.transferrequitionlineRepository.Update(transferRequisitionLine);
                                    }
                                }
                            else
                                {
                                // The fallback soft-deletes every created-version line of the
                                // transfer requisition. Unlike the restock fallback, it also sets
                                // their Version to 4.
                                transferRequisitionLine_ToBeDeleted = await DataManager.Instance.transferrequitionlineRepository.Find(x => x.DeleteDate == null && x.Version == Constants.CREATED_RECORD_VERSION && x.TransferRequisitionID == restockReqId);
                                if (transferRequisitionLine_ToBeDeleted?.Count > 0)
                                    {
                                    foreach (TransferRequisitionLine trfline in transferRequisitionLine_ToBeDeleted)
                                    {
                                        trfline.DeleteDate = DateTime.Now;
                                        trfline.Version = 4;
                                        trfline.UpdateDate = DateTime.Now;

                                        await DataManager.Instance.transferrequitionlineRepository.Update(trfline);
                                    }
                                    }
                                }
                            // Despite the variable name, this reads the transfer requisition
                            // header. Each iteration queries it again, so it is rewritten only
                            // while it still matches UPDATED_RECORD_VERSION after the previous
                            // write.
                            var restockRequisition = await DataManager.Instance.transferrequisitionRepository.Get(x => x.DeleteDate == null
                            && x.Version == Constants.UPDATED_RECORD_VERSION && x.ID == restockReqId);
                            if (restockRequisition != null)
                                {
                                restockRequisition.CompleteDate = System.DateTime.Now;
                                restockRequisition.Version = 3;
                                restockRequisition.Posted = true;
                                restockRequisition.UpdateDate = System.DateTime.Now;
                                await DataManager.Instance.transferrequisitionRepository.Update(restockRequisition);
                                }
                            // Because this sweep runs on every iteration, it can change the
                            // version of lines that later iterations look up by
                            // UPDATED_RECORD_VERSION.
                            var transferRequisitionLines = await DataManager.Instance.transferrequitionlineRepository.Find(x => x.DeleteDate == null
                            && x.Version != Constants.UPDATED_RECORD_VERSION && x.TransferRequisitionID == restockReqId);
                            if (transferRequisitionLines?.Count > 0)
                                {
                                // These updates are awaited too, so the next loop iteration
                                // queries lines only after they are written.
                                foreach (TransferRequisitionLine trfline in transferRequisitionLines)
                                {
                                    trfline.Version = 3;
                                    trfline.UpdateDate = System.DateTime.Now;
                                    await DataManager.Instance.transferrequitionlineRepository.Update(trfline);
                                }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
