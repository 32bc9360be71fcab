/*
 * Starts tasks without awaiting them, observing their exceptions so they are swallowed instead of
 * left unobserved.
 */
namespace Elladex.Core.Tasks;

public static class TaskExtensions
{
    public static void FireForget(params Task[] tasks)
    {
        // `WhenAll` combines the tasks, and `Task.Run` returns a proxy for that combined task,
        // which is then forgotten.
        Task.Run(() => Task.WhenAll(tasks)).Forget();
    }

    public static void FireForget(this IEnumerable<Task> tasks)
    {
        Task.Run(() => Task.WhenAll(tasks)).Forget();
    }

    public static void FireForget(this Task task)
    {
        Task.Run(() => task).Forget();
    }

    public static void Forget(this Task task)
    {
        // Only pending or faulted tasks get an awaiter. Tasks that already succeeded or were
        // canceled need nothing.
        if (!task.IsCompleted || task.IsFaulted)
        {
            _ = Awaited(task);
        }
        return;

        async Task Awaited(Task t)
        {
            try
            {
                await t;
            }
            catch
            {
                // ignored
            }
        }
    }
}
