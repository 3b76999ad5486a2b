using System.Collections.Generic;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
namespace QuasaLio.DAL
{
    #region

    /// <summary>
    /// Item alias repository.
    /// </summary>
    public class ItemAliasRepository : Repository<ItemAlias>
    {
        /// <summary>
        /// Saves the aliases.
        /// </summary>
        /// <returns>The aliases.</returns>
        /// <param name="aliases">Aliases.</param>
        public async Task SaveAliases(List<ItemAlias> aliases)
        {
            // Inserts without checking for aliases already stored.
            await InsertAll(aliases);
        }
    }
    #endregion
}
