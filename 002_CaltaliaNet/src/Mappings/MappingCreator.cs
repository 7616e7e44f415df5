using System;
using System.Linq;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.WebHelpers.DTO;

namespace Caltalia.NET.Mappings
{
    /// <summary>
    /// This is the MappingCreator class. It is used to define mapping between two computer data models.
    /// </summary>
    public static partial class MappingCreator
    {
        /// <summary>
        /// MapSetDate is a function which treats a datetime as utc and converts it to local time.
        /// </summary>
        /// <param name="setDate">Date object from another model.</param>
        /// <returns>Type: DateTime in local time, or null when no date is given.</returns>
        private static object MapSetDate(DateTime? setDate)
        {
            // A missing date stays null instead of becoming DateTime.MinValue, so the target shows
            // no date.
            if (!setDate.HasValue)
                return null;

            // SpecifyKind relabels the value as UTC without shifting it, so ToLocalTime then moves
            // it by the device offset; converting without it would take an Unspecified value as
            // already local.
            return DateTime.SpecifyKind(setDate.Value, DateTimeKind.Utc).ToLocalTime();
        }
        /// <summary>
        /// This function lists the people chairing the class.
        /// </summary>
        /// <param name="source">ClassInstance: The source class that is used for this class.</param>
        /// <returns>Type: String. The names of the chairpersons separated by ", ", or an empty string if there are none.</returns>
        private static string FetchChairPeople(ClassInstance source)
        {
            // Role matching is exact and case-sensitive, so "chairperson" is not counted; a null
            // Role would throw here.
            var chairpeople = source.Attendees.Where(a => a.Role.Equals("Chairperson")).ToList();
            if (chairpeople == null || chairpeople.Count == 0)
                return "";

            // Names keep attendee order, for example two chairpeople give "A, B".
            return string.Join(", ", chairpeople.Select(a => a.Name));
        }
        /// <summary>
        /// Fetches the guid of the required attendee.
        /// </summary>
        /// <param name="source">ClassInstance to search through</param>
        /// <returns>The guid of the first required attendee, or an empty string if there is none.</returns>
        private static string FetchClassGuid(ClassInstance source)
        {
            // Only the first "Required" attendee is used; any later ones are ignored, and no match
            // gives an empty string rather than null.
            var attendee = source.Attendees.FirstOrDefault(a => a.Role.Equals("Required"));
            if (attendee == null)
                return "";
            return attendee.Guid;
        }
        /// <summary>
        /// Gets the read state of the most recently sent response of a task.
        /// </summary>
        /// <param name="source">The task to look through.</param>
        /// <returns>True if the latest response was read, otherwise false.</returns>
        private static bool GetLatestRead(TaskDTO source)
        {
            // Recipients whose Responses is null are skipped so SelectMany does not throw on them.
            if (source.RecipientsResponses.Count(r => r.Responses != null) == 0)
                return false;
            var responses = source.RecipientsResponses.Where(r => r.Responses != null).SelectMany(r => r.Responses).OrderByDescending(r => r.SentTimeStamp);

            // Recipients can hold empty response lists, so the flattened sequence can still be
            // empty after the check above.
            if(!responses.Any())
                return false;

            // Ordering is newest first, so this is the most recently sent response; ties on
            // SentTimeStamp keep the earlier source order.
            return responses.First().LatestRead;
        }
        /// <summary>
        /// Maps server event codes to response kinds; any unlisted or null code becomes Unknown
        /// instead of throwing.
        /// </summary>
        private static TaskResponseType MapEventType(string eventType)
        {
            switch (eventType)
            {
                case "revert-task-to-to-do":
                    return TaskResponseType.RevertTaskToTodo;
                case "set-task":
                    return TaskResponseType.TaskSet;
                case "edit-task":
                    return TaskResponseType.TaskEdit;
                case "mark-as-done":
                    return TaskResponseType.MarkAsDone;
                case "mark-as-undone":
                    return TaskResponseType.MarkAsUndone;
                case "confirm-task-is-complete":
                    return TaskResponseType.ConfirmCompletion;
                case "comment":
                    return TaskResponseType.Comment;
                case "add-file":
                    return TaskResponseType.File;
                case "archive-task":
                    return TaskResponseType.TaskArchive;
                case "confirm-student-is-excused":
                    return TaskResponseType.ConfirmExcused;
                case "confirm-student-is-unexcused":
                    return TaskResponseType.ConfirmUnexcused;
                case "mark-and-grade":
                    return TaskResponseType.MarkAndGrade;
                case "request-resubmission":
                    return TaskResponseType.ResubmissionRequest;
                case "unarchive-task":
                    return TaskResponseType.TaskUnarchive;
                case "send-reminder":
                    return TaskResponseType.Reminder;
                default:
                    return TaskResponseType.Unknown;
            }
        }
    }
}
