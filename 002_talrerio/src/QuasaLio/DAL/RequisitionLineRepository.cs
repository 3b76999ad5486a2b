/*
 * Merges requisition lines keyed on req_num together with line_num. The table is read once. An
 * empty table has every incoming line inserted. Otherwise matching lines have only their open
 * quantities refreshed, and the unmatched lines are inserted together at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;

namespace QuasaLio.DAL
{
    #region RequisitionLineRepository
    /// <summary>
    /// Requisition line repository.
    /// </summary>
    public class RequisitionLineRepository : Repository<RequisitionLine>
    {
        /// <summary>
        /// Saves the lines.
        /// </summary>
        /// <returns>The lines.</returns>
        /// <param name="lines">Lines.</param>
        public async Task SaveLines(List<RequisitionLine> lines)
        {
            var dbLines = await Get();
            if (dbLines == null || dbLines.Count <= 0)
            {
                await InsertAll(lines);
            }
            else
            {
                var newlies = new List<RequisitionLine>();
                foreach (var requisitionLine in lines)
                {
                    var dbline = dbLines.FirstOrDefault(x => x.req_num.Equals(requisitionLine.req_num)
                                                         && x.line_num == requisitionLine.line_num);
                    if (dbline != null)
                    {
                        // Only the three open quantity fields are copied onto the stored row, and
                        // that stored row is the one updated. For example, a stored line with
                        // open_qty 5 and an incoming open_qty 3 is saved with 3, and its other
                        // columns keep their stored values.
                        dbline.open_qty = requisitionLine.open_qty;
                        dbline.open_receive_qty = requisitionLine.open_receive_qty;
                        dbline.open_trans_qty = requisitionLine.open_trans_qty;

                        await Update(dbline);
                    }
                    else
                    {
                        newlies.Add(requisitionLine);
                    }
                }

                // The unmatched lines are inserted in a single call after the loop.
                if (newlies.Count > 0)
                {
                    await InsertAll(newlies);
                }
            }
        }
    }
    #endregion
}
