// Stand-in for Android.Content: contexts, intents, broadcast receivers and the shared preferences.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidDevice;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public AssetManager Assets { get; } = new AssetManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PackageManager PackageManager { get; } = new PackageManager();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService:
                    return NotificationManager.Instance;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The activity is started on the main thread once the current work there is done, as
        /// Android does.
        /// </summary>
        public void StartActivity(Type type) => Activities.Post(() => Activities.Start((Activity)Activator.CreateInstance(type), new Intent(this, type)));
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionPackageDataCleared = "android.intent.action.PACKAGE_DATA_CLEARED";

        private readonly Bundle _extras = new Bundle();

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// Both arguments are ignored, so the intent names no component. On Android, this
        /// constructor sets the target component from the context and the class.
        /// </summary>
        public Intent(Context packageContext, System.Type type)
        {
        }

        public string Action { get; }
        public string Type { get; private set; }

        /// <summary>
        /// Null when the intent carries no extras, as on Android.
        /// </summary>
        public Bundle Extras => _extras.IsEmpty ? null : _extras;

        /// <summary>
        /// Only the MIME type is kept and the data URI is dropped. Android's SetDataAndType stores
        /// both.
        /// </summary>
        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Type = type;
            return this;
        }

        /// <summary>
        /// The flags are dropped in this stub. Android's AddFlags ORs them into the intent's flags.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, string value)
        {
            _extras.PutString(name, value);
            return this;
        }

        /// <summary>
        /// Recorded in Handset.ResolvedIntents. It resolves only when an app on the handset opens
        /// its MIME type.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm)
        {
            Handset.ResolvedIntents.Enqueue(this);
            if (Type != null && Handset.OpenableMimeTypes.Contains(Type))
            {
                return new ComponentName("com.android.viewer", "com.android.viewer." + Type.Split('/')[0]);
            }
            return null;
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
    }
}
