using System.Collections.Generic;

namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// What the device supplies to the shared code.
    /// </summary>
    public interface IPlatformHelper
    {
        string DeviceId { get; }
        /// <summary>
        /// Base URL for local web content such as bundled HTML.
        /// </summary>
        string BaseUrl { get; }
        string PushId { get; }
        /// <summary>
        /// Sign-in data another app of the group left on the device; null when there is none.
        /// </summary>
        Dictionary<string, string> GetNativeTokenData(string appGroupId);
        void SetBadge(int badge);
    }
}
