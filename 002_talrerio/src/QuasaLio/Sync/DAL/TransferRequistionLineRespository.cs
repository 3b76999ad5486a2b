/*
 * Stores a batch of transfer requisition lines. When no lines are stored yet, the whole batch goes
 * in with one insert; otherwise each line is inserted or updated by matching its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;

namespace QuasaLio.Sync.DAL
{
    public class TransferRequistionLineRespository : QuasaLio.DAL.Repository<TransferRequisitionLine>
    {
        public async Task Save(List<TransferRequisitionLine> enity)
        {
            var requisitions_lines = await base.Get(1);
            // A null result makes this comparison false, so it takes the per-item path instead of
            // the bulk insert.
            if (requisitions_lines?.Count <= 0)
                await InsertAll(enity, 1);
            else
            {
                foreach (var item in enity ?? new List<TransferRequisitionLine>())
                  {
                      if (null == await Get(x => x.ID == item.ID, 1))
                          await Insert(item, 1);
                      else
                          await Update(item, 1);
                  }
            }
        }
    }
}
