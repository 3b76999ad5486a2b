/*
 * Internal repository for OfflineUdf records, saving each as a single row or with its related
 * children through InsertWithChildren.
 */
using System;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using SQLiteNetExtensionsAsync.Extensions;

namespace QuasaLio.DAL
{
    class OfflineUdfRepository : Repository<OfflineUdf>
    {

        public async Task SaveOfflineUdf(OfflineUdf offlineUdf)
        {
            await Insert(offlineUdf);
        }


        public async Task SaveOfflineUdfWithChildren(OfflineUdf entity)
        {
            await InsertWithChildren(entity);
        }
    }
}
