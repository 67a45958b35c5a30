/*
 * Wraps a type reference as a value whose reported type is System.Type, not the referenced type.
 */
namespace CynoNor.DiagnosticsProtocol.Runtime;

internal sealed record TypeValueVariant(TypeReference TypeReference) : ValueVariant
{
    public override TypeReference TryGetType() => TypeId.FromWellKnownType(typeof(Type));
}
