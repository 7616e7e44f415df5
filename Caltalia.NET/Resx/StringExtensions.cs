using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using Caltalia.NET.Helpers;

namespace Caltalia.NET.Resx
{
    public static class StringExtensions
    {
        private static ResourceManager _resourceManager = new ResourceManager("Caltalia.NET.Resx.AppResources",
            typeof(StringExtensions).Assembly);

        /// <summary>
        /// CallerFilePath fills filePath with the calling source file, so a key is the file name
        /// without extension, a space, then the text with periods removed.
        /// </summary>
        public static string T(this string text, [CallerFilePath] string filePath = "")
        {
            if (!filePath.EndsWith(".cs"))
            {
                // Without a .cs path the whole filePath is the key prefix and there is no
                // fallback; this may return null.
                return _resourceManager.GetString(filePath + " " + text, ResourceHelper.CurrentCulture);
            }
            //cut off the extension
            var filename = filePath.Split('/').Last();
            filename = filename.Split('\\').Last();
            filename = filename.Replace(".cs", "");

            // Periods are stripped from lookup keys only; the fallback still returns the text with
            // its periods.
            var strippedText = text.Replace(".", "");

            //first try to get the string with the exact file name
            var result = _resourceManager.GetString(filename + " " + strippedText, ResourceHelper.CurrentCulture);
            //if we couldn't find the string by the filename, then try to find any with the text
            if (result != null)
            {
                return result;
            }
            // Falls back to a key shared across files, made from the stripped text alone.
            result = _resourceManager.GetString(strippedText, ResourceHelper.CurrentCulture);

            if (result != null)
            {
                return result;
            }

            // No translation found, so the original wording is shown.
            return text;
        }
    }
}
