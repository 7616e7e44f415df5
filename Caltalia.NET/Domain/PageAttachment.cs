using SQLite;

namespace Caltalia.NET.Domain
{
    public class PageAttachment
    {
        /// <summary>
        /// Compound event guid and resource id for insert unique flags
        /// </summary>
        [PrimaryKey]
        public string CompoundId
        {
            // Key is derived, e.g. "abc-7" for TaskId "abc" and PageId 7.
            get
            {
                return string.Format("{0}-{1}", TaskId, PageId);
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
        public long PageId
        {
            get;
            set;
        }

        public string TitleLong
        {
            get;
            set;
        }

        public string TitleShort
        {
            get;
            set;
        }
    }
}
