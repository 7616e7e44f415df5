/*
 * Receives boot-completed, package-data-cleared and package-replaced broadcasts, the last filtered
 * on the package data scheme. On each one it acquires a partial wake lock and releases it straight
 * away, doing no other work.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Parent.Android
{
    /// <summary>
    /// Exported so system broadcasts can reach it, but only from senders holding the declared SEND
    /// permission.
    /// </summary>
    [BroadcastReceiver(Exported = true, Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new string[] { global::Android.Content.Intent.ActionBootCompleted, global::Android.Content.Intent.ActionPackageDataCleared })]
    [IntentFilter(new string[] { "android.intent.action.MY_PACKAGE_REPLACED" },
    DataScheme = "package")]
    public class CaltaliaBroadcastReceiver : global::Android.Content.BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            PowerManager.WakeLock wakeLock;

            PowerManager pm = PowerManager.FromContext(context);

            wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "GCM Broadcast Reciever Tag");
            wakeLock.Acquire();

            wakeLock.Release();
        }


    }
}
