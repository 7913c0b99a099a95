/*
 * Blocks the caller until an async delegate finishes. Each overload starts the delegate through
 * one shared TaskFactory and then waits on the unwrapped task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Orders.Helpers
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// TaskScheduler.Default starts each delegate on a pool thread with no synchronization
        /// context, so its awaits do not need the blocked caller's thread to resume.
        /// </summary>
        private static readonly TaskFactory _taskFactory = new
        TaskFactory(CancellationToken.None,
        TaskCreationOptions.None,
        TaskContinuationOptions.None,
        TaskScheduler.Default);

        /// <summary>
        /// StartNew returns a task of a task, and Unwrap exposes the inner one. GetResult then
        /// rethrows that task's exception directly instead of wrapping it in an AggregateException.
        /// </summary>
        public static void RunSync(Func<Task> task)
        => _taskFactory
            .StartNew(task)
            .Unwrap()
            .GetAwaiter()
            .GetResult();

        /// <summary>
        /// The lambda captures param, so the delegate still receives it when it runs on the pool
        /// thread.
        /// </summary>
        public static void RunSync<TParam>(Func<TParam, Task> task, TParam param)
        => _taskFactory
            .StartNew(async () => await task(param))
            .Unwrap()
            .GetAwaiter()
            .GetResult();

        public static void RunSync<TParam1, TParam2>(Func<TParam1, TParam2, Task> task, TParam1 param1, TParam2 param2)
        => _taskFactory
            .StartNew(async () => await task(param1, param2))
            .Unwrap()
            .GetAwaiter()
            .GetResult();

        public static TResult RunSync<TResult>(Func<Task<TResult>> task)
            => _taskFactory
            .StartNew(task)
            .Unwrap()
            .GetAwaiter()
            .GetResult();
    }
}
