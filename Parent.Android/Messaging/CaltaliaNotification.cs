namespace Caltalia.XF.Android.Messaging
{
    /// <summary>
    /// A tapped push notification: its type (message, schoolPostMessage, schoolPostMessages or
    /// recommendedBookmark) and the id its opener needs.
    /// </summary>
    public class CaltaliaNotification
    {
        public string Type { get; set; }
        /// <summary>
        /// The SchoolPost publication a schoolPostMessage notification opens.
        /// </summary>
        public string PublicationId { get; set; }
        /// <summary>
        /// The bookmark a recommendedBookmark notification opens.
        /// </summary>
        public string BookmarkGuid { get; set; }
    }
}
