/*
 * Assigns stable keys to objects without keeping those objects alive. A ConditionalWeakTable maps
 * each object to its boxed key, and a dictionary maps keys back to weak references. Together they
 * give lookups in both directions until the object is collected. New keys come from the base
 * counter through keyMapper.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace CynoNor.DiagnosticsSupport;

internal class ObjectRegistry<TValue> : ObjectRegistry<int, TValue>
    where TValue : class
{
    /// <summary>
    /// The base counter values are used as keys unchanged.
    /// </summary>
    public ObjectRegistry()
        : base(i => i)
    {
    }
}

internal sealed class WeakObjectRegistry<TKey, TValue> : ObjectRegistry
    where TKey : unmanaged
    where TValue : class
{
    /// <summary>
    /// An entry disappears along with its object, so a collected object has no key here.
    /// </summary>
    private readonly ConditionalWeakTable<object, StrongBox<TKey>> _nodes;
    /// <summary>
    /// Holds only weak references, so the registry does not keep values alive.
    /// </summary>
    private readonly Dictionary<TKey, WeakReference> _elements;
    private readonly Func<int, TKey> keyMapper;

    public WeakObjectRegistry(Func<int, TKey> keyMapper)
    {
        this.keyMapper = keyMapper;

        _nodes = new ConditionalWeakTable<object, StrongBox<TKey>>();
        _elements = new Dictionary<TKey, WeakReference>();
    }

    public bool TryGetKey(TValue? value, out TKey key)
    {
        if (_nodes.TryGetValue(value!, out StrongBox<TKey>? box))
        {
            key = box.Value;
            return true;
        }

        key = default;
        return false;
    }

    public TKey GetOrCreateKey(TValue value)
    {
        if (_nodes.TryGetValue(value, out StrongBox<TKey>? box))
            return box.Value;

        // GetValue runs the callback only when no entry exists, so an object gets at most one key.
        TKey id = _nodes.GetValue(
            value,
            createValueCallback: _ => new(keyMapper(GetNextIntegerId()))).Value;
        _elements[id] = new(value);
        return id;
    }

    public object Get(TKey key)
    {
        // Throws both for keys that were never issued and for objects already collected.
        if (!TryGet(key, out TValue? value))
            throw new InvalidOperationException("Unknown id. Object might have been garbage collected.");

        return value;
    }

    public bool TryGet(TKey key, [MaybeNullWhen(false)] out TValue value)
    {
        if (_elements.TryGetValue(key, out WeakReference? weakReference)
            && weakReference.Target is TValue instance)
        {
            value = instance;
            return true;
        }

        value = null;
        return false;
    }

    public override void Clear()
    {
        // Clears both directions together, so neither table keeps entries the other lacks.
        _nodes.Clear();
        _elements.Clear();
    }
}
