/*
 * Loads a task list for a guid together with a set of filter ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caltalia.NET.Pages
{
    public interface IStudentTaskListPage
    {
        Task LoadAsync(string guid, IEnumerable<string> filterIds);
    }
}
