namespace Caltalia.NET.Helpers.TaskStatus
{
    public enum TaskResponseType
    {
        /// <summary>
        /// The numbers presumably match the event types sent by the server. Don't renumber existing
        /// members.
        /// </summary>
        Unknown = 0,
        Comment = 1,
        File = 2,
        MarkAsDone = 3,
        ConfirmCompletion = 4,
        ResubmissionRequest = 5,
        StampAsSeen = 6,
        ConfirmExcused = 7,
        ConfirmUnexcused = 8,
        WorksheetSubmission = 9,
        MarkAsUndone = 10,
        MarkAndGrade = 11,
        Reminder = 12,
        RevertTaskToTodo = 13,
        TaskSet = 14,
        TaskEdit = 15,
        TaskArchive = 16,
        TaskUnarchive = 17
    }
}
