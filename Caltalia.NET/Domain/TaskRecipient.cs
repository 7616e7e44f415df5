/*
 * Stores one child's copy of a task as a SQLite row keyed by task id plus child guid, with its own
 * dates, completion and marking state, and resubmission details.
 */
using Newtonsoft.Json;
using System;

namespace Caltalia.NET.Domain
{
    public class TaskRecipient
    {
        [SQLite.PrimaryKeyAttribute]
        public string CompoundId
        {
            get
            {
                // Example: TaskId "7" and ChildGuid "abc" give "7-abc"; the setter below drops any
                // value it is given.
                return TaskId + "-" + ChildGuid;
            }
            set { }
        }
        public string TaskId { get; set; }
        public string ChildGuid { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? SetDate { get; set; }
        public DateTime? LastResponse { get; set; }
        public string MarkedAsCompleteBy { get; set; }
        public bool Complete { get; set; }
        public bool Excused { get; set; }
        public bool FileReceived { get; set; }
        public bool Marked { get; set; }
        public string MarkGrade { get; set; }
        /// <summary>
        /// These marks are nullable, so an unmarked recipient can hold no score at all rather than
        /// zero.
        /// </summary>
        public double? MarkMark { get; set; }
        public double? MarkOutOf { get; set; }
        public double? AssessmentMarkMax { get; set; }
        public string MarkComment { get; set; }
        public bool ResponseReceived { get; set; }
        public bool LatestRead { get; set; }

        public string ResubmissionRequester { get; set; }
        public bool ResubmissionRequesterHidden { get; set; }
    }
}
