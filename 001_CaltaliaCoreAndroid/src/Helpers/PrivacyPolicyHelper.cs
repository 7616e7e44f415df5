using System.IO;
using Android.Content.Res;
using Caltalia.Core.Helpers;

namespace Caltalia.Core.Android.Helpers
{
	public class PrivacyPolicyHelper : IPrivacyPolicyHelper
	{
		public static AssetManager AssetManager { get; set; }
		public string GetPrivacyPolicy()
		{
			// The bundled asset is read as ASCII, so any non-ASCII bytes come back as '?'.
			// AssetManager must be set before this is called.
			using (StreamReader sr = new StreamReader(AssetManager.Open("CaltaliaChinesePrivacyPolicy.htm"), System.Text.Encoding.ASCII))
			{
				return sr.ReadToEnd();
			}
		}
	}
}
