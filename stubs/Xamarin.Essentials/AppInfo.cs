// Stand-in for Xamarin.Essentials AppInfo on the device: the installed app's name, package and version, from its AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        private static readonly XNamespace s_android = "http://schemas.android.com/apk/res/android";
        private static readonly Lazy<XElement> s_manifest = new Lazy<XElement>(() =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        public static string PackageName => (string)s_manifest.Value.Attribute("package");

        public static string Name => (string)s_manifest.Value.Element("application").Attribute(s_android + "label");

        public static string VersionString => (string)s_manifest.Value.Attribute(s_android + "versionName");

        /// <summary>
        /// Throws for a version name that System.Version cannot parse, where Xamarin.Essentials
        /// falls back to 0.0.
        /// </summary>
        public static Version Version => new Version(VersionString);

        public static string BuildString => (string)s_manifest.Value.Attribute(s_android + "versionCode");
    }
}
