/*
 * Declares no members; the toolbar resolves the settings page through this type and casts it to
 * Page.
 */
namespace Caltalia.NET.Pages.Settings
{
    public interface ISettingsPage
    {
    }
}
