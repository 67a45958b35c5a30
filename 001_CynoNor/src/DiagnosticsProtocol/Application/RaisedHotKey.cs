/*
 * Carries only the identifier string of one raised hot key.
 */
namespace CynoNor.DiagnosticsProtocol.Application
{
    internal record RaisedHotKey(string Identifier)
    {
    }
}
