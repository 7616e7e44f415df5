/*
 * Exposes device, display and app information from Xamarin.Forms and Xamarin.Essentials behind
 * IEnvironmentInfo, reading each value on access.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public class EnvironmentInfo : IEnvironmentInfo
    {
        public string DeviceRuntimePlatform => Device.RuntimePlatform;
        public TargetIdiom DeviceIdiom => Device.Idiom;
        
        public DisplayInfo DeviceDisplayInfo => DeviceDisplay.MainDisplayInfo;
        /// <summary>
        /// Reads the main page's bounds, so it needs Application.Current.MainPage to be set.
        /// </summary>
        public Size AppDisplaySize => Application.Current.MainPage.Bounds.Size;
        
        public string AppBuildString => AppInfo.BuildString;
        public string AppName => AppInfo.Name;
        public string AppPackageName => AppInfo.PackageName;
        public System.Version AppVersion => AppInfo.Version;

        /// <summary>
        /// The version shown differs by platform: Android's version string, iOS's build string, and
        /// the parsed Version elsewhere.
        /// </summary>
        public string AppVersionString
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return AppInfo.VersionString;
                    case Device.iOS:
                        return AppInfo.BuildString;
                    default:
                        return AppInfo.Version.ToString();
                }
            }
        }

        public IDictionary<string, object> AppProperties => Application.Current.Properties;
    }
}
