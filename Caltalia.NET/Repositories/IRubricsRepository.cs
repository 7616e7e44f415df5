/*
 * Saves rubrics and marked rubrics, fetching a rubric by numeric id and a marked rubric by event
 * guid.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface IRubricsRepository
    {
        Task SaveAsync(Domain.Rubric domain);
        Task SaveAsync(Domain.MarkedRubric domain);
        Task<Domain.Rubric> FetchByIdAsync(long id);
        Task<Domain.MarkedRubric> FetchMarkedRubricAsync(string eventGuid);
    }
}
