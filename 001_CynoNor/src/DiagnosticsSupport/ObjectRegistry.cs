/*
 * Assigns integer-derived keys to objects and maps both ways: a shared base counter hands out
 * numbers, each registry turns them into its own key type through keyMapper, and two dictionaries
 * keep value-to-key and key-to-value in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace CynoNor.DiagnosticsSupport;

internal abstract class ObjectRegistry
{
    /// <summary>
    /// Shared by every generic registry; the first number issued is 1001, and Clear never resets
    /// it.
    /// </summary>
    private static int s_lastId = 1000;
    public abstract void Clear();

    protected int GetNextIntegerId()
    {
        return Interlocked.Increment(ref s_lastId);
    }
}

internal class ObjectRegistry<TKey, TValue> : ObjectRegistry
    where TKey : unmanaged
    where TValue : class
{
    private readonly Dictionary<TValue, TKey> _ids;
    private readonly Dictionary<TKey, TValue> _values;
    private readonly Func<int, TKey> _keyMapper;

    public ObjectRegistry(Func<int, TKey> keyMapper)
    {
        _keyMapper = keyMapper;
        _ids = new Dictionary<TValue, TKey>();
        _values = new Dictionary<TKey, TValue>();
    }

    /// <summary>
    /// A duplicate key or value makes Dictionary.Add throw.
    /// </summary>
    public void Preset(TKey key, TValue value)
    {
        _ids.Add(value, key);
        _values.Add(key, value);
    }
    
    public virtual TKey GetOrCreateKey(TValue value)
    {
        if (_ids.TryGetValue(value, out var id)) return id;

        // Mapped keys must not collide with preset keys, or _values.Add throws.
        id = _keyMapper(GetNextIntegerId());
        _values.Add(id, value);
        _ids.Add(value, id);

        return id;
    }

    public virtual bool TryGet(TKey key, [MaybeNullWhen(false)] out TValue value) => _values.TryGetValue(key, out value);

    public override void Clear()
    {
        _values.Clear();
        _ids.Clear();
    }
}
