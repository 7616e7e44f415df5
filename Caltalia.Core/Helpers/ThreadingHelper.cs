/*
 * Implements IThreadingHelper by forwarding to Task.Run and Task.Delay. The token can cancel the
 * work only before it starts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Caltalia.Core.Helpers
{
    public class ThreadingHelper : IThreadingHelper
    {
        public Task Run(Func<Task> action, CancellationToken cancellationToken)
        {
            return Task.Run(action, cancellationToken);
        }

        public Task Delay(int milliseconds)
        {
            return Task.Delay(milliseconds);
        }
    }
}
