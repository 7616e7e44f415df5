/*
 * Declares the IMessagesPage interface, which has no members.
 */
namespace Caltalia.NET.Pages.Messages
{
    public interface IMessagesPage
    {
    }
}
