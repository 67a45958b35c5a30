/*
 * Declares an empty abstract record serving as a base for derived records.
 */
namespace CynoNor.DiagnosticsProtocol.IDE
{
    internal abstract record ExternalToolEvent;
}
