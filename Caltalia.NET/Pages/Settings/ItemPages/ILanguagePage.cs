/*
 * Declares no members, so it adds only a type that a page can implement.
 */
namespace Caltalia.NET.Pages.Settings.ItemPages
{
    public interface ILanguagePage
    {
    }
}
