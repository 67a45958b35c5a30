using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Serialization;

/// <summary>
/// Keeps MemberId compact on the wire: a bare number as a value, its decimal text as a dictionary
/// key.
/// </summary>
internal class MemberIdJsonConverter : JsonConverter<MemberId>
{
    public override MemberId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return new MemberId(reader.GetInt32()); // Read directly as an integer
    }

    public override void Write(Utf8JsonWriter writer, MemberId value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value.Value); // Write as a number, not an object
    }

    public override MemberId ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Property names are always strings in JSON, so the key is parsed back to an int; a
        // non-numeric key throws rather than yielding a default id.
        return new MemberId(int.Parse(reader.GetString())); // Parse the string directly as an int
    }

    public override void WriteAsPropertyName(Utf8JsonWriter writer, MemberId value, JsonSerializerOptions options)
    {
        writer.WritePropertyName(value.Value.ToString()); // Write the int directly as a string
    }
}
