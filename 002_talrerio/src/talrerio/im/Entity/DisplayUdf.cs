/*
 * Selectable UDF value whose read-only DisplayName returns Value unchanged.
 */
using System.ComponentModel;

namespace talrerio.im.Entity
{
    public class DisplayUdf
    {
        public string Value { get; set; }
        public bool IsSelected { get; set; }
        public string DisplayName { get { return Value; } }
    }
}
