// Stand-in for Android.Webkit: the device's cookie jar, shared with the WebView renderer, and the MIME type table.
using System;
using System.Collections.Generic;
using System.Net;

namespace Android.Webkit
{
    /// <summary>
    /// The WebViews' cookie jar. Cookies read for a URL come back as "name=value; name=value",
    /// or null when there are none.
    /// </summary>
    public class CookieManager : Java.Lang.Object
    {
        private CookieContainer _cookies = new CookieContainer();

        public static CookieManager Instance { get; } = new CookieManager();

        public string GetCookie(string url)
        {
            if (!System.Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }
            var header = _cookies.GetCookieHeader(uri);
            return header.Length == 0 ? null : header;
        }

        /// <summary>
        /// Stores a Set-Cookie value for the URL; one the jar refuses is dropped.
        /// </summary>
        public void SetCookie(string url, string value)
        {
            try
            {
                _cookies.SetCookies(new System.Uri(url), value);
            }
            catch (CookieException)
            {
            }
        }

        public void RemoveAllCookie() => _cookies = new CookieContainer();
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> s_types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["pdf"] = "application/pdf",
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["ppt"] = "application/vnd.ms-powerpoint",
            ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            ["zip"] = "application/zip",
            ["rtf"] = "application/rtf",
            ["txt"] = "text/plain",
            ["csv"] = "text/csv",
            ["htm"] = "text/html",
            ["html"] = "text/html",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["png"] = "image/png",
            ["gif"] = "image/gif",
            ["bmp"] = "image/bmp",
            ["webp"] = "image/webp",
            ["mp3"] = "audio/mpeg",
            ["m4a"] = "audio/mp4",
            ["wav"] = "audio/x-wav",
            ["mp4"] = "video/mp4",
            ["mov"] = "video/quicktime",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) => extension != null && s_types.TryGetValue(extension, out var type) ? type : null;
    }
}
