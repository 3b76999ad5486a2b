/*
 * Internal repository for OfflineLine records. SaveOfflineTransaction returns the int from Insert,
 * while the children variant writes related records through InsertWithChildren.
 */
using System;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using SQLiteNetExtensionsAsync.Extensions;

namespace QuasaLio.DAL
{
    class OfflineLineRepository : Repository<OfflineLine>
    {

        public async Task<int> SaveOfflineTransaction(OfflineLine offlineLine)
        {
            return await Insert(offlineLine);
        }


        public async Task SaveOfflineTransactionsWithChildren(OfflineLine entity)
        {
            await InsertWithChildren(entity);
        }
    }
}
