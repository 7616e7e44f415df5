/*
 * Declares no members; the toolbar's Planner item resolves its page through this type and casts it
 * to Page.
 */
namespace Caltalia.NET.Pages.Timetable
{
    public interface ITimetablePage
    {
    }
}
