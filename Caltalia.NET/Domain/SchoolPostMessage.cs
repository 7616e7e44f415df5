using SQLite;
using System;

namespace Caltalia.NET.Domain
{
    /// <summary>
    /// Stored school post, keyed by PubId, so saving the same post again replaces it.
    /// </summary>
    public class SchoolPostMessage
    {
        /// <summary>
        /// The pub id of the school post
        /// </summary>
        [PrimaryKey]
        public long PubId
        {
            get;
            set;
        }

        /// <summary>
        /// The date the post was published
        /// </summary>
        public DateTime PublishDate
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the person who sent the message
        /// </summary>
        public string From
        {
            get;
            set;
        }

        /// <summary>
        /// The title of the message
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Simple plain text version of the intro.  All HTML is removed.  Formatted for a single line.
        /// </summary>
        public string TextIntro
        {
            get;
            set;
        }

        /// <summary>
        /// HTML of the intro.  CSS is stripped out.  Should be useful for dropping direct into a page.
        /// </summary>
        public string HtmlIntro
        {
            get;
            set;
        }

        /// <summary>
        /// A count of the documents associated with this post
        /// </summary>
        public long DocumentsCount
        {
            // Only a count is stored; the documents themselves are not part of this row.
            get;
            set;
        }

        /// <summary>
        /// <c>true</c> if the message is Important
        /// </summary>
        public bool IsImportant
        {
            get;
            set;
        }

        /// <summary>
        /// <c>true</c> if the message is secure
        /// </summary>
        public bool IsSecure
        {
            get;
            set;
        }

        /// <summary>
        /// <c>true</c> if the message is public
        /// </summary>
        public bool IsPublic
        {
            get;
            set;
        }

        /// <summary>
        /// Simple url of the post
        /// </summary>
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// Type of response the school post requires
        /// </summary>
        public string ResponseType
        {
            get;
            set;
        }

        /// <summary>
        /// <c>true</c> if the post has been read by this user
        /// </summary>
        public bool Read
        {
            get;
            set;
        }
    }
}
