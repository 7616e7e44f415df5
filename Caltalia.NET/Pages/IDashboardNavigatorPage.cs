/*
 * Declares the IDashboardNavigatorPage interface, which has no members.
 */
namespace Caltalia.NET.Pages
{
    public interface IDashboardNavigatorPage
    {
    }
}
