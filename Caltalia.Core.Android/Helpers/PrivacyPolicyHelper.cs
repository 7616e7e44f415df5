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
			// The bundled asset is UTF-8 (it holds Chinese text).
			// AssetManager must be set before this is called.
			using (StreamReader sr = new StreamReader(AssetManager.Open("CaltaliaChinesePrivacyPolicy.htm"), System.Text.Encoding.UTF8))
			{
				return sr.ReadToEnd();
			}
		}
	}
}
