/*
 * Provides a disposable whose `Dispose` does nothing, for callers that must return a lock handle
 * even when there is nothing to lock.
 */
namespace Elladex.Core.Semaphore;

public static class Disposable
{
    public static IDisposable Empty => EmptyDisposable.Instance;


    private sealed class EmptyDisposable : IDisposable
    {
        /// <summary>
        /// One shared instance serves every caller, and the private constructor prevents more.
        /// </summary>
        public static readonly EmptyDisposable Instance = new();
        private                EmptyDisposable()
        {
        }

        public void Dispose()
        {
        }
    }
}
