/*
 * Saves restock requisitions with the same bulk-or-upsert logic as the line repository, and reads
 * them back for a location. The read runs a formatted SQL query with the escaped location ID and
 * can narrow the rows to one requisition number. It then runs one line query per requisition and
 * attaches the sorted lines before returning the count with the list.
 */
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using QuasaLio.DataLayer;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace QuasaLio.Sync.DAL
{
    public class RestockRequisitionRepository : Repository<RestockRequisition>
    {
        public async Task Save(List<RestockRequisition> enity)
        {
            if ((await Get(1))?.Count <= 0)
            {
                await InsertAll(enity);
            }
            else
            {
                foreach (var item in enity ?? new List<RestockRequisition>())
                {
                    var existing = await Get(x => x.ID == item.ID);
                    if (existing == null)
                        await Insert(item);
                    else
                        await Update(item);
                }
            }
        }

        public async Task<(int totalRecord, List<ReceiveRequisitionModel> result)> GetRestockRequisition(string locId, string reqNo = null)
        {
            var reqList = await db.QueryAsync<ReceiveRequisitionModel>(string.Format(SqlQueries.GetRestockRequisition, QuoteLiteral(locId)));
            if (!string.IsNullOrEmpty(reqNo))
            {
                // The requisition-number filter runs in memory after the query, so every row for
                // the location is fetched first.
                reqList = reqList.Where(x => x.RequisitionNum == reqNo)?.ToList();
            }
            var list = await this.AddLineToRestockRequisition(reqList);
            return ( list.Count, list);
        }

        /// <summary>
        /// Mutates the passed models in place: each gets a fresh Lines object holding its queried
        /// lines, replacing whatever was there.
        /// </summary>
        async Task<List<ReceiveRequisitionModel>> AddLineToRestockRequisition(List<ReceiveRequisitionModel> reqList)
        {
            if (reqList == null)
            {
                talrerio.im.App.LoggingService.Debug("AddLineToRequisition() list is null");
                return null;
            }
            foreach (ReceiveRequisitionModel req in reqList)
            {
                var lines = await GetRestockRequisitionLinesAsync(req.ID);
                req.Lines = new talrerio.im.Entity.Lines();
                req.Lines.Line = lines;
            }
            return reqList;
        }

        async Task<List<talrerio.im.Entity.Line>> GetRestockRequisitionLinesAsync(string reqID)
        {
            var lineList = await db.QueryAsync<talrerio.im.Entity.Line>(string.Format(SqlQueries.GetRestockRequisitionLines, QuoteLiteral(reqID)));
            // Sorted by LineNum ascending; a null query result passes through as null.
            return lineList?.OrderBy(x => x.LineNum)?.ToList();
        }

        static string QuoteLiteral(string value)
        {
            // Doubles each single quote, so O'Hara becomes O''Hara, the form SQL reads as one
            // quote inside a quoted literal; null stays null.
            return value?.Replace("'", "''");
        }
    }
}
