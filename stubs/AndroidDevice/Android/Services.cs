// Stand-in for the vendor SDKs the head calls: Google Play services, Firebase, Pendo, and the AndroidX namespaces it only imports.
using System.Collections.Generic;
using Android.Content;
using AndroidDevice;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    /// <summary>
    /// Google Play services are installed and up to date on the handset: there is no error to
    /// resolve or describe.
    /// </summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => false;

        public string GetErrorString(int errorCode) => null;
    }
}

namespace Android.Gms.Common.Apis
{
    internal class Marker
    {
    }
}

namespace AndroidX.Core.App
{
    internal class Marker
    {
    }
}

namespace AndroidX.Core.Content
{
    internal class Marker
    {
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>
        /// The handset's push token, Handset.FirebaseToken.
        /// </summary>
        public string Token => Handset.FirebaseToken;
    }
}

namespace Sdk.Pendo.IO
{
    /// <summary>
    /// The analytics SDK: what it is told is recorded on the Handset.
    /// </summary>
    public class Pendo : Java.Lang.Object
    {
        public class PendoInitParams : Java.Lang.Object
        {
        }

        public static void InitSDK(Context context, string appKey, PendoInitParams pendoInitParams) => Handset.PendoKey = appKey;

        public static void SwitchVisitor(string visitorId, string accountId, IDictionary<string, Java.Lang.Object> visitorData, IDictionary<string, Java.Lang.Object> accountData)
            => Handset.PendoVisitors.Enqueue((visitorId, accountId, visitorData, accountData));
    }
}
