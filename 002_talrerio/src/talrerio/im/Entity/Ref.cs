using System;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace talrerio.im.Entity
{
    /// <summary>
    /// Has the same fields as Ref, but without selection, display or automation members.
    /// </summary>
    public class Ref2
    {
        public string _Name { get; set; }
        public string _Value { get; set; }
        public string _Mandatory { get; set; }
        public ChildRef ChildRef { get; set; }
    }
    public class ChildRef
    {
        /// <summary>
        /// Holds one child Ref. Nesting can repeat through Ref.ChildRef.
        /// </summary>
        public Ref Ref { get; set; }
    }
    public class Ref
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string _Name { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string _Value { get; set; }
        /// <summary>
        /// Gets or sets the mandatory of Field.
        /// </summary>
        /// <value>The mandatory.</value>
        public string _Mandatory { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public Boolean IsSelected { get; set; }
        /// <summary>
        /// Gets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        public string DisplayName
        {
            get
            {
                // Shows the value, not the name.
                return _Value;
            }
        }

        public ChildRef ChildRef { get; set; }

        // Automation
        public int AutomationIndex { get; set; }

    }
    public class References
    {
        /// <summary>
        /// Accepts either one reference or an array of them.
        /// </summary>
        [JsonConverterAttribute(typeof(SingleOrArrayConverter<Ref>))]
        public List<Ref> Ref { get; set; }
    }
}
