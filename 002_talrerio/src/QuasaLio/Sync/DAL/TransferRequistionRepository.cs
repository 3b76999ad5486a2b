/*
 * Saves transfer requisitions and reads requisitions for a location together with their lines.
 * Save uses the same pattern as the line repository: a bulk insert when nothing is stored,
 * otherwise an upsert per ID. Both read methods run a formatted SQL query with the escaped
 * location ID and can narrow the rows to one requisition number in memory. They then attach each
 * requisition's lines, fetched with one query per requisition and sorted by line number.
 */
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DataLayer;
using talrerio.im.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuasaLio.Sync.DAL
{
    public class TransferRequistionRepository : QuasaLio.DAL.Repository<TransferRequistion>
    {


        public async Task Save(List<TransferRequistion> enity)
        {
            var requisitions = await base.Get(1);
            // As with lines, a null result compares false here and falls through to matching each
            // item by ID.
            if (requisitions?.Count <= 0)
                await InsertAll(enity, 1);
            else
            {
                foreach (var item in enity ?? new List<TransferRequistion>())
                  {
                      if (null == await Get(x => x.ID == item.ID, 1))
                          await Insert(item, 1);
                      else
                          await Update(item, 1);
                  }
            }
        }

        public async Task<(int totalRecord, List<ReceiveRequisitionModel> result)> GetOutboundRequisition(string locId, string reqNo = null)
        {
            var reqList =  await db.QueryAsync<ReceiveRequisitionModel>(string.Format(SqlQueries.GetOutboundRequisition, EscapeSql(locId)));
            // The number filter runs in memory after the query, so every row the query returns is
            // loaded first, and totalRecord counts the filtered list.
            if (!string.IsNullOrEmpty(reqNo))
                reqList = reqList?.Where(x => x.RequisitionNum == reqNo)?.ToList();

            var reqList_with_lines = await AddLineToRequisition(reqList,locId);
            return (reqList_with_lines.Count, reqList_with_lines);
        }
       

        public async Task<(int totalRecord, List<ReceiveRequisitionModel> result)> GetTransferRequisitionForReceive(string LocId, string reqNo = null)
        {
            var reqList = await db.QueryAsync<ReceiveRequisitionModel>(string.Format(SqlQueries.GetTransferRequisitionForReceive, EscapeSql(LocId)));
            if (!string.IsNullOrEmpty(reqNo))
                reqList = reqList?.Where(x => x.RequisitionNum == reqNo)?.ToList();

            var reqList_with_lines = await AddLineToRequisition(reqList, LocId);
            return (reqList_with_lines.Count, reqList_with_lines);
        }

        private async Task<List<ReceiveRequisitionModel>> AddLineToRequisition(List<ReceiveRequisitionModel> reqList, string InvLocId)
        {
            if (null == reqList)
            {
                talrerio.im.App.LoggingService.Debug("AddLineToRequisition() list is null");
                return null;
            }
                
            foreach (var req in reqList)
            {
                // Lines are fetched one awaited query at a time, so N requisitions cost N extra
                // queries.
                var req_line_list = await GetRequisitionLinesAsync(req.ID, InvLocId);
                var lines = new Lines();
                lines.Line = req_line_list;
                req.Lines = lines;
            }
            return reqList;
        }

        private async Task<List<Line>> GetRequisitionLinesAsync(string reqID, string locId)
        {
            var lines = await db.QueryAsync<Line>(string.Format(SqlQueries.GetTransferRequisitionLines, EscapeSql(reqID), EscapeSql(locId)));
            // A null query result stays null rather than becoming an empty list.
            return lines?.OrderBy(x => x.LineNum)?.ToList();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// A'B becomes A''B. A null value passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
