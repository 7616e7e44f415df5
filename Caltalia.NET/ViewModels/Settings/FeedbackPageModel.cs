/*
 * Produces the subject and body for a feedback message. The body opens with two blank lines, then
 * a privacy note and the school's name and URL, then app identifiers, device and display details,
 * and any extra app properties, and it ends with two blank lines. Every value is read at call
 * time, so the text reflects the current settings and screen state.
 */
using System;
using System.Linq;
using System.Text;
using Caltalia.Core.Helpers;
using Caltalia.NET.Helpers;
using Caltalia.NET.Settings;

namespace Caltalia.NET.ViewModels.Settings
{
  public class FeedbackPageModel : IFeedbackPageModel
  {
    private IAppSettings _appSettings;
    private INamesAndIdentifiers _namesAndIdentifiers;
    private IEnvironmentInfo _environmentInfo;
    private IPlatformHelper _platformHelper;

    public FeedbackPageModel(IAppSettings appSettings, INamesAndIdentifiers namesAndIdentifiers, IEnvironmentInfo environmentInfo, IPlatformHelper platformHelper)
    {
      _appSettings = appSettings;
      _namesAndIdentifiers = namesAndIdentifiers;
      _environmentInfo = environmentInfo;
      _platformHelper = platformHelper;
    }

    /// <summary>
    /// For example, an app name "X" with version string "1.2" gives "X 1.2 app feedback".
    /// </summary>
    public string FeedbackSubject => _namesAndIdentifiers.AppName + " " + _environmentInfo.AppVersionString + " app feedback";

    public string BuildFeedbackTemplate()
    {
      var sb = new StringBuilder();
      // The two empty lines come before the note and the diagnostic block that follow.
      sb.AppendLine();
      sb.AppendLine();
      sb.AppendLine("Please note, the attachments and info below contain data from " + _namesAndIdentifiers.AppName + " to help us track down any problems you may be experiencing.  It does not contain any login or security details.  If you'd prefer them not to be sent, please delete them before sending.");
      sb.AppendLine();
      sb.AppendLine("School Name: " + _appSettings.SchoolName);
      sb.AppendLine("School URL: " + _appSettings.BaseUrl);
      sb.AppendLine("AppID: " + _namesAndIdentifiers.AppId);
      sb.AppendLine("Platform: " + _environmentInfo.DeviceRuntimePlatform);
      sb.AppendLine("Idiom: " + _environmentInfo.DeviceIdiom);
      // Each interpolated value is written with its default ToString, so the format depends on the
      // type behind DeviceDisplayInfo and AppDisplaySize.
      sb.AppendLine($"Screen Density: {_environmentInfo.DeviceDisplayInfo.Density}");
      sb.AppendLine($"Screen Orientation: {_environmentInfo.DeviceDisplayInfo.Orientation}");
      sb.AppendLine($"Screen Rotation: {_environmentInfo.DeviceDisplayInfo.Rotation}");
      sb.AppendLine($"Screen Size: {_environmentInfo.DeviceDisplayInfo.Width}x{_environmentInfo.DeviceDisplayInfo.Height}");
      sb.AppendLine($"App Size: {_environmentInfo.AppDisplaySize.Width}x{_environmentInfo.AppDisplaySize.Height}");
      sb.AppendLine("App BuildString: " + _environmentInfo.AppBuildString);
      sb.AppendLine("App Name: " + _environmentInfo.AppName);
      sb.AppendLine("App PackageName: " + _environmentInfo.AppPackageName);
      sb.AppendLine($"App Version: {_environmentInfo.AppVersion}");
      sb.AppendLine("App VersionString: " + _environmentInfo.AppVersionString);
      sb.AppendLine("Device Id: " + _platformHelper.DeviceId);
      
      var appProperties = _environmentInfo.AppProperties;
      // The heading is written only when there is at least one property, so an empty map adds no
      // lines.
      if (appProperties.Count > 0)
      {
        sb.AppendLine("Other App Properties:");
        // Each entry is indented by two spaces, and a null value prints as "nil". For example, key
        // "Theme" with a null value gives "  Theme = nil".
        var properties = appProperties.Select(kvp => "  " + kvp.Key + " = " + (kvp.Value?.ToString() ?? "nil"));
        foreach (var prop in properties)
        {
          sb.AppendLine(prop);
        }
      }
      sb.AppendLine();
      sb.AppendLine();

      return sb.ToString();
    }
  }
}
