/*
 * Stores locations locally. One location is upserted by mnemonic, a list is bulk inserted without
 * checks, and every location of one company can be deleted in a single SQL statement.
 */
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using Newtonsoft.Json;
using SQLiteNetExtensionsAsync.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace QuasaLio.DAL
{
    #region

    /// <summary>
    /// Location repository.
    /// </summary>
    public class LocationRepository : Repository<Location>
    {
        /// <summary>
        /// Saves the location.
        /// </summary>
        /// <returns>The location.</returns>
        /// <param name="location">Location.</param>
        public async Task SaveLocation(Location location)
        {
            // Upsert keyed on mnemonic: a match leads to Update of the passed location, otherwise
            // Insert.
            var existingLocation = await Get(x => x.mnemonic.Equals(location.mnemonic));
            if (existingLocation != null)
            {
                await Update(location);
            }
            else
            {
                await Insert(location);
            }
        }

        /// <summary>
        /// Saves the locations.
        /// </summary>
        /// <returns>The locations.</returns>
        /// <param name="locations">Locations.</param>
        public async Task SaveLocations(List<Location> locations)
        {
            // No existence check, so locations already stored are not updated here.
            await InsertAll(locations);
        }

        public async Task<int> DeleteLocationsWithCompany(string companyMnemonic)
        {
            // The company mnemonic is bound as a parameter, and every location with that
            // company_mnemonic is removed.
            return await db.ExecuteScalarAsync<int>("DELETE FROM Db_Location WHERE company_mnemonic = ?", companyMnemonic);
        }
    }
    #endregion
}
