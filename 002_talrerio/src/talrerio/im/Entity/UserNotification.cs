/*
 * Pairs a notification name with a _Subscribed value kept as a string, which needs parsing before
 * use as a flag. UserNotifications wraps the list that User.UserNotifications holds.
 */
using System.Collections.Generic;
namespace talrerio.im.Entity
{
    public class UserNotification
    {
        public string _Name
        {
            get;
            set;
        }
        public string _Subscribed
        {
            get;
            set;
        }
    }
    public class UserNotifications
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<UserNotification>))]
        public List<UserNotification> UserNotification
        {
            get;
            set;
        }
    }
}
