// Stand-in for the small Android namespaces: Runtime, Content.PM, Content.Res (the head's assets), Net, Provider, Preferences and Widget.
using System;
using System.IO;
using Android.Content;
using AndroidDevice;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum Permission
    {
    }

    public class PackageManager : Java.Lang.Object
    {
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// Reads Assets/&lt;fileName&gt;, which the head's build copies beside the program.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(PathOf(fileName));

        internal static string PathOf(string fileName) => Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Handset.AndroidId : null;
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new SharedPreferences();

        private class SharedPreferences : Java.Lang.Object, ISharedPreferences
        {
            /// <summary>
            /// No earlier version of the app left preferences on this handset.
            /// </summary>
            public string GetString(string key, string defValue) => defValue;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Long = 1,
    }

    /// <summary>
    /// A shown toast is recorded in Handset.Toasts.
    /// </summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Handset.Toasts.Enqueue(_text);
    }
}
