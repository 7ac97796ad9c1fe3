// Stand-in for the WinRT namespace Windows.Foundation (not available under Mono): the event
// handler delegate and the async action with progress that the program uses, built on Task.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public delegate void AsyncActionProgressHandler<TProgress>(IAsyncActionWithProgress<TProgress> asyncInfo, TProgress progressInfo);

    /// <summary>
    /// An action running in the background that reports progress; awaitable through GetAwaiter.
    /// </summary>
    public interface IAsyncActionWithProgress<TProgress>
    {
        AsyncActionProgressHandler<TProgress> Progress { get; set; }

        TaskAwaiter GetAwaiter();
    }

    internal sealed class AsyncActionWithProgress<TProgress> : IAsyncActionWithProgress<TProgress>
    {
        private readonly Task task;

        public AsyncActionProgressHandler<TProgress> Progress { get; set; }

        /// <summary>
        /// Starts work on the thread pool; work reports progress through the action it is given,
        /// which calls the handler set at that moment (if any).
        /// </summary>
        internal AsyncActionWithProgress(Action<Action<TProgress>> work)
        {
            task = Task.Run(() => work(p => Progress?.Invoke(this, p)));
        }

        public TaskAwaiter GetAwaiter()
        {
            return task.GetAwaiter();
        }
    }
}
