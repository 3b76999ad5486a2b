/*
 * Internal repository for OfflineReferences records, saved either as a single row through Insert
 * or together with related children through InsertWithChildren.
 */
using System;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using SQLiteNetExtensionsAsync.Extensions;

namespace QuasaLio.DAL
{
    class OfflineReferencesRepository : Repository<OfflineReferences>
    {

        public async Task OfflineReferences(OfflineReferences offlineReferences)
        {
            await Insert(offlineReferences);
        }


        public async Task OfflineReferencesWithChildren(OfflineReferences entity)
        {
            await InsertWithChildren(entity);
        }
    }
}
