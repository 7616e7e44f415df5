/*
 * Replays a task's responses in date order to work out its current flags, marks and names. Each
 * response updates one shared TaskStatusResult, so later responses override earlier ones. A
 * teacher's resubmission request wipes earlier submissions and marks, and a later student
 * submission clears the requester again. Only student and teacher responses change anything; other
 * author types are ignored.
 */
using System.Collections.Generic;
using System.Linq;

namespace Caltalia.NET.Helpers.TaskStatus
{
    public class TaskStatusHelper : ITaskStatusHelper
    {
        /// <summary>
        /// An empty list gives a result with every flag false and every name and mark null. LINQ
        /// OrderBy is stable, so responses with equal dates keep their list order.
        /// </summary>
        public TaskStatusResult EvaluateStatusFlags(List<TaskResponse> responses)
        {
            var result = new TaskStatusResult();

            // Example: a student file on Monday, a teacher resubmission request on Tuesday, then
            // another file on Wednesday. The result has response and file received true, marked
            // false, and no requester.
            foreach (var response in responses.OrderBy(r => r.Date))
            {
                UpdateResult(result, response);
            }

            return result;
        }

        /// <summary>
        /// Checks the author type, then matches the response type through separate ifs; each one
        /// changes only the fields it names.
        /// </summary>
        private void UpdateResult(TaskStatusResult result, TaskResponse response)
        {
            if (response.AuthorType == TaskResponseAuthorType.Student)
            {
                // A file submission marks both a response and a file as received, and cancels any
                // outstanding resubmission request.
                if (response.Type == TaskResponseType.File)
                {
                    result.FlagResponseReceived = true;
                    result.FlagFileReceived = true;

                    // Reset flags
                    result.ResubmissionRequester = null;
                }

                if (response.Type == TaskResponseType.WorksheetSubmission)
                {
                    result.FlagResponseReceived = true;

                    // Reset flags
                    result.ResubmissionRequester = null;
                }

                // Marking done also completes the task and records this student as the one who
                // confirmed completion.
                if (response.Type == TaskResponseType.MarkAsDone)
                {
                    result.FlagResponseReceived = true;
                    result.FlagComplete = true;

                    // Reset flags
                    result.ResubmissionRequester = null;

                    // Set flags
                    result.CompletionConfirmer = response.AuthorName;
                }

                // Undone clears completion and the confirmer but leaves FlagResponseReceived set,
                // so the task still counts as having a response.
                if (response.Type == TaskResponseType.MarkAsUndone)
                {
                    result.FlagComplete = false;

                    // Clear flags
                    result.CompletionConfirmer = null;
                }
            }

            if (response.AuthorType == TaskResponseAuthorType.Teacher)
            {
                // Sets marked and complete and copies the mark details. It does not set
                // FlagResponseReceived, so a task can be marked without any submission.
                if (response.Type == TaskResponseType.MarkAndGrade)
                {
                    result.FlagMarked = true;
                    result.FlagComplete = true;

                    // Reset flags
                    result.ResubmissionRequester = null;

                    // Display
                    result.MarkGrade = response.MarkGrade;
                    result.MarkMark = response.MarkMark;
                    result.MarkOutOf = response.MarkOutOf;
                    result.AssessmentMarkMax = response.AssessmentMarkMax;
                    result.MarkComment = response.MarkComment;
                    result.MarkerGuid = response.AuthorGuid;
                    result.MarkedTime = response.Date;
                }

                // A teacher's confirmation acts like a student's mark-as-done but names the
                // teacher as confirmer.
                if (response.Type == TaskResponseType.ConfirmCompletion)
                {
                    result.FlagResponseReceived = true;
                    result.FlagComplete = true;

                    // Reset flags
                    result.ResubmissionRequester = null;

                    // Set flags
                    result.CompletionConfirmer = response.AuthorName;
                }

                // Returns the task to unsubmitted and unmarked and records who asked.
                // AssessmentMarkMax is not cleared, so it keeps the value from the last mark.
                if (response.Type == TaskResponseType.ResubmissionRequest)
                {
                    result.FlagMarked = false;
                    result.FlagResponseReceived = false;
                    result.FlagComplete = false;
                    result.FlagFileReceived = false;

                    // Set flags
                    result.ResubmissionRequester = response.AuthorName;

                    // Clear flags
                    result.CompletionConfirmer = null;

                    result.MarkGrade = null;
                    result.MarkMark = null;
                    result.MarkOutOf = null;
                    result.MarkComment = null;
                    result.MarkerGuid = null;
                    result.MarkedTime = null;
                }

                if (response.Type == TaskResponseType.RevertTaskToTodo)
                {
                    result.FlagResponseReceived = false;
                    result.FlagComplete = false;
                    result.FlagFileReceived = false;

                    // Clear flags
                    result.CompletionConfirmer = null;
                }

                // Archive and unarchive only toggle ResubmissionRequesterHidden; the requester
                // name itself stays.
                if (response.Type == TaskResponseType.TaskArchive)
                {
                    result.ResubmissionRequesterHidden = true;
                }

                if (response.Type == TaskResponseType.TaskUnarchive)
                {
                    result.ResubmissionRequesterHidden = false;
                }

                // Excusing stores the release state and sets the requester hidden; unexcusing
                // clears the state and unhides it.
                if (response.Type == TaskResponseType.ConfirmExcused)
                {
                    result.FlagExcused = true;
                    result.FlagExcusedReleaseState = response.ReleaseState;
                    result.ResubmissionRequesterHidden = true;
                }

                if (response.Type == TaskResponseType.ConfirmUnexcused)
                {
                    result.FlagExcused = false;
                    result.FlagExcusedReleaseState = null;
                    result.ResubmissionRequesterHidden = false;
                }
            }
        }
    }
}
