/*
 * Holds a company's ID, name, mnemonic, UDFs and branding, with IsSelected, IsAccessible and
 * AutomationIndex. Companies wraps a list of them for Body.Companies, and Configuration.Companies
 * keeps such a list.
 */
using System;
using System.Collections.Generic;
namespace talrerio.im.Entity
{
    /// <summary>
    /// Company class contains company related properties
    /// </summary>
    public class Company
    {

        public Guid ID { get; set; }
        public string _Name { get; set; }
        public string _Mnemonic { get; set; }

        public UDFs UDFs { get; set; }

        public BrandingInfo Branding { get; set; }

        /// <summary>
        /// Returns _Name unchanged, so it is null whenever _Name is.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _Name;
            }
        }

        public Boolean IsSelected { get; set; }
        public Boolean IsAccessible { get; set; }
        public int AutomationIndex { get; set; }
    }
    public class Companies
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<Company>))]
        public List<Company> Company
        {
            get;
            set;
        }
    }
}
