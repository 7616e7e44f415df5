/*
 * Derives a task status result from a list of task responses.
 */
using System.Collections.Generic;

namespace Caltalia.NET.Helpers.TaskStatus
{
    public interface ITaskStatusHelper
    {
        TaskStatusResult EvaluateStatusFlags(List<TaskResponse> responses);
    }
}
