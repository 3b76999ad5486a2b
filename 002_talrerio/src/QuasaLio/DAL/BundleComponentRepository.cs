/*
 * Stores a list of BundleComponent rows in one batch through the inherited InsertAll, with its
 * lock and retry handling.
 */
using System;
using talrerio.im.Db_Entity;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace QuasaLio.DAL
{
    public class BundleComponentRepository : Repository<BundleComponent>
    {
        public BundleComponentRepository() : base()
        {

        }

        public async Task SaveBundleComponents(List<BundleComponent> bundleComponents)
        {
            await InsertAll(bundleComponents);
        }
    }
}
