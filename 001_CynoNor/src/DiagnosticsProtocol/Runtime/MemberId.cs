/*
 * Wraps an integer member id, converts implicitly to and from int, and prints as the number.
 */
namespace CynoNor.DiagnosticsProtocol.Runtime;

internal record struct MemberId(int Value)
{
    public static implicit operator int(MemberId value) => value.Value;
    public static implicit operator MemberId(int value) => new MemberId(value);
    public override string ToString() => Value.ToString();
}
