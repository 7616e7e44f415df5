/*
 * Holds the base URL, school name, installation id, and cookies as name-value strings.
 */
using System.Collections.Generic;

namespace Caltalia.NET.Settings
{
    public interface IAppSettings
    {
        string BaseUrl { get; set; }
        string SchoolName { get; set; }
        string InstallationId { get; set; }
        Dictionary<string, string> Cookies { get; set; }
    }
}
