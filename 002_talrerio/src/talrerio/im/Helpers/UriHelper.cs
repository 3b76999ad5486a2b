using System;
using System.Linq;

namespace talrerio.im
{
    /// <summary>
    /// Builds the Delta API addresses: path parts joined by single slashes, and query strings from
    /// the public properties of a request object.
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// CombineUri("http://h/delta", "/companies/", "/items") gives "http://h/delta/companies/items".
        /// </summary>
        public static string CombineUri(params string[] parts)
        {
            return string.Join("/", parts.Select((part, i) => i == 0 ? part.TrimEnd('/') : part.Trim('/')));
        }

        /// <summary>
        /// "name=value" for every public property that is not null, joined by "&", escaped.
        /// </summary>
        public static string GetQueryString(object obj)
        {
            return string.Join("&", obj.GetType().GetProperties()
                .Select(p => new { p.Name, Value = p.GetValue(obj, null) })
                .Where(p => p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(p.Value.ToString())));
        }
    }
}
