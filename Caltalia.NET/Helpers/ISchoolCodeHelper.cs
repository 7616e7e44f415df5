/*
 * Looks up a school code asynchronously and returns a SchoolCodeResult.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Helpers
{
    public interface ISchoolCodeHelper
    {
        Task<SchoolCodeResult> FetchAsync(string schoolCode);
    }
}
