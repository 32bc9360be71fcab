/*
 * Gives each string key its own one-slot async lock, shared across the process through
 * `SemaphorePoolStore` and counted by users. `GetOrCreate` looks up or creates the wrapper for a
 * key, bumps its user count and returns a handle. `LockAsync` waits for the slot and returns that
 * same handle. Disposing the handle releases the slot, lowers the count, and removes the pool
 * entry once no handles remain. Lookup, count increments and removal all run under one static
 * lock.
 */
using System.Collections.Concurrent;

namespace Elladex.Core.Semaphore;

public class KeyedSemaphoreSlim(SemaphoreSlimCounterWrapper? wrapper) : IDisposable
{
    /// <summary>
    /// This is null only for the `Empty` handle.
    /// </summary>
    private readonly SemaphoreSlimCounterWrapper? _wrapper = wrapper;
    /// <summary>
    /// It serializes handing out handles with removing them. Because the count is raised before the
    /// lock is left, a concurrent `Dispose` never sees zero for a wrapper that was just handed out.
    /// </summary>
    private static readonly Lock _cacheLock                    = new();
    private static readonly SemaphorePoolStore _locks          = SemaphorePoolStore.Instance;
    public static           KeyedSemaphoreSlim Empty { get; } = new(null);

    public static async Task<IDisposable> LockAsync(string            key,
                                                    CancellationToken ct = default)
    {
        // The handle returned is the keyed handle itself, so disposing it releases the key's slot.
        return await GetOrCreate(key)
           .LockAsync(ct)
           .ConfigureAwait(false);
    }

    public static KeyedSemaphoreSlim GetOrCreate(string key)
    {
        SemaphoreSlimCounterWrapper? localWrapper;
        using (_cacheLock.EnterScope())
        {
            if (!_locks.TryGetValue(key,
                                    out localWrapper))
            {
                // The wrapper starts with an initial count of 1 and a maximum of 1, so only one
                // holder per key at a time.
                localWrapper = new SemaphoreSlimCounterWrapper(key,
                                                               1,
                                                               1);
                _locks.TryAdd(key,
                              localWrapper);
            }

            // The count is raised when the handle is handed out, not when the lock is taken. It
            // therefore covers both waiters and holders.
            localWrapper.AddUser();
        }

        return new KeyedSemaphoreSlim(localWrapper);
    }

    public static KeyedSemaphoreSlim GetOrCreate(Guid key)
    {
        return GetOrCreate(key.ToString());
    }

    public static List<KeyedSemaphoreSlim> GetOrCreate(IEnumerable<Guid> keys)
    {
        return GetOrCreate(keys.Select(p => p.ToString()));
    }

    /// <summary>
    /// All keys are resolved under a single hold of the lock. A repeated key, as in ["a","a"],
    /// yields two handles on the same wrapper and raises its count to 2.
    /// </summary>
    public static List<KeyedSemaphoreSlim> GetOrCreate(IEnumerable<string> keys)
    {
        var result = new List<KeyedSemaphoreSlim>();
        using (_cacheLock.EnterScope())
        {
            foreach (var key in keys)
            {
                if (!_locks.TryGetValue(key,
                                        out var localWrapper))
                {
                    localWrapper = new SemaphoreSlimCounterWrapper(key,
                                                                   1,
                                                                   1);
                    _locks.TryAdd(key,
                                  localWrapper);
                }

                localWrapper.AddUser();
                result.Add(new KeyedSemaphoreSlim(localWrapper));
            }
        }

        return result;
    }

    public async Task<IDisposable> LockAsync(CancellationToken ct = default)
    {
        // Calling this on `Empty` throws here.
        ArgumentNullException.ThrowIfNull(_wrapper);

        await _wrapper.WaitAsync(ct)
                      .ConfigureAwait(false);
        return this;
    }

    /// <summary>
    /// For `Empty`, returns the do-nothing disposable instead of throwing.
    /// </summary>
    public Task<IDisposable> LockNullableAsync(CancellationToken ct = default)
    {
        if (_wrapper is null)
        {
            return Task.FromResult(Disposable.Empty);
        }

        return LockAsync(ct);
    }

    /// <summary>
    /// Example with two users of "x": the count goes 1 and then 2. The first `Dispose` leaves 1 and
    /// the entry stays. The second leaves 0 and the entry is removed, so a later `GetOrCreate("x")`
    /// builds a new wrapper.
    /// </summary>
    public void Dispose()
    {
        using (_cacheLock.EnterScope())
        {
            try
            {
                // Releases the slot and lowers the user count. Any exception from that is
                // swallowed.
                _wrapper!.Dispose();
            }
            catch
            {
                // ignored
            }

            // The entry is removed only when the pooled wrapper for this key has no users left,
            // checked while the lock is still held.
            if (_locks.TryGetValue(_wrapper!.Key,
                                   out var localWrapper) && localWrapper.IsNotUsed)
            {
                _locks.TryRemove(_wrapper.Key,
                                 out _);
            }
        }
    }
}
