/*
 * Carries a required read-only dictionary of hot keys, keyed and valued by strings.
 */
using System.Collections.Generic;

namespace CynoNor.DiagnosticsProtocol.Application
{
    internal record HotKeyRegistration
    {
        public required IReadOnlyDictionary<string, string> HotKeys { get; init; }
    }
}
