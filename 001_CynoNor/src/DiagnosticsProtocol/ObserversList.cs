/*
 * Groups `IObserver<T>` subscribers by a parameter object. The outer list holds one inner list per
 * group that currently has observers, and each inner list is the `IObservable<T>` returned by
 * `Get`. Subscribing links the group into the outer list when its first observer arrives, and
 * disposing the returned handle unlinks the group once it empties. `CompleteWhere` ends matching
 * groups with `OnCompleted` or `OnError` and removes them. One lock guards every change, and the
 * virtual hooks run while it is held, so subclasses can start or stop work as groups and
 * subscribers come and go.
 */
using System;
using System.Collections.Generic;

namespace CynoNor.DiagnosticsProtocol;

internal class ObserversList<T, TParam> : LinkedList<ObserversList<T, TParam>.ObserversListPerParam>
    where TParam : class
{
    /// <summary>
    /// Builds a new group on each call, even for an equal param, so observers share a group only by
    /// subscribing to the same returned observable.
    /// </summary>
    public IObservable<T> Get(TParam param)
    {
        return new ObserversListPerParam(this, param);
    }

    public void CompleteWhere(Func<TParam, bool>? predicate, Exception? error = null)
    {
        // Matches are collected first because removing entries while enumerating the outer
        // `LinkedList` would throw.
        HashSet<ObserversListPerParam> toComplete = new HashSet<ObserversListPerParam>();

        lock (_lock)
        {
            foreach (var entry in this)
            {
                if (predicate == null || predicate(entry.Param))
                {
                    toComplete.Add(entry);
                }
            }

            foreach (var entry in toComplete)
            {
                // Observers are copied before notifying, so an observer that disposes its
                // subscription inside `OnCompleted` or `OnError` (the lock is reentrant) does not
                // alter the list being enumerated.
                foreach (var observer in new List<IObserver<T>>(entry))
                {
                    if (error != null)
                    {
                        observer.OnError(error);
                    }
                    else
                    {
                        observer.OnCompleted();
                    }
                }

                entry.Clear();
                Remove(entry);
            }
        }

        if (Count == 0)
        {
            OnLastUnsubscribed();
        }
    }

    public void CompleteAll()
    {
        CompleteWhere(null);
    }

    public void OnErrorAll(Exception ex)
    {
        CompleteWhere(null, ex);
    }

    protected virtual void OnSubscribed(ObserversListPerParam param)
    {
    }

    protected virtual void OnUnsubscribed(ObserversListPerParam param)
    {
    }

    protected virtual void OnFirstSubscribed()
    {
    }

    protected virtual void OnLastUnsubscribed()
    {
    }

    public sealed class ObserversListPerParam : LinkedList<IObserver<T>>, IObservable<T>
    {
        private ObserversList<T, TParam> _parent;
        private TParam _param;

        public ObserversListPerParam(ObserversList<T, TParam> parent, TParam param)
        {
            _parent = parent;
            _param = param;
        }

        public TParam Param
        {
            get
            {
                return _param;
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (_parent._lock)
            {
                // The hook order is: `OnFirstSubscribed` when the outer list is empty, then
                // `OnSubscribed` when this group gains its first observer, then the observer is
                // stored.
                if (_parent.Count == 0)
                {
                    _parent.OnFirstSubscribed();
                }

                if (Count == 0)
                {
                    _parent.AddLast(this);
                    _parent.OnSubscribed(this);
                }

                AddLast(observer);
            }

            return Disposable.Create(() =>
            {
                lock (_parent._lock)
                {
                    Remove(observer);

                    if (Count == 0)
                    {
                        _parent.Remove(this);
                        _parent.OnUnsubscribed(this);
                    }

                    if (_parent.Count == 0)
                    {
                        _parent.OnLastUnsubscribed();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Shared by the outer list and all its groups, so group membership and observer lists change
    /// atomically together.
    /// </summary>
    private readonly object _lock = new();
}
