/*
 * A single, lazily created concurrent dictionary from string keys to counted semaphores, shared by
 * every `KeyedSemaphoreSlim` in the process.
 */
using System.Collections.Concurrent;

namespace Elladex.Core.Semaphore;

internal sealed class SemaphorePoolStore : ConcurrentDictionary<string, SemaphoreSlimCounterWrapper>
{
    private SemaphorePoolStore(ConcurrentDictionary<string, SemaphoreSlimCounterWrapper> dictionary) :
        base(dictionary)
    {
    }

    /// <summary>
    /// `Lazy` defaults to thread-safe creation, so concurrent first accesses all get the same
    /// store.
    /// </summary>
    private static readonly Lazy<SemaphorePoolStore> _lazy = new(Create);

    internal static SemaphorePoolStore Instance => _lazy.Value;

    private static SemaphorePoolStore Create()
    {
        return new SemaphorePoolStore([]);
    }
}
