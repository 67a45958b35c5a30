/*
 * Supplies one shared observable that never emits. Subscribing ignores the observer and returns an
 * empty disposable.
 */
using System;

namespace CynoNor.DiagnosticsSupport;

internal static class Observable
{
    public static IObservable<T> Empty<T>() => EmptyObservable<T>.Instance;

    private class EmptyObservable<T> : IObservable<T>
    {
        public static EmptyObservable<T> Instance { get; } = new();

        public IDisposable Subscribe(IObserver<T> observer) => DiagnosticsProtocol.Disposable.Empty;
    }
}
