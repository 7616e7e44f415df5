/*
 * Holds branding settings: primary, secondary and school-name colours as strings, a local path to
 * the school logo, when the settings were last synced, and whether branding is enabled.
 */
using System;

namespace Caltalia.NET.Domain
{
    public class AppStyles
    {
        public string PrimaryColor
        {
            get;
            set;
        }

        public string SecondaryColor
        {
            get;
            set;
        }

        public string SchoolNameColor
        {
            get;
            set;
        }

        public string SchoolLogoLocalPath
        {
            get;
            set;
        }

        public DateTime LastSync
        {
            get;
            set;
        }

        public bool BrandingEnabled
        {
            get;
            set;
        }
    }
}
