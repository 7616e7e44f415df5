/*
 * Sets the page's task from a title, a child guid and a task id.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Pages
{
    public interface ITaskResponsesPage
    {
        Task SetTaskAsync(string title, string childGuid, string taskId);
    }
}
