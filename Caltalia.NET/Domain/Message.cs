using SQLite;
using System;

namespace Caltalia.NET.Domain
{
    /// <summary>
    /// Stored message, keyed by its server id.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Unique id of the message
        /// </summary>
        [PrimaryKey]
        public long Id
        {
            get;
            set;
        }

        /// <summary>
        /// Guid of the sender
        /// </summary>
        public string FromGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the sender
        /// </summary>
        public string FromName
        {
            get;
            set;
        }

        /// <summary>
        /// Time the message was sent
        /// </summary>
        public DateTimeOffset Sent
        {
            get;
            set;
        }

        /// <summary>
        /// <c>true</c> if the message has been archived
        /// </summary>
        public bool Archived
        {
            get;
            set;
        }

        /// <summary>
        /// Guid of the single; null if to many
        /// </summary>
        public string SingleToGuid
        {
            // Set only for messages sent to a single person.
            get;
            set;
        }

        /// <summary>
        /// Name of the single; null if to many
        /// </summary>
        public string SingleToName
        {
            get;
            set;
        }

        /// <summary>
        /// A GUID designating the group of people who should receive this item
        /// </summary>
        public string AllRecipients
        {
            get;
            set;
        }

        /// <summary>
        /// If read is false, the item will be shown with a title in bold. If the user opens the item, it will be sent to the server using app/messagesjson?type=read to set read to true.
        /// </summary>
        public bool Read
        {
            get;
            set;
        }

        /// <summary>
        /// Plain text body of the message.  Newlines are preserved, all HTML code is stripped out
        /// </summary>
        public string Body
        {
            get;
            set;
        }
    }
}
