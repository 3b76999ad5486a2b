// Stands in for the AndroidX libraries the head uses: AndroidX.Core.App, AndroidX.Core.Content and
// AndroidX.AppCompat.App.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    /// <summary>Hands out content:// URIs for app files (authority as given; the file path is kept in the URI).</summary>
    public class FileProvider : ContentProvider
    {
        public FileProvider() { }
        /// <summary>
        /// AndroidX throws IllegalArgumentException for a file under no configured root; this stub
        /// checks only for an empty authority and puts the file's whole absolute path after
        /// "/root".
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (string.IsNullOrEmpty(authority)) throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            return Android.Net.Uri.Parse("content://" + authority + "/root" + file.AbsolutePath);
        }
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        /// <summary>Answered at once through the activity's OnRequestPermissionsResult (see ActivityHost.DeniedPermissions).</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public abstract class Style : Java.Lang.Object { internal virtual void Apply(Notification n) { } }

        public class BigTextStyle : Style
        {
            string _text;
            public BigTextStyle BigText(string cs) { _text = cs; return this; }
            internal override void Apply(Notification n) { if (_text != null) n.Extras.PutString(Notification.ExtraText, _text); }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            Style _style;
            /// <summary>
            /// Only the title and the style's big text reach the built Notification; this stub
            /// drops the context, channel id and every other setting, which AndroidX's builder
            /// keeps.
            /// </summary>
            public Builder(Context context, string channelId) { }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetContentTitle(string title) { _n.Extras.PutString(Notification.ExtraTitle, title); return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetStyle(Style style) { _style = style; return this; }
            public Notification Build() { _style?.Apply(_n); return _n; }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        NotificationManager Manager => (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
        public void Notify(int id, Notification notification) => Manager.Notify(id, notification);
        public void Cancel(int id) => Manager.Cancel(id);
        public void CancelAll() => Manager.CancelAll();
    }
}

namespace AndroidX.AppCompat.App
{
    public abstract class ActionBar : Java.Lang.Object { }

    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }

    public class AppCompatActivity : Activity { }
}
