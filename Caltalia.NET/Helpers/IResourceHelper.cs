/*
 * Lists the installed languages and gets or sets the current CultureInfo.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Caltalia.NET.Helpers
{
    public interface IResourceHelper
    {
        List<CultureInfo> GetInstalledLanguages();
        void SetCulture(CultureInfo cultureInfo);
        CultureInfo GetCulture();
    }
}
