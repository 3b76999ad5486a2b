/*
 * Wraps IssueInv entries; a single Inv object or an array both deserialize into a list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Timers;
namespace talrerio.im.Entity
{
    public class Invs
    {
        [JsonConverter(typeof(SingleOrArrayConverter<IssueInv>))]
        public List<IssueInv> Inv { get; set; }
    }
}
