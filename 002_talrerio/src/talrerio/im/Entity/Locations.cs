/*
 * Wraps the list of LocationLite entries that User.Locations holds, read through
 * SingleOrArrayConverter.
 */
using System.Collections.Generic;

namespace talrerio.im.Entity
{
    public class Locations
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<LocationLite>))]
        public List<LocationLite> LocationLite
        {
            get;set;
        }
    }
}
