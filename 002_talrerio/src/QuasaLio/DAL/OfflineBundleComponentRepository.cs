/*
 * Internal repository for OfflineBundleComponent records, saving one either as a single row
 * through Insert or with its related children through InsertWithChildren.
 */
using System;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using SQLiteNetExtensionsAsync.Extensions;

namespace QuasaLio.DAL
{
     class OfflineBundleComponentRepository : Repository<OfflineBundleComponent>
    {

        public async Task SaveOfflineBundleComponent(OfflineBundleComponent offlineBundleComponent)
        {
            await Insert(offlineBundleComponent);
        }

        public async Task SaveOfflineBundleComponentWithChildren(OfflineBundleComponent entity)
        {
            await InsertWithChildren(entity);
        }
    }
}
