/*
 * Supplies Android-specific values and actions: the device's Android ID, the asset base URL, a
 * push ID prefixed with "firebase:", and a restart that recreates the current activity. DeviceId
 * and the stored-token lookup use the application context captured when the helper is created.
 */
using Android.App;
using Android.Content;
using Android.Provider;
using Caltalia.Core.Helpers;
using Firebase.Iid;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Essentials;

namespace Caltalia.Core.Android.Helpers
{
	[ExcludeFromCodeCoverage]
	public class PlatformHelper : IAndroidPlatformHelper
	{
		Context context = Application.Context;
		public string DeviceId => Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
		public string BaseUrl => "file:///android_asset/";
		public string PushId => "firebase:" + FirebaseInstanceId.Instance.Token;

		[Obsolete]
		public Dictionary<string, string> GetNativeTokenData(string appGroupId)
		{
			var preference = global::Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
			string userGuid = preference.GetString("user_guid", "");
			string userToken = preference.GetString("token_decrypted", "");
			string schoolUrl = preference.GetString("school_url", "");
			string schoolName = preference.GetString("school_name", "");
			string schoolInstallationId = preference.GetString("school_installation_id", "");

			// Null is returned only when all five preferences are missing or empty; if any one is
			// set, the dictionary holds all five, with missing ones as empty strings.
			if ((userGuid + userToken + schoolUrl + schoolName + schoolInstallationId) == "")
			{
				return null;
			}

			return 
				new Dictionary<string, string>(){
					{ "UserGuid", userGuid },
					{ "Secret", userToken },
					{ "BaseUrl", schoolUrl },
					{ "SchoolName", schoolName },
					{ "InstallationID", schoolInstallationId}
				};
		}

		public void SetBadge(int badge) {}
		public void RestartApp() => Platform.CurrentActivity.Recreate();
	}
}
