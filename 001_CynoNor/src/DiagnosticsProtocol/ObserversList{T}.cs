/*
 * Keeps subscribed observers in a linked list guarded by a lock on the list itself, and runs hooks
 * when the count goes from zero to one and back to zero. Each notification is forwarded to a copy
 * of the list taken under the lock. The observers' callbacks then run outside the lock, so they
 * can subscribe or unsubscribe without breaking the loop.
 */
using System;
using System.Collections.Generic;

namespace CynoNor.DiagnosticsProtocol;

/// <summary>
/// A list of IObservers that are subscribed to an observable. Contains
/// logic for the subscription process that a simple list would not have.
/// </summary>
internal class ObserversList<T> : LinkedList<IObserver<T>>, IObservable<T>, IObserver<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        lock (this)
        {
            // Checking emptiness inside the same lock as the add means only one subscriber can see
            // the zero-to-one change.
            bool wasEmpty = Count == 0;

            AddLast(observer);

            if (wasEmpty)
            {
                OnFirstSubscribed();
            }
        }

        return Disposable.Create(() =>
        {
            lock (this)
            {
                // Remove drops only the first matching node, so an observer subscribed twice stays
                // until both handles are disposed.
                Remove(observer);

                if (Count == 0)
                {
                    OnLastUnsubscribed();
                }
            }
        });
    }

    protected virtual void OnFirstSubscribed()
    {
    }

    protected virtual void OnLastUnsubscribed()
    {
    }

    private IObserver<T>[] Snapshot()
    {
        lock (this)
        {
            IObserver<T>[] observers = new IObserver<T>[Count];
            CopyTo(observers, 0);
            return observers;
        }
    }

    public void OnNext(T value)
    {
        foreach (IObserver<T> observer in Snapshot())
        {
            observer.OnNext(value);
        }
    }

    public void OnError(Exception exception)
    {
        foreach (IObserver<T> observer in Snapshot())
        {
            observer.OnError(exception);
        }
    }

    public void OnCompleted()
    {
        foreach (IObserver<T> observer in Snapshot())
        {
            observer.OnCompleted();
        }

        // Clear runs after the loop and does not call OnLastUnsubscribed.
        Clear();
    }
}
