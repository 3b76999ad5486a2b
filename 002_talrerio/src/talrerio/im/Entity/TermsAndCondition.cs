/*
 * Terms-and-conditions payload. The wrapper maps the JSON key TermsConditions onto TermConditions,
 * which carries the id, synopsis, title, details and grace-period days.
 */
namespace talrerio.im.Entity
{
    public class TermsConditions
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "TermsConditions")]
        public TermConditions TermConditions { get; set; }
    }

    public class TermConditions
    {

        public string Id { get; set; }
        public string _Synopsis { get; set; }
        public string _Title { get; set; }
        public string _Details { get; set; }
        public int _PendingGracePeriodDays { get; set; }
    }
}
