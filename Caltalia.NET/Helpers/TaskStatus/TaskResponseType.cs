namespace Caltalia.NET.Helpers.TaskStatus
{
    public enum TaskResponseType
    {
        /// <summary>
        /// The server sends event types as text, which MappingCreator.MapEventType turns into these
        /// members; a code it does not list becomes Unknown.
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
