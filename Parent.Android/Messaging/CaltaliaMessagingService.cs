using System.Threading.Tasks;
using Autofac;
using Caltalia.NET;
using Caltalia.XF.Helpers;

namespace Caltalia.XF.Android.Messaging
{
    /// <summary>
    /// Opens a tapped push notification in the loaded app.
    /// </summary>
    public static class CaltaliaMessagingService
    {
        /// <summary>
        /// Sends the message that makes ParentDashboardViewModel open the notification's page.
        /// An unknown type opens nothing.
        /// </summary>
        public static Task OpenNotification(CaltaliaNotification notification)
        {
            IMessagingHelper messagingHelper = App.Instance.Container.Resolve<IMessagingHelper>();
            switch (notification.Type)
            {
                case "message":
                    messagingHelper.Send("OpenMessages");
                    break;
                case "schoolPostMessage":
                    messagingHelper.Send("OpenSchoolPostMessage", notification.PublicationId);
                    break;
                case "schoolPostMessages":
                    messagingHelper.Send("OpenSchoolPostMessages");
                    break;
                case "recommendedBookmark":
                    messagingHelper.Send("OpenBookmarks", notification.BookmarkGuid);
                    break;
            }
            return Task.CompletedTask;
        }
    }
}
