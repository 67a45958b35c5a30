/*
 * Maps RPC target names to handler objects. Register stores an implementation under the name the
 * extractor derives from the service type T and records T. GetTarget looks handlers up either by
 * that derived name or by a raw name. GetSupportedMembers lists each registered service's declared
 * method names under its target name.
 */
using System;
using System.Collections.Generic;
using CoreRPC.Routing;
using CynoNor.DiagnosticsProtocol.Protocol;

namespace CynoNor.DiagnosticsSupport.Protocol;

internal class DiagnosticsTargetSelector : ITargetSelector
{
    readonly Dictionary<string, object> _handlers;
    readonly HashSet<Type> _services;
    ITargetNameExtractor _nameExtractor;

    public DiagnosticsTargetSelector(ITargetNameExtractor nameExtractor)
    {
        this._nameExtractor = nameExtractor;
        _handlers = new();
        _services = new();
    }

    public DiagnosticsTargetSelector() : this(new AvaloniaTargetNameExtractor())
    {
    }

    public void Register<T, TVal>(TVal impl) where TVal : T
    {
        // Registering the same T again replaces the earlier handler, and the set keeps T only
        // once.
        _handlers[_nameExtractor.GetTargetName(typeof(T))] = impl;
        _services.Add(typeof(T));
    }

    public T GetTarget<T>(object callContext = null)
        => (T) _handlers[_nameExtractor.GetTargetName(typeof(T))];

    public object GetTarget(string target, object callContext)
    {
        // The name must match an extractor-derived key exactly, or the indexer throws.
        return _handlers[target];
    }

    public IReadOnlyDictionary<string, IReadOnlyList<string>> GetSupportedMembers()
    {
        var rv = new Dictionary<string, IReadOnlyList<string>>();
        foreach(var s in _services)
        {
            var members = new List<string>();
            foreach(var m in RpcClientContext.Instance.GetDeclaredMethods(s))
                members.Add(m.Name);
            rv.Add(_nameExtractor.GetTargetName(s), members);
        }
        return rv;
    }
}
