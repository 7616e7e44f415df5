/*
 * Lists the cultures that have their own AppResources resource set, and keeps one current culture
 * that SetCulture replaces and GetCulture reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace Caltalia.NET.Helpers
{
    public class ResourceHelper : IResourceHelper
    {
        /// <summary>
        /// Static, so every ResourceHelper instance shares one culture; it starts as the UI culture
        /// when the type is first used.
        /// </summary>
        public static CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentUICulture;

        public List<CultureInfo> GetInstalledLanguages()
        {
            var cultures = new List<CultureInfo>();
            ResourceManager resourceManager = new ResourceManager("Caltalia.NET.Resx.AppResources", typeof(ResourceHelper).Assembly);

            // The invariant culture is skipped because it would match the neutral resources and be
            // listed as a language.
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures).Where(c => !c.Equals(CultureInfo.InvariantCulture)))
            {
                // With tryParents false, a culture is counted only if it has a resource set of its
                // own, not one inherited from a parent culture.
                var resourceSet = resourceManager.GetResourceSet(culture, true, false);
                if (resourceSet != null)
                {
                    cultures.Add(culture);
                }
            }

            return cultures;
        }

        public void SetCulture(CultureInfo cultureInfo)
        {
            CurrentCulture = cultureInfo;
        }

        public CultureInfo GetCulture()
        {
            return CurrentCulture;
        }
    }
}
