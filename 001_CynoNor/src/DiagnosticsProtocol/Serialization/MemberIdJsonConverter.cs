using System.Text.Json;
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Serialization;

/// <summary>
/// Writes a MemberId as a bare JSON string and also lets it serve as a dictionary key.
/// </summary>
public class MemberIdJsonConverter : JsonConverter<MemberId>
{
    public override MemberId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Assumes the token is a string; any other token type makes GetString throw.
        var name = reader.GetString()!;
        // Names beginning with "On" get false for the second constructor argument, and every other
        // name gets true, e.g. "OnClick" gives false and "Width" gives true.
        var onType = !name.AsSpan().StartsWith("On");
        return new MemberId(name, onType);
    }

    public override void Write(Utf8JsonWriter writer, MemberId value, JsonSerializerOptions options)
    {
        // Only the name is written, and Read derives the flag again from that name, so the flag
        // itself never appears in the JSON.
        writer.WriteStringValue(value.Name.Name);
    }

    /// <summary>
    /// Property-name form reuses the value form, so keys and values share one string format.
    /// </summary>
    public override MemberId ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        Read(ref reader, typeToConvert, options);

    public override void WriteAsPropertyName(Utf8JsonWriter writer, MemberId value, JsonSerializerOptions options) => Write(writer, value, options);
}
