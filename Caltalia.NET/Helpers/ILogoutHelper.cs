/*
 * Declares one awaitable operation that logs the user out.
 */
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public interface ILogoutHelper
    {
        Task PerformLogout();
    }

}
