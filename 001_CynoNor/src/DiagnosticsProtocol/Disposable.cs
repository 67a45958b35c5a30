/*
 * Provides `IDisposable` and `IAsyncDisposable` helpers: shared no-op singletons, plus wrappers
 * that run a caller-supplied delegate when disposed. `Create` and `CreateAsync` reject a null
 * delegate and wrap it. Each wrapper atomically swaps its delegate field to null, so repeated or
 * concurrent dispose calls run the delegate once and later calls do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CynoNor.DiagnosticsProtocol;

internal class Disposable
{
    /// <summary>
    /// Both properties return the same static instance on every access, so handing out a no-op
    /// disposable allocates nothing.
    /// </summary>
    public static IDisposable Empty => EmptyDisposable.s_instance;
    public static IAsyncDisposable EmptyAsync => EmptyAsyncDisposable.s_instance;

#pragma warning disable VSTHRD103 // We're no longer ignoring synchronously blocking methods.
#pragma warning disable VSTHRD110 // This is a Dispose method, we need to block synchronously
#pragma warning disable VSTHRD105 // Dispose is synchronous, we want to block synchronously
#pragma warning disable VSTHRD002 // We don't want to capture the sync-context and schedule any other work other than what we placed
#pragma warning disable VSTHRD003 // We don't want to capture the sync-context and schedule any other work other than what we placed
#pragma warning disable VSTHRD104 // We want that context to be discarded rather than rejoin the original context

    private sealed class EmptyDisposable : IDisposable
    {
        public static readonly EmptyDisposable s_instance = new EmptyDisposable();

        public void Dispose()
        {
        }
    }

    private sealed class EmptyAsyncDisposable : IAsyncDisposable
    {
        public static readonly EmptyAsyncDisposable s_instance = new EmptyAsyncDisposable();

        /// <summary>
        /// A default `ValueTask` is already completed, so awaiting it finishes synchronously.
        /// </summary>
        public ValueTask DisposeAsync() => default;
    }

    private sealed class AnonymousDisposable : IDisposable
    {
        /// <summary>
        /// Null means the delegate has already been taken by `Dispose`; `volatile` plus
        /// `Interlocked.Exchange` lets racing threads agree on which one takes it.
        /// </summary>
        private volatile Action? _dispose;

        public AnonymousDisposable(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            // Interlocked.Exchange here guarantees that the delegate will be invoked at most once.
            Interlocked.Exchange(ref _dispose, null)?.Invoke();
        }
    }

    private sealed class AsyncAnonymousDisposable : IAsyncDisposable
    {
        private volatile Func<ValueTask>? _dispose;

        public AsyncAnonymousDisposable(Func<ValueTask> dispose)
        {
            _dispose = dispose;
        }

        /// <summary>
        /// Once the field is null, the null-conditional yields null and `?? default` returns a
        /// completed `ValueTask`, so callers can always await the result.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            // Interlocked.Exchange here guarantees that the delegate will be invoked at most once.
            return Interlocked.Exchange(ref _dispose, null)?.Invoke() ?? default;
        }
    }

    /// <summary>
    /// Validates eagerly, so a null delegate fails here rather than silently doing nothing at
    /// dispose time.
    /// </summary>
    public static IDisposable Create(Action dispose)
    {
        if (dispose == null)
        {
            throw new ArgumentNullException(nameof(dispose));
        }

        return new AnonymousDisposable(dispose);
    }

    public static IAsyncDisposable CreateAsync(Func<ValueTask> dispose)
    {
        if (dispose == null)
        {
            throw new ArgumentNullException(nameof(dispose));
        }

        return new AsyncAnonymousDisposable(dispose);
    }

#pragma warning restore VSTHRD104
#pragma warning restore VSTHRD003
#pragma warning restore VSTHRD002
#pragma warning restore VSTHRD105
#pragma warning restore VSTHRD110
#pragma warning restore VSTHRD103
}
