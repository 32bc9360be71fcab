/*
 * Tests the task helpers and the locks. FireForget and Forget must run tasks without leaving
 * faults unobserved. The SemaphoreSlim LockAsync extension must free its slot on dispose.
 * KeyedSemaphoreSlim must let one holder at a time in per key and leave other keys free. Its entry
 * must leave SemaphorePoolStore once no holder or waiter is left.
 */
using Elladex.Core.Semaphore;
using Elladex.Core.Tasks;

namespace Core.Tests;

public class ConcurrencyTests
{
    /// <summary>
    /// The keyed pool is static and shared, so fresh GUID keys keep tests from colliding.
    /// </summary>
    private static string NewKey() => Guid.NewGuid().ToString();

    [Fact]
    public async Task FireForget_runs_tasks_and_swallows_faults()
    {
        var ran = new TaskCompletionSource();
        // One task completes `ran` and the other is already faulted; the call must return without
        // throwing and still run the good task.
        Elladex.Core.Tasks.TaskExtensions.FireForget(Task.Run(ran.SetResult), Task.FromException(new Exception("fault")));
        await ran.Task.WaitAsync(TimeSpan.FromSeconds(10));

        var unobserved = false;
        // The flag is set only for the exception raised in ForgetFaulted, and `|=` keeps it true
        // once set.
        EventHandler<UnobservedTaskExceptionEventArgs> handler = (_, e) => unobserved |= e.Exception.InnerException?.Message == "forgotten";
        TaskScheduler.UnobservedTaskException += handler;
        try
        {
            // The faulted task is created in a separate method so this frame holds no reference to
            // it, letting the collector finalize it.
            ForgetFaulted();
            GC.Collect();
            // Finalizing the task is what would raise UnobservedTaskException; without this wait
            // the assertion would prove nothing.
            GC.WaitForPendingFinalizers();
            Assert.False(unobserved);
        }
        finally
        {
            // The event is static, so the handler is removed to keep it from affecting other
            // tests.
            TaskScheduler.UnobservedTaskException -= handler;
        }
    }

    private static void ForgetFaulted() => Task.FromException(new Exception("forgotten")).Forget();

    [Fact]
    public async Task SemaphoreSlim_LockAsync_releases_at_end_of_block()
    {
        var semaphore = new SemaphoreSlim(1, 1);
        using (await semaphore.LockAsync())
        {
            // The semaphore's single slot is taken inside the block; disposing the returned handle
            // brings the count back to 1.
            Assert.Equal(0, semaphore.CurrentCount);
        }

        Assert.Equal(1, semaphore.CurrentCount);
    }

    [Fact]
    public async Task Keyed_lock_holds_one_key_and_leaves_others()
    {
        string key = NewKey();
        IDisposable first = await KeyedSemaphoreSlim.LockAsync(key);
        // This second request for the same key is not awaited, so it must stay pending while
        // `first` is held.
        Task<IDisposable> second = KeyedSemaphoreSlim.LockAsync(key);
        Assert.False(second.IsCompleted);

        // A different key is acquired at once; if keys shared one semaphore this await would never
        // finish.
        using (await KeyedSemaphoreSlim.LockAsync(NewKey()))
        {
        }

        first.Dispose();
        (await second).Dispose();
        // The entry leaves the pool only after the last user, the queued waiter, has released.
        Assert.False(SemaphorePoolStore.Instance.ContainsKey(key));

        IDisposable holder = await KeyedSemaphoreSlim.LockAsync(key);
        // The handle from GetOrCreate keeps the pooled entry alive, so `third` reuses the same
        // semaphore and `late` must queue behind it.
        KeyedSemaphoreSlim taken = KeyedSemaphoreSlim.GetOrCreate(key);
        holder.Dispose();
        IDisposable third = await KeyedSemaphoreSlim.LockAsync(key);
        Task<IDisposable> late = taken.LockAsync();
        Assert.False(late.IsCompleted);
        third.Dispose();
        (await late).Dispose();
        // Releasing `late` is enough to empty the pool, so the reference held by `taken` ends with
        // its lock.
        Assert.False(SemaphorePoolStore.Instance.ContainsKey(key));
    }

    [Fact]
    public async Task Keyed_lock_on_several_keys_and_guids()
    {
        Guid a = Guid.NewGuid();
        Guid b = Guid.NewGuid();
        // One keyed lock is created per GUID, keyed by the GUID's string form, as the ContainsKey
        // checks below show.
        List<KeyedSemaphoreSlim> locks = KeyedSemaphoreSlim.GetOrCreate([a, b]);
        foreach (KeyedSemaphoreSlim keyed in locks)
        {
            await keyed.LockAsync();
        }

        Task<IDisposable> waiting = KeyedSemaphoreSlim.GetOrCreate(b).LockAsync();
        Assert.False(waiting.IsCompleted);
        // Disposing each KeyedSemaphoreSlim itself releases its hold, which lets the waiter on `b`
        // proceed.
        locks.ForEach(l => l.Dispose());
        (await waiting).Dispose();
        Assert.False(SemaphorePoolStore.Instance.ContainsKey(a.ToString()));
        Assert.False(SemaphorePoolStore.Instance.ContainsKey(b.ToString()));
    }

    [Fact]
    public async Task Cancelled_keyed_wait_throws_and_key_still_leaves_pool()
    {
        string key = NewKey();
        IDisposable held = await KeyedSemaphoreSlim.LockAsync(key);
        using var cts = new CancellationTokenSource();
        // The waiter queues behind `held` and is then cancelled; ThrowsAnyAsync also accepts the
        // derived TaskCanceledException.
        Task<IDisposable> waiting = KeyedSemaphoreSlim.LockAsync(key, cts.Token);
        await cts.CancelAsync();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => waiting);

        held.Dispose();
        // The cancelled waiter does not keep the key registered once the holder releases.
        Assert.False(SemaphorePoolStore.Instance.ContainsKey(key));
        // Locking again re-creates the entry, which exists only while it is held.
        using (await KeyedSemaphoreSlim.LockAsync(key))
        {
            Assert.True(SemaphorePoolStore.Instance.ContainsKey(key));
        }
    }

    [Fact]
    public async Task Empty_keyed_lock_locks_nothing()
    {
        // Empty hands back the shared Disposable.Empty instance, so nothing is acquired or
        // released.
        Assert.Same(Disposable.Empty, await KeyedSemaphoreSlim.Empty.LockNullableAsync());
    }
}
