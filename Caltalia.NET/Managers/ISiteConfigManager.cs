/*
 * Answers asynchronously whether a named feature is enabled.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Managers
{
    public interface ISiteConfigManager
    {
        Task<bool> Enabled(string feature);
    }


}
