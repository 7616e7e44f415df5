/*
 * Shows the app version string with a "v" prefix, for example "1.4.2" becomes "v1.4.2".
 */
using Caltalia.NET.Helpers;

namespace Caltalia.NET.ViewModels.Settings
{
  public class VersionPageModel : IVersionPageModel
  {
    private IEnvironmentInfo _environmentInfo;

    public VersionPageModel(IEnvironmentInfo environmentInfo)
    {
      _environmentInfo = environmentInfo;
    }

    public string AppVersionString => "v" + _environmentInfo.AppVersionString;
  }
}
