/*
 * Stores one event on a child's task as a SQLite row, with its author, release flag, mark values
 * and file details, keyed by task, child, version and event guid.
 */
using Newtonsoft.Json;
using System;

namespace Caltalia.NET.Domain
{
    public class TaskResponse
    {
        [SQLite.PrimaryKeyAttribute]
        public string CompoundId { 
            get
            {
                // Example: TaskId "7", ChildGuid "abc", VersionId 2 and EventGuid "e1" give
                // "7-abc-2-e1"; a null part becomes an empty segment, and the setter below ignores
                // its value.
                return $"{TaskId}-{ChildGuid}-{VersionId}-{EventGuid}";
            }
            set { }
        }
        
        public string ChildGuid { get; set; }
        public string TaskId { get; set; }
        public long VersionId { get; set; }
        public string EventType { get; set; }
        public string EventGuid { get; set; }
        public DateTime Date { get; set; }
        public bool Released { get; set; }
        public string AuthorGuid { get; set; }
        public string AuthorName { get; set; }
        public string MarkComment { get; set; }
        public string MarkGrade { get; set; }
        public double? MarkMark { get; set; }
        public double? MarkOutOf { get; set; }
        public double? AssessmentMarkMax { get; set; }
        public long? AssessmentType { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// Not nullable, so it holds 0 unless a value is set.
        /// </summary>
        public long FileResourceId { get; set; }
        public string FileType { get; set; }
        public bool LatestRead { get; set; }
    }
}
