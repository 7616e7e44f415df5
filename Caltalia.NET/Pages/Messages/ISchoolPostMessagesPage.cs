/*
 * Shows the school post inbox, or one message by URL and publication id.
 */
namespace Caltalia.NET.Pages.Messages
{
    public interface ISchoolPostMessagesPage
    {
        void ShowSchoolPostInbox();
        void ShowMessage(string url, long publicationId);

    }
}
