/*
 * A disposable that releases a `SemaphoreSlim` once when disposed, for use in a using block.
 */
namespace Elladex.Core.Semaphore;

public class AutoReleaseSemaphoreWrapper(SemaphoreSlim semaphore) : IDisposable
{
    public void Dispose()
    {
        try
        {
            // Errors from `Release`, such as releasing past the maximum count, are swallowed.
            semaphore.Release();
        }
        catch
        {
            // ignored
        }
    }
}
