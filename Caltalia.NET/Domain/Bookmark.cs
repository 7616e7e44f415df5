/*
 * Stores one bookmark row in SQLite, describing an item by its link, sender, type, title,
 * breadcrumb, position and creation time, plus its read, form-answered and deletable state.
 */
using SQLite;
using System;

namespace Caltalia.NET.Domain
{
    public class Bookmark
    {
        /// <summary>
        /// Guid is the primary key, so the table holds at most one bookmark per guid.
        /// </summary>
        [PrimaryKey]
        public string Guid
        {
            get;
            set;
        }
        public string SimpleUrl
        {
            get;
            set;
        }
        public bool Deletable
        {
            get;
            set;
        }
        /// <summary>
        /// Position is a string rather than a number, so any SQLite ordering on it compares text.
        /// </summary>
        public string Position
        {
            get;
            set;
        }
        public bool Read
        {
            get;
            set;
        }
        public string FromGuid
        {
            get;
            set;
        }
        public string FromName
        {
            get;
            set;
        }
        public string Type
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }
        public bool IsForm
        {
            get;
            set;
        }
        public bool FormAnswered
        {
            get;
            set;
        }
        public string Breadcrumb
        {
            get;
            set;
        }
        public DateTimeOffset Created
        {
            get;
            set;
        }
    }
}
