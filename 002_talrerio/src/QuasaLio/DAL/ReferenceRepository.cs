/*
 * Stores references locally. One reference is upserted by its name and value pair, a list is bulk
 * inserted without checks, and every reference of a company can be deleted with one SQL statement.
 */
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace QuasaLio.DAL
{
    #region
    /// <summary>
    /// Reference repository.
    /// </summary>
    public class ReferenceRepository:Repository<Reference>
    {
        /// <summary>
        /// Saves the reference.
        /// </summary>
        /// <returns>The reference.</returns>
        /// <param name="reference">Reference.</param>
        public async Task SaveReference(Reference reference)
        {
            // A stored row matches only when both name and value are equal. A reference whose
            // value changed therefore finds no match and is inserted as a new row.
            var existingReference = await Get(x => x.name.Equals(reference.name) 
                                               && x.value.Equals(reference.value));

            if (existingReference != null)
            {
                await Update(reference);
            }
            else
            {
                await Insert(reference);
            }
        }

        /// <summary>
        /// Saves the references.
        /// </summary>
        /// <returns>The references.</returns>
        /// <param name="references">References.</param>
        public async Task SaveReferences(List<Reference> references)
        {
            // Bulk insert with no matching, so existing name and value pairs are not updated here.
            await InsertAll(references);
        }

        public async Task<int> DeleteReferenceWithCompany(string companyMnemonic)
        {
            // Removes every reference whose company_mnemonic equals the bound argument.
            return await db.ExecuteScalarAsync<int>("DELETE FROM Db_Reference WHERE company_mnemonic = ?", companyMnemonic);
        }
    }
    #endregion
}
