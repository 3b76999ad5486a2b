/*
 * Cancels scheduled notification alarms and posts a notification that has the app name as its
 * title and the background logout warning as its body. ScheduledAlarmHandler receives broadcasts,
 * including boot completed, and passes that text to Notifier. Notifier creates the notification
 * channel on API 26 and later and posts a notification that opens MainActivity when tapped. Alarms
 * are identified by an intent aimed at the handler, whose action carries the alarm id.
 */
using Android.App;
using Android.OS;
using AndroidX.Core.App;
using Android.Widget;
using Xamarin.Forms;
using Android.Content;
using Android.Media;

namespace QuasaLio.Droid
{
    public class LocalNotificationService
    {
        public void LocalNotification(int id, int interval)
        {
        }

        public static void Cancel(int id)
        {
            // AlarmManager cancels alarms whose pending intent matches this one; the action
            // carries the id, and the request code here is 0.
            Intent intent = CreateIntent(id);
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(global::Android.App.Application.Context, 0,
                                                                     intent, PendingIntentFlags.UpdateCurrent);
            var alarmManager = GetAlarmManager();
            alarmManager.Cancel(pendingIntent);
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
            // CancelAll removes every notification this app has posted, not only the one with this
            // id.
            notificationManager.CancelAll();
            notificationManager.Cancel(id);
        }

        public static Intent GetLauncherActivity()
        {
            var packageName = Android.App.Application.Context.PackageName;
            return Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(packageName);
        }

        /// <summary>
        /// The action is the prefix followed by the id, so id 7 gives LocalNotifierIntent7, and
        /// each id produces a distinct pending intent.
        /// </summary>
        public static Intent CreateIntent(int id)
        {
            return new Intent(Android.App.Application.Context,
                                        typeof(ScheduledAlarmHandler))
                                        .SetAction("LocalNotifierIntent" + id);
        }

        private static AlarmManager GetAlarmManager()
        {
            var alarmManager = Android.App.Application.Context.GetSystemService(Android.App.Application.AlarmService) as AlarmManager;
            return alarmManager;
        }
    }

    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver", Exported = false)]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Priority = -1000)]
    public class ScheduledAlarmHandler : BroadcastReceiver
    {
        // The action is not checked here, so every delivered broadcast, boot completed included,
        // posts the same warning.
        public override void OnReceive(Context context, Intent intent)
        {
            
            var title = talrerio.im.Android.MainActivity.GetAppName(Android.App.Application.Context);
            var message = AppResources.BackgroundLogoutWarning;
            Notifier notifier = new Notifier(context, Resource.Drawable.LauncherIcon);
            notifier.SendNotification(title, message);
        }
    }

    public class Notifier
    {
        #region - Constants -

        /// <summary>
        /// The builder and the channel both use this id; on API 26 and later a notification shows
        /// only on a channel that exists.
        /// </summary>
        public string CHANNEL_ID { get; set; } = "IM_channel";
        public string Key { get; set; } = "IM_Key";
        /// <summary>
        /// Fixed id, so each new notification from this class replaces the previous one instead of
        /// adding another.
        /// </summary>
        public int NotificatioId { get; set; } = 1000;

        #endregion

        #region - Private Variables -

        Context _context;
        int _drawableIcon;

        #endregion

        public string Value { get; private set; }


        public Notifier(Context context, int drawableIcon)
        {
            _context = context;
            _drawableIcon = drawableIcon;
        }

        public void SendNotification(string title, string message)
        {
            CreateNotificationChannel(_context);

            this.Value = title;
            Intent intent = new Intent(_context, typeof(talrerio.im.Android.MainActivity));
            // NewTask is needed because the receiver's context is not an activity; SingleTop
            // reuses MainActivity if it is already on top.
            intent.AddFlags(ActivityFlags.SingleTop);
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra(Key, this.Value);

            const int pendingIntentId = 0;
            // OneShot lets this pending intent be used only once, so the tap action works a single
            // time.
            PendingIntent pendingIntent = PendingIntent.GetActivity(_context, pendingIntentId, intent, PendingIntentFlags.OneShot);


            var uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            // On API 26 and later the channel's sound and vibration settings apply, and the values
            // set on the builder are used only on earlier versions.
            var builder = new NotificationCompat.Builder(_context, CHANNEL_ID)
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent)
                    .SetContentTitle(title)
                    .SetSmallIcon(_drawableIcon)
                    .SetDefaults((int)NotificationDefaults.Vibrate)
                    .SetSound(uri)
                    .SetVibrate(new long[] { 1000, 1000 });

            // BigTextStyle shows the full message when the notification is expanded, instead of
            // one truncated line.
            builder.SetStyle(new NotificationCompat.BigTextStyle().BigText(message));

            Notification notification = builder.Build();
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(_context);
            notificationManager.Notify(this.NotificatioId, notification);
        }

        private void CreateNotificationChannel(Context context)
        {
            // Channels exist only from API 26, so earlier versions return here without creating
            // one.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }
            var name = "IM Notification";
            var description = "IM Notifications appear in this channel";
            var channel = new NotificationChannel(CHANNEL_ID, name, NotificationImportance.Default)
            {
                Description = description
            };

            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            channel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), null);

            channel.SetVibrationPattern(new long[] { 1000, 1000 });
            channel.EnableVibration(true);
            channel.EnableLights(true);
            channel.LockscreenVisibility = NotificationVisibility.Public;

            // Calling this again with an existing id does not add a second channel, so it can run
            // before every send.
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
