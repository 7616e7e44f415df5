/*
 * Declares task operations keyed by a string task id: a TaskDTO fetch for a date, mark-as-read
 * with an event version and user guid, a per-user MarkedRubricDTO fetch, and a file download by
 * resource id and name.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Caltalia.NET.WebHelpers.DTO;
using Autofac;

namespace Caltalia.NET.WebHelpers
{
    public interface ITasksWebHelper
    {
        Task<TaskDTO[]> FetchAsync(DateTime date);
        Task MarkAsRead(string taskId, long eventVersionId, string userGuid);
        Task<MarkedRubricDTO[]> FetchMarkedRubric(string taskId, string userGuid);
        Task DownloadFileAsync(string taskId, long resourceId, string fileName);
    }
}
