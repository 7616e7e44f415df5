/*
 * Plain settable store for the installation id, base URL, school name and cookie map, exposed
 * through IAppSettings.
 */
using System.Collections.Generic;

namespace Caltalia.NET.Settings
{
  public class AppSettings : IAppSettings
  {
    public string InstallationId { get; set; }
    public string BaseUrl { get; set; }
    public string SchoolName { get; set; }
    public Dictionary<string, string> Cookies { get; set; }
  }
}
