/*
 * Declares no members, so it adds only a type that a page can implement.
 */
namespace Caltalia.NET.Pages.Timetable
{
    public interface ISingleTimetablePage
    {
    }
}
