/*
 * Declares an awaitable restart of the app.
 */
using System.Threading.Tasks;

namespace Caltalia.NET
{
    public interface IApp
    {
        Task RestartApp();
    }

}
