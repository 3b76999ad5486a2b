/*
 * Carries a reply's status entirely as strings, so _Count and _TotalRecords must be parsed before
 * any arithmetic.
 */
namespace talrerio.im.Entity
{
    public class Status
    {
        public string _Code
        {
            get;set;
        }

        public string _Text
        {
            get; set;
        }

        public string _Count
        {
            get; set;
        }
        public string _AdditionalInfo
        {
            get; set;
        }
        public string _TotalRecords
        {
            get;set;
        }
    }
}
