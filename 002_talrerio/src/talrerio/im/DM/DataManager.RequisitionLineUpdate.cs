/*
 * Applies open quantities from an incoming set of lines to the locally stored requisition lines,
 * then marks the requisition Completed once no stored line has an open quantity left. The
 * requisition type picks either the restock or the transfer repositories. Each incoming line is
 * looked up and saved one at a time, and only then are all lines reread for the completion check.
 * Completion sets both the status id from the code table and the current_state field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.GoogleAnalytics;
using Plugin.Settings;
using SQLite;
using SQLiteNetExtensions.Extensions;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Sync;
using QuasaLio.Sync.DAL;
using talrerio.im.Data;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using Xamarin.Forms;
using Constants = talrerio.im.Utility.Constants;
using Environment = System.Environment;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        public async Task UpdateLine(string reqId, string reqType, Lines lines)
        {
            Guid restockReqId;
            Guid.TryParse(reqId, out restockReqId);
            // Only an exact match with RESTOCK_REQ takes the restock path; every other type goes
            // to the transfer repositories below.
            if (reqType.Equals(Constants.RESTOCK_REQ))
            {   
                foreach (var line in lines.Line)
                {
                    Guid lineId;
                    Guid.TryParse(line._Id, out lineId);
                    // A stored line must match both the requisition id and the line id; incoming
                    // lines with no stored match are skipped, not inserted.
                    var reqLine = await RestockRequisitionLineRepository.Get(x => x.RestockRequisitionID == restockReqId && x.ID == lineId).ConfigureAwait(false);
                    if (reqLine != null)
                    {
                        reqLine.OpenReceiveQuantity = _utility.ConvertInt(line._OpenQty);
                        await RestockRequisitionLineRepository.Update(reqLine).ConfigureAwait(false);
                    }
                }
                // All lines are reread after the updates, so the check sees stored values,
                // including lines that were not in the incoming set.
                var getLines = await RestockRequisitionLineRepository.GetAllWithChildren(x => x.RestockRequisitionID == restockReqId).ConfigureAwait(false);
                var filterLines = getLines?.Where(x => x.OpenReceiveQuantity != 0).ToList();
                // If the reread returns null, filterLines is null and null == 0 is false, so the
                // requisition is not completed; only an empty filtered list completes it.
                if (filterLines?.Count() == 0)
                {
                    var req = await RestockRequisitionRepository.Get(x => x.ID == restockReqId).ConfigureAwait(false);
                    if (req != null)
                    {
                        var completedStatus = await Instance.CodeTypeSystemRepository.Get(x => x.Code == RequistionState.Completed).ConfigureAwait(false);
                        // When no Completed code row exists, StatusID keeps its old value while
                        // current_state is still set to Completed.
                        if (completedStatus != null)
                        {
                            req.StatusID = completedStatus.ID;
                        }
                        req.current_state = RequistionState.Completed;
                        await RestockRequisitionRepository.Update(req).ConfigureAwait(false);
                    }
                }
            }
            else
            {
                foreach (var line in lines.Line)
                {
                    Guid lineId;
                    Guid.TryParse(line._Id, out lineId);
                    var reqLine = await TransferRequistionLineRespository.Get(x => x.TransferRequisitionID == restockReqId && x.ID == lineId).ConfigureAwait(false);
                    if (reqLine != null)
                    {
                        // TRANSFER_REQ updates the receive quantity, and any other non-restock
                        // type updates the transfer quantity, so the same line table serves both
                        // steps.
                        if (reqType.Equals(Constants.TRANSFER_REQ))
                        {
                            reqLine.OpenReceiveQuantity = _utility.ConvertInt(line._OpenReceiveQty);
                        }
                        else
                        {
                            reqLine.OpenTransferQuantity = _utility.ConvertInt(line._OpenTransferQty);
                        }
                        await TransferRequistionLineRespository.Update(reqLine).ConfigureAwait(false);
                    }
                }
                var getLines = await TransferRequistionLineRespository.GetAllWithChildren(x => x.TransferRequisitionID == restockReqId).ConfigureAwait(false);
                // A transfer line stays open while either quantity is nonzero; for example,
                // transfer 0 and receive 3 keeps the requisition open.
                var filterLines = getLines?.Where(x => x.OpenTransferQuantity != 0 || x.OpenReceiveQuantity != 0).ToList();
                if (filterLines?.Count() == 0)
                {
                    var req = await TransferRequistionRepository.Get(x => x.ID == restockReqId).ConfigureAwait(false);
                    if (req != null)
                    {
                        var completedStatus = await Instance.CodeTypeSystemRepository.Get(x => x.Code == RequistionState.Completed).ConfigureAwait(false);
                        if (completedStatus != null)
                        {
                            req.StatusID = completedStatus.ID;
                        }
                        req.current_state = RequistionState.Completed;
                        await TransferRequistionRepository.Update(req).ConfigureAwait(false);
                    }
                }
            }
        }
        }
}
