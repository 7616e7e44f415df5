/*
 * Holds a flattened set of branding settings: primary, secondary and school-name colours, a logo
 * URL and filename, an on/off flag and a sync time. It has no JSON attributes, so a serializer
 * uses the property names as written.
 */
using System;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class AppStylesDTO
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

        public string SchoolLogoURL
        {
            get;
            set;
        }

        public string SchoolLogoFilename
        {
            get;
            set;
        }

        public bool BrandingEnabled
        {
            get;
            set;
        }

        public DateTime LastSync
        {
            get;
            set;
        }
    }
}
