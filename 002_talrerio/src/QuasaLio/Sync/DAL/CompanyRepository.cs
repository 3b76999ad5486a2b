/*
 * Saves a list of companies: when no companies are stored yet, it inserts them all at once;
 * otherwise it looks up each item by ID and inserts or updates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using Xamarin.Forms;

namespace QuasaLio.Sync.DAL
{
    public class CompanyRepository : QuasaLio.DAL.Repository<Company>
    {
        public async Task Save(List<Company> enity){

			// If Get returns null, the comparison is false, so that case takes the per-item
			// branch.
			if ((await Get ())?.Count <= 0) {
				
                await this.InsertAll(enity);
			} else {
                enity?.ForEach (async(item) => {
					var _element=await this.Get(x=>x.ID==item.ID);
                    if (_element == null) await this.Insert(item);
                    else await this.Update(item);
                });
            }
        }
    }
}
