using SQLite;
using System;

namespace Caltalia.NET.Domain
{
    public class FileAttachment
    {
        /// <summary>
        /// Compound event guid and resource id for insert unique flags
        /// </summary>
        [PrimaryKey]
        public string CompoundId
        {
            // Key is derived, e.g. TaskId "abc" and ResourceId 42 give "abc-42"; changing either
            // changes the key.
            get
            {
                return string.Format("{0}-{1}", TaskId, ResourceId);
            }

            // The setter exists so SQLite can load the column; the stored value is recomputed.
            set
            {
                // Intentionally blank -- for SQLite benefit only
            }
        }

        /// <summary>
        /// Event Guid
        /// </summary>
        public string TaskId
        {
            get;
            set;
        }

        /// <summary>
        /// File resource id of the attachment
        /// </summary>
        public long ResourceId
        {
            get;
            set;
        }

        /// <summary>
        /// Filename
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// File type (MIME type)
        /// </summary>
        public string FileType
        {
            get;
            set;
        }

        /// <summary>
        /// Etag for new resource detection
        /// </summary>
        public string Etag
        {
            get;
            set;
        }

        /// <summary>
        /// Creation date
        /// </summary>
        public DateTime DateCreated
        {
            get;
            set;
        }
    }
}
