/*
 * Persists Company rows: a single save updates or inserts depending on an existing match, and a
 * list goes straight to a batch insert.
 */
using System;
using talrerio.im.Db_Entity;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace QuasaLio.DAL
{
    public class CompanyRepository : Repository<Company>
    {
        public CompanyRepository() : base()
        {

        }

        public async Task SaveCompany(Company company)
        {
            // A lone lambda binds to the Get overload that returns the first match or null; a
            // match needs both an equal mnemonic and an equal name.
            if ((await Get(x => x.company_mnemonic.Equals(company.company_mnemonic) && x.name.Equals(company.name))) != null)
                await Update(company);
            else
                await Insert(company);
        }

        public async Task SaveCompanies(List<Company> companies)
        {
            await InsertAll(companies);
        }
    }
}
