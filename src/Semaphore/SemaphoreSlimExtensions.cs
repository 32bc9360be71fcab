/*
 * Extends `SemaphoreSlim` with an awaitable lock that returns a disposable, and disposing it
 * releases the semaphore once.
 */
namespace Elladex.Core.Semaphore;

public static class SemaphoreSlimExtensions
{
    public static async Task<IDisposable> LockAsync(this SemaphoreSlim semaphore,
                                                    CancellationToken  cancellationToken = default)
    {
        if (semaphore is null)
        {
            throw new ArgumentNullException(nameof(semaphore));
        }

        // The wrapper is created before waiting. If the wait is canceled or throws, it is never
        // returned, so nothing gets released.
        var disposable = new AutoReleaseSemaphoreWrapper(semaphore);
        await semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        return disposable;
    }
}
