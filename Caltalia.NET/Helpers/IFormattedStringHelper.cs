/*
 * Declares one factory method that builds a string-to-FormattedString PropertyConverter for a
 * given INavigation.
 */
using Xamarin.Forms;
using Caltalia.XF.Helpers;

namespace Caltalia.Net.Helpers
{
    public interface IFormattedStringHelper
    {
        PropertyConverter<string, FormattedString> GetConverter(INavigation navigation);
    }
}
