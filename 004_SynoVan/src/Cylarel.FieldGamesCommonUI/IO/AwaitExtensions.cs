/*
 * Awaiting the returned awaiter moves the rest of the method onto the default thread-pool
 * scheduler when a SynchronizationContext is present, and otherwise continues inline.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Cylarel.FieldGamesCommonUI.IO
{
    public static class AwaitExtensions
    {
        public static TaskSchedulerAwaiter SwitchOffMainThreadAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return new TaskSchedulerAwaiter(SynchronizationContext.Current != null ? TaskScheduler.Default : null,
                cancellationToken);
        }
    }
}
