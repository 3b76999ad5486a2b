/*
 * Wraps the list of CompanyLite entries that User.Companies holds, read through
 * SingleOrArrayConverter.
 */
using System.Collections.Generic;

namespace talrerio.im.Entity
{
    public class CompaniesLite
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<CompanyLite>))]
        public List<CompanyLite> CompanyLite
        {
            get;set;
        }
    }
}
