// Stand-in for UniTask (Cysharp.Threading.Tasks), whose package is Unity-only source: UniTask<T>
// is a task-like type that an async method returns and a caller awaits, run by .NET's own task
// builder.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Each builder step goes on to .NET's AsyncTaskMethodBuilder&lt;T&gt;, so the result lives in
    /// an ordinary Task&lt;T&gt;.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> task;

        public UniTask(Task<T> task)
        {
            this.task = task;
        }

        /// <summary>
        /// A default UniTask&lt;T&gt; holds no task, so awaiting it throws here, unlike UniTask,
        /// where it completes with default(T).
        /// </summary>
        public TaskAwaiter<T> GetAwaiter()
        {
            return task.GetAwaiter();
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> builder;

        public static AsyncUniTaskMethodBuilder<T> Create()
        {
            return new AsyncUniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };
        }

        public UniTask<T> Task => new UniTask<T>(builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            builder.Start(ref stateMachine);
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        public void SetResult(T result)
        {
            builder.SetResult(result);
        }

        public void SetException(Exception exception)
        {
            builder.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }
}
