/*
 * Maps an interface type to a routing target name by cutting everything up to the first '>' when a
 * '<' comes before it in the type's simple name, and caches each result per type so the string
 * work runs once per interface.
 */
using System;
using System.Collections.Generic;

namespace CynoNor.DiagnosticsProtocol.Protocol
{
    internal class AvaloniaTargetNameExtractor : CoreRPC.Routing.ITargetNameExtractor
    {
        private readonly Dictionary<Type, string> _cache = new();

        public string GetTargetName(Type interfaceType)
        {
            if (_cache.TryGetValue(interfaceType, out var cachedName))
                return cachedName;

            var rawName = interfaceType.Name;

            // strip a leading "<...>" part from the type name
            var open = rawName.IndexOf('<');
            var close = rawName.IndexOf('>');
            // For a name such as "A<B>C" the result is "C"; a name with no '<', or with its first
            // '>' before its first '<', is returned unchanged.
            var result = open >= 0 && close > open ? rawName.Substring(close + 1) : rawName;

            _cache[interfaceType] = result;
            return result;
        }
    }
}
