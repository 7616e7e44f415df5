/*
 * Holds the status TaskStatusHelper derives for one task: flags for excused, marked, response
 * received, complete and file received, the names of who requested resubmission or confirmed
 * completion, and the latest mark details. A fresh instance has every flag false and every
 * nullable value null. This is also the result for a task with no responses.
 */
using System;

namespace Caltalia.NET.Helpers.TaskStatus
{
    public class TaskStatusResult
    {
        public bool FlagExcused
        {
            get;
            set;
        }

        public bool FlagMarked
        {
            get;
            set;
        }

        public bool FlagResponseReceived
        {
            get;
            set;
        }

        public bool FlagComplete
        {
            get;
            set;
        }

        public bool FlagFileReceived
        {
            get;
            set;
        }

        /// <summary>
        /// Set only while the task is excused; null otherwise.
        /// </summary>
        public TaskResponseReleaseState? FlagExcusedReleaseState
        {
            get;
            set;
        }

        public string ResubmissionRequester
        {
            get;
            set;
        }

        public string CompletionConfirmer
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

        public string MarkerGuid
        {
            get;
            set;
        }

        public DateTime? MarkedTime
        {
            get;
            set;
        }

        /// <summary>
        /// Marks the requester as hidden while ResubmissionRequester keeps its value.
        /// </summary>
        public bool ResubmissionRequesterHidden
        {
            get;
            set;
        }
    }
}
