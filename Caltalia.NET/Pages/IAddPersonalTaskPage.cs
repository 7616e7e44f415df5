/*
 * Declares the IAddPersonalTaskPage interface, which has no members.
 */
namespace Caltalia.NET.Pages
{
    public interface IAddPersonalTaskPage
    {
    }
}
