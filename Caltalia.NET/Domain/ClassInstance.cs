using SQLite;
using System;

namespace Caltalia.NET.Domain
{
    /// <summary>
    /// One timetabled lesson; Start is indexed for date lookups.
    /// </summary>
    public class ClassInstance
    {
        /// <summary>
        /// Guid of the class instance
        /// </summary>
        [PrimaryKey]
        public string Guid
        {
            get;
            set;
        }

        /// <summary>
        /// ISO 8601 start date/time, including offset
        /// </summary>
        [Indexed]
        public DateTime Start
        {
            get;
            set;
        }

        /// <summary>
        /// ISO 8601 end date/time, including offset
        /// </summary>
        public DateTime End
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the location, if known
        /// </summary>
        public string Location
        {
            get;
            set;
        }

        /// <summary>
        /// Subject of the lesson
        /// </summary>
        public string Subject
        {
            get;
            set;
        }

        /// <summary>
        /// Any addition description of the lesson
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Not stored by SQLite; it is filled only on objects built in memory.
        /// </summary>
        [Ignore]
        public Attendee[] Attendees
        {
            get;
            set;
        }
    }
}
