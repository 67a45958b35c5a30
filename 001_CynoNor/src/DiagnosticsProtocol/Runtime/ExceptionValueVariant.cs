/*
 * Wraps a remote exception as a value variant whose type lookup always returns null.
 */
namespace CynoNor.DiagnosticsProtocol.Runtime;

internal sealed record ExceptionValueVariant(RemoteException Exception) : ValueVariant
{
    public override TypeReference? TryGetType() => null;
}
