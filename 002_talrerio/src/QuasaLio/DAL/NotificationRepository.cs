using System.Collections.Generic;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using talrerio.im.Utility;

namespace QuasaLio.DAL
{
    #region NotificationRepository
    /// <summary>
    /// Notification repository.
    /// </summary>
    public class NotificationRepository : Repository<Notification>
    {
        #region Fields
        /// <summary>
        /// Default notifications.
        /// </summary>
        public Dictionary<string, Notification> DefaultNotificationDict;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:QuasaLio.DAL.NotificationRepository"/> class.
        /// </summary>
        public NotificationRepository()
        {
            DefaultNotificationDict = new Dictionary<string, Notification>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes the default notifications.
        /// </summary>
        /// <param name="userName">User name.</param>
        public void InitDefaultNotifications(string userName)
        {
            // Clearing first means repeated calls rebuild the defaults for the given user and
            // leave no stale entries.
            DefaultNotificationDict.Clear();
            // Keyed by the dictionary's values, so two codes that share a value would make Add
            // throw.
            foreach (var pair in Constants.NotificationCodeDict)
            {
                var defaultNotification = new Notification
                {
                    name = pair.Value,
                    subscribed = false,
                    user_name = userName
                };

                DefaultNotificationDict.Add(pair.Value, defaultNotification);
            }
        }

        /// <summary>
        /// Saves the notifications.
        /// </summary>
        /// <returns>The notifications.</returns>
        /// <param name="notifications">Notifications.</param>
        public async Task SaveNotifications(List<Notification> notifications)
        {
            // Saving replaces the table: everything is deleted first, so a null or empty list
            // leaves no notifications.
            await DeleteAllFromTable();
            if (notifications?.Count > 0)
            {
                await InsertAll(notifications);
            }
        }

        /// <summary>
        /// Updates the notification value.
        /// </summary>
        /// <returns>The notification value.</returns>
        /// <param name="notificationName">Notification name.</param>
        /// <param name="value">If set to <c>true</c> value.</param>
        public async Task UpdateNotificationValue(string notificationName, bool value)
        {
            // Looks up by primary key, and does nothing if no row has that key.
            var notification = await Get(notificationName);
            if (notification != null)
            {
                notification.subscribed = value;
                await Update(notification);
            }
        }

        #endregion
    }
    #endregion
}
