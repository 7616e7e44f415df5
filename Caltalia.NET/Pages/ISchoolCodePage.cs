/*
 * Declares the ISchoolCodePage interface, which has no members.
 */
namespace Caltalia.NET.Pages
{
    public interface ISchoolCodePage
    {
    }
}
