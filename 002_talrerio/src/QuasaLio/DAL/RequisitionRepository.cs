using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using talrerio.im.Db_Entity;

namespace QuasaLio.DAL
{
    /// <summary>
    /// Repository for Requisition rows, keyed by req_num when matching incoming requisitions
    /// against stored ones.
    /// </summary>
    public class RequisitionRepository : Repository<Requisition>
    {
        /// <summary>
        /// Purchasing/Receiving/Transfer: Initial offline PR/PO download:
        /// Insert or replace requisitions with child relationships to RequisitionLine
        /// </summary>
        /// <param name="requisitions">List of requisitions with lines</param>
        /// <returns>Completed task</returns>
        public async Task SaveRequisitionsWithChildren(List<Requisition> requisitions)
        {
            await InsertAllWithChildren(requisitions);
        }

        /// <summary>
        /// Purchasing/Receiving/Transfer: Pickup offline PR/PO
        /// Insert or replace requisitions
        /// </summary>
        /// <param name="requisitions">List of requisitions</param>
        /// <returns>Completed task</returns>
        public async Task SaveRequisitions(List<Requisition> requisitions)
        {
            // Loads every stored requisition once so each incoming one is matched in memory
            // instead of one query per item.
            var dbReqs = (await this.Get());

            // no requisitions in db
            if (dbReqs == null || dbReqs.Count <= 0)
            {
                //Insert all the new records
                await this.InsertAll(requisitions);
            }
            else
            {
                // list to track requisitions that dont exist in db
                var newreqs = new List<Requisition>();

                //go through requisitions
                foreach (Requisition requisition in requisitions)
                {
                    // Matching is by req_num only; a null req_num on a stored row throws here, and
                    // duplicates in the incoming list are each inserted when no stored match
                    // exists.
                    var dbreq = dbReqs.FirstOrDefault(x => x.req_num.Equals(requisition.req_num));
                    // if req exist update state
                    if (dbreq != null)
                    {
                        // Only Lines and current_state are copied onto the stored row; every other
                        // field keeps its stored value.
                        dbreq.Lines = requisition.Lines;
                        dbreq.current_state = requisition.current_state;
                        // A plain Update, so the assigned Lines are not written to their own table
                        // by this call.
                        await this.Update(dbreq);
                    }
                    else
                    {
                        // add to the list of new requisition which needs insertion
                        newreqs.Add(requisition);
                    }
                }
                // if the requistion is new, Insert all the new records
                if (newreqs.Count > 0)
                {
                    // New requisitions are batched into one InsertAll after the loop rather than
                    // inserted one by one.
                    await this.InsertAll(newreqs);
                }
            }
        }

        /// <summary>
        /// Purchasing/Receiving/Transfer: Update requisition status
        /// based on req_num
        /// </summary>
        /// <param name="status">new requistion status</param>
        /// <param name="reqNum">requisition number</param>
        /// <returns>Completed Task</returns>
        public async Task UpdateRequistionStatus(string status, string reqNum)
        {
            // Get the requistion for req_num
            var req = await this.GetWithChildren(reqNum);
            // An unknown req_num is ignored silently, with no insert and no error.
            if (req != null)
            {
                // update requisition status
                req.current_state = status;
                await this.Update(req);
            }
        }

        /// <summary>
        /// Purchasing/Receiving/Transfer: Get requistion for req_num 
        /// Children relationships to RequisitionLine
        /// </summary>
        /// <param name="reqNum">Requisition number</param>
        /// <returns>Requisition with lines</returns>
        public async Task<Requisition> GetRequistionWithLines(string reqNum)
        {
            // Get the requistion for req_num
            var req = await this.GetWithChildren(reqNum);
            // Returns null when no requisition has this req_num.
            return req;
        }
    }
}
