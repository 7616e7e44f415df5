/*
 * One entry in a task's response history, as fed to TaskStatusHelper. It records who wrote it and
 * as which author type, when, what kind of response it is, its release state, and any mark, grade
 * and comment it carries.
 */
using System;

namespace Caltalia.NET.Helpers.TaskStatus
{
    public class TaskResponse
    {
        public TaskResponseType Type
        {
            get;
            set;
        }
        public DateTime Date
        {
            get;
            set;
        }
        public TaskResponseReleaseState ReleaseState
        {
            get;
            set;
        }

        public string AuthorGuid
        {
            get;
            set;
        }
        public string AuthorName
        {
            get;
            set;
        }
        public string MarkComment
        {
            get;
            set;
        }
        public string MarkGrade
        {
            get;
            set;
        }
        /// <summary>
        /// The mark values are nullable, so a response may carry no mark at all.
        /// </summary>
        public double? MarkMark
        {
            get;
            set;
        }
        public double? MarkOutOf
        {
            get;
            set;
        }
        public double? AssessmentMarkMax
        {
            get;
            set;
        }
        public TaskResponseAuthorType AuthorType
        {
            get;
            set;
        }
    }
}
