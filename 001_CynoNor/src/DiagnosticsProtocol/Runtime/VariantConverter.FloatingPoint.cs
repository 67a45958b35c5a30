using System.Globalization;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CynoNor.DiagnosticsProtocol.Runtime
{
    internal partial class VariantConverter
    {
        /// <summary>
        /// NaN and the infinities have no JSON number form: they travel as the strings "NaN",
        /// "Infinity" and "-Infinity". Null for every finite value, which stays a JSON number.
        /// </summary>
        private static JsonNode? TryBinaryFloatingPointAsStringJson<T>(T value) where T : IBinaryFloatingPointIeee754<T> =>
            T.IsFinite(value) ? null : JsonValue.Create(value.ToString(null, CultureInfo.InvariantCulture));

        /// <summary>
        /// Reads back what AsVariant wrote: a JSON number, or one of the strings above.
        /// </summary>
        private static T AsBinaryFloatingPoint<T>(JsonNode json) where T : IBinaryFloatingPointIeee754<T> =>
            json.GetValueKind() == JsonValueKind.String
                ? T.Parse(json.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture)
                : json.GetValue<T>();
    }
}
