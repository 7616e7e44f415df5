/*
 * Declares the ITaskFilterSelectionPage interface, which has no members.
 */
namespace Caltalia.NET.Pages
{
    public interface ITaskFilterSelectionPage
    {
    }
}
