namespace Elladex.Core.Semaphore;

public class SemaphoreSlimCounterWrapper : IDisposable
{
    private readonly SemaphoreSlim _semaphore;
    private          int           _usedCount;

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

    public void Dispose()
    {
        try
        {
            _semaphore.Release();
            Interlocked.Decrement(ref _usedCount);
        }
        catch
        {
            // ignored
        }
    }
}
