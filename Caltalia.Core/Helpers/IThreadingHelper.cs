using System;
using System.Threading;
using System.Threading.Tasks;

namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// Background work and delays behind an interface, so tests can run them at once.
    /// </summary>
    public interface IThreadingHelper
    {
        Task Run(Func<Task> action, CancellationToken cancellationToken);
        Task Delay(int milliseconds);
    }
}
