/*
 * Converts a Matrix4x4 to and from a flat JSON array of sixteen floats. Write emits the elements
 * row by row through the matrix's row-column indexer, and Read takes them in that same order and
 * passes them to the sixteen-argument constructor, so both methods depend on the same ordering.
 */
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Serialization;

/// <summary>
/// Writes a matrix as an array of its 16 numbers, row by row (M11, M12, ... M44).
/// </summary>
internal class Matrix4x4JsonConverter : JsonConverter<Matrix4x4>
{
    public override Matrix4x4 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartArray)
            throw new JsonException("Expected an array of 16 numbers.");
        Span<float> values = stackalloc float[16];
        var count = 0;
        // The loop ends at the closing bracket. The check that comes before each store stops a
        // seventeenth number from overrunning the span.
        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
        {
            if (count == 16)
                throw new JsonException("Expected an array of 16 numbers.");
            values[count++] = reader.GetSingle();
        }
        // A short array fails here, for example one that holds nine numbers.
        if (count != 16)
            throw new JsonException("Expected an array of 16 numbers.");
        // The constructor takes its arguments row by row, so values[0] to values[3] become M11 to
        // M14, which matches the order Write uses.
        return new Matrix4x4(values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7],
            values[8], values[9], values[10], values[11], values[12], values[13], values[14], values[15]);
    }

    public override void Write(Utf8JsonWriter writer, Matrix4x4 value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        for (var row = 0; row < 4; row++)
            for (var column = 0; column < 4; column++)
                writer.WriteNumberValue(value[row, column]);
        writer.WriteEndArray();
    }
}
