using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{

    /// <summary>
    /// A stock location. Quantities and stock levels are kept as strings and must be parsed before
    /// arithmetic.
    /// </summary>
    public class Loc
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid ID { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string _Name { get; set; }
        /// <summary>
        /// Gets or sets the name of the company mnemonic.
        /// </summary>
        /// <value>The name of the company mnemonic.</value>
        public string _CompanyMnemonic { get; set; }
        /// <summary>
        /// Gets or sets the mnemonic.
        /// </summary>
        /// <value>The mnemonic.</value>
        public string _Mnemonic { get; set; }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string _Type { get; set; }
        /// <summary>
        /// Gets or sets the bins.
        /// </summary>
        /// <value>The bins.</value>
        public Bins Bins { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is auto replenish.
        /// </summary>
        /// <value><c>true</c> if this instance is auto replenish; otherwise, <c>false</c>.</value>
        public Boolean _AutoReplenish { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is blocked.
        /// </summary>
        /// <value><c>true</c> if this instance is blocked; otherwise, <c>false</c>.</value>
        public Boolean _Blocked { get; set; }
        /// <summary>
        /// Gets or sets the UOM conv factor.
        /// </summary>
        /// <value>The UOM conv factor.</value>
        public string _UOMConvFactor { get; set; }
        /// <summary>
        /// Gets or sets the issue UOM.
        /// </summary>
        /// <value>The issue UOM.</value>
        public string _IssueUOM { get; set; }
        /// <summary>
        /// Gets or sets the Quantity on Hand 
        /// </summary>
        /// <value>The QOH.</value>
        public string _QOH { get; set; }
        /// <summary>
        /// Gets or sets the repl method.
        /// </summary>
        /// <value>The repl method.</value>
        public string _ReplMethod { get; set; }
        /// <summary>
        /// Gets or sets the crit.
        /// </summary>
        /// <value>The crit.</value>
        public string _Crit { get; set; }
        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public string _Min { get; set; }
        /// <summary>
        /// Gets or sets the max.
        /// </summary>
        /// <value>The max.</value>
        public string _Max { get; set; }
        /// <summary>
        /// Gets or sets the ROQ.
        /// </summary>
        /// <value>The ROQ.</value>
        public string _ROQ { get; set; }
        /// <summary>
        /// Gets or sets the pr.
        /// </summary>
        /// <value>The pr.</value>
        public string _PRestockQ { get; set; }
        /// <summary>
        /// Gets or sets the pit.
        /// </summary>
        /// <value>The pit.</value>
        public string _PXferInQ { get; set; }
        /// <summary>
        /// Gets or sets the p issue q.
        /// </summary>
        /// <value>The p issue q.</value>
        public string _PIssueQ { get; set; }
        /// <summary>
        /// Gets or sets the p xfer out q.
        /// </summary>
        /// <value>The p xfer out q.</value>
        public string _PXferOutQ { get; set; }
        /// <summary>
        /// Gets the names of the display, which concatenates the role along with ItemName
        /// </summary>
        /// <value>The name of the display.</value>
        public string DisplayName
        {
            get
            {
                // Null parts become empty, so a missing type gives "Name ()". For example, Name
                // "Main" and Type "Store" give "Main (Store)".
                return   _Name + " ("+_Type+")";
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public Boolean IsSelected { get; set; }

        // Automation
        public int AutomationIndex { get; set; }
    }
    public class Locs
    {
        /// <summary>
        /// Accepts either one location or an array of them.
        /// </summary>
        [JsonConverterAttribute(typeof(SingleOrArrayConverter<Loc>))]
        public List<Loc> Loc
        {
            get;
            set;
        }
    }
}
