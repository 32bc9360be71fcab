/*
 * Wraps a one-key `SemaphoreSlim` with a count of live users, which the keyed lock reads to decide
 * when to drop the pool entry. `AddUser` raises the count, and it falls again on a failed wait or
 * on `Dispose`.
 */
namespace Elladex.Core.Semaphore;

public class SemaphoreSlimCounterWrapper : IDisposable
{
    private readonly SemaphoreSlim _semaphore;
    /// <summary>
    /// This is changed only through `Interlocked`, so updates from different threads are not lost.
    /// </summary>
    private          int           _usedCount;

    /// <summary>
    /// A compare-exchange of 0 with 0 never changes the value, which makes it an atomic read.
    /// </summary>
    public bool IsNotUsed => Interlocked.CompareExchange(ref _usedCount,
                                                         0,
                                                         0) == 0;

    public SemaphoreSlimCounterWrapper(string key,
                                       int    initialCount,
                                       int    maxCount)
    {
        _semaphore = new SemaphoreSlim(initialCount,
                                       maxCount);
        Key = key;
    }

    public string Key { get; }

    internal void AddUser()
    {
        Interlocked.Increment(ref _usedCount);
    }

    public async Task WaitAsync(CancellationToken ct)
    {
        try
        {
            await _semaphore.WaitAsync(ct)
                            .ConfigureAwait(false);
        }
        catch
        {
            // A canceled or failed wait never acquired the slot. The user is dropped here and the
            // exception is rethrown.
            Interlocked.Decrement(ref _usedCount);
            throw;
        }
    }

    public void Dispose()
    {
        try
        {
            // Release happens before the decrement. If `Release` throws, for example when the slot
            // is already free, the count is left unchanged and the error is swallowed.
            _semaphore.Release();
            Interlocked.Decrement(ref _usedCount);
        }
        catch
        {
            // ignored
        }
    }
}
