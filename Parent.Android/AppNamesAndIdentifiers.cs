/*
 * Supplies fixed, read-only identity values for the parent Android build through
 * INamesAndIdentifiers: the app enum member, display name, style key, app id, group id and help
 * link.
 */
using Caltalia.Core.Helpers;

namespace Parent.Android
{
    class AppNamesAndIdentifiers : INamesAndIdentifiers
    {
        public CaltaliaApp App { get { return CaltaliaApp.Parent; } }
        public string AppName { get { return "Caltalia for Parents"; } }
        public string AppStyleName { get { return "parent"; } }
        public string AppId { get { return "android_parent"; } }
        public string AppGroupId { get { return ""; } }
        public string HelpUrl { get { return "http://helpcentre.renvatix.com/parents/app/android"; } }
    }
}
