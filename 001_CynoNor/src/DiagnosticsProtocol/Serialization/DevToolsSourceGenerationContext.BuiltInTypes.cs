#pragma warning disable 618

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using global::CynoNor.DiagnosticsProtocol.Target;
    using global::CynoNor.DiagnosticsProtocol.Runtime;
    using global::CynoNor.DiagnosticsProtocol.Visual;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Numerics;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Json;
    using global::System.Text.Json.Nodes;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    using global::CynoNor.DiagnosticsProtocol.Tree;
    using global::CynoNor.DiagnosticsProtocol.Application;
    using global::CynoNor.DiagnosticsProtocol.Profiler;
    using global::CynoNor.DiagnosticsProtocol.Debugger;
    using global::CynoNor.DiagnosticsProtocol.Composition;
    using global::CynoNor.DiagnosticsProtocol.IDE;

    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes a matrix as an object with two members: the IsIdentity flag and the translation
        /// row (M41, M42, M43 as a Vector3). For example, Matrix4x4.Identity writes IsIdentity as
        /// true, and its translation is the zero vector. The other matrix cells are not written, so
        /// a reader of this output cannot rebuild the full matrix.
        /// </summary>
        private void Matrix4x4SerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Numerics.Matrix4x4 value)
        {
            writer.WriteStartObject();
            writer.WriteBoolean(PropName_IsIdentity, value.IsIdentity);
            // The property name must be written before the nested object, because
            // Vector3SerializeHandler starts its own object and writes no name for it.
            writer.WritePropertyName(PropName_Translation);
            Vector3SerializeHandler(writer, value.Translation);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Numerics.Vector3> Vector3
        {
            // The ??= caches the first lookup in _Vector3, so later reads skip the options lookup.
            // The cast is needed because GetTypeInfo returns the untyped JsonTypeInfo base.
            get => _Vector3 ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Numerics.Vector3>)Options.GetTypeInfo(typeof(global::System.Numerics.Vector3));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Numerics.Vector3> Create_Vector3(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When the helper returns true, its metadata is used as-is and the field-based
            // metadata below is skipped. Either way, the result still gets OriginatingResolver set
            // below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Numerics.Vector3>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Numerics.Vector3> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::System.Numerics.Vector3> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::System.Numerics.Vector3>
                {
                    // Vector3 is a struct, so deserialization starts from a zeroed value (0,0,0)
                    // and the X, Y and Z setters fill it in. No parameterized constructor is used,
                    // so the constructor-parameter initializer stays null.
                    ObjectCreator = () => default,
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => Vector3PropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = Vector3SerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::System.Numerics.Vector3>(options, objectInfo);
                // A null NumberHandling sets no type-level override, so the number handling
                // configured on the options applies to X, Y and Z.
                jsonTypeInfo.NumberHandling = null;
            }
            // This is set on both paths, so metadata supplied by the runtime-converter helper is
            // attributed to this context as well.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds one property entry for each of Vector3's three public float fields. The array
        /// size of 3 must match the number of entries filled in, and the index order (X, Y, Z) is
        /// the order the metadata lists them.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] Vector3PropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<float>
            {
                // IsProperty is false because X, Y and Z are public fields on Vector3, not
                // properties.
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::System.Numerics.Vector3),
                Converter = null,
                Getter = static obj => ((global::System.Numerics.Vector3)obj).X,
                Setter = static (obj, value) => Unsafe.Unbox<global::System.Numerics.Vector3>(obj).X = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "X",
                JsonPropertyName = null
            };
            // Passing options lets the float converter and the naming settings be resolved against
            // the same configuration as the owning type.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<float>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<float>
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::System.Numerics.Vector3),
                Converter = null,
                Getter = static obj => ((global::System.Numerics.Vector3)obj).Y,
                Setter = static (obj, value) => Unsafe.Unbox<global::System.Numerics.Vector3>(obj).Y = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Y",
                JsonPropertyName = null
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<float>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<float>
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::System.Numerics.Vector3),
                Converter = null,
                Getter = static obj => ((global::System.Numerics.Vector3)obj).Z,
                Setter = static (obj, value) => Unsafe.Unbox<global::System.Numerics.Vector3>(obj).Z = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Z",
                JsonPropertyName = null
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<float>(options, info2);

            return properties;
        }

        /// <summary>
        /// This handler opens and closes an object around a Vector3 and writes no members in
        /// between. The Matrix4x4 handler above calls it for its Translation member.
        /// </summary>
        private void Vector3SerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Numerics.Vector3 value)
        {
            writer.WriteStartObject();
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonArray> JsonArray
        {
            // Cached in _JsonArray after the first lookup, in the same pattern as the other
            // properties.
            get => _JsonArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonArray>)Options.GetTypeInfo(typeof(global::System.Text.Json.Nodes.JsonArray));
        }

        /// <summary>
        /// JsonArray gets value metadata built around the library's JsonArrayConverter, which reads
        /// and writes the whole array itself. No per-property metadata is involved.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonArray> Create_JsonArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Text.Json.Nodes.JsonArray>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonArray> jsonTypeInfo))
            {
                // CreateValueInfo ties the converter to the options, so settings such as
                // indentation and encoding come from that configuration.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.Text.Json.Nodes.JsonArray>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.JsonArrayConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonNode> JsonNode
        {
            get => _JsonNode ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonNode>)Options.GetTypeInfo(typeof(global::System.Text.Json.Nodes.JsonNode));
        }

        /// <summary>
        /// JsonNode is handled by the library's node converter. Reading yields a JsonObject,
        /// JsonArray or JsonValue according to the JSON token found.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonNode> Create_JsonNode(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Text.Json.Nodes.JsonNode>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonNode> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.Text.Json.Nodes.JsonNode>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.JsonNodeConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan> TimeSpan
        {
            // Cached after the first lookup.
            get => _TimeSpan ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan>)Options.GetTypeInfo(typeof(global::System.TimeSpan));
        }

        /// <summary>
        /// TimeSpan uses the built-in converter, which writes a string in the invariant constant
        /// format. For example, 90 seconds becomes "00:01:30".
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan> Create_TimeSpan(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.TimeSpan>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.TimeSpan>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.TimeSpanConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan?> NullableTimeSpan
        {
            get => _NullableTimeSpan ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan?>)Options.GetTypeInfo(typeof(global::System.TimeSpan?));
        }

        /// <summary>
        /// A nullable TimeSpan wraps the TimeSpan converter that the options resolve. A null value
        /// is written as JSON null, and JSON null reads back as null.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan?> Create_NullableTimeSpan(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.TimeSpan?>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan?> jsonTypeInfo))
            {
                // GetNullableConverter resolves the underlying TimeSpan converter through the
                // options, so a TimeSpan converter registered on the options is also used inside
                // the nullable wrapper.
                global::System.Text.Json.Serialization.JsonConverter converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<global::System.TimeSpan>(options);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.TimeSpan?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Version> Version
        {
            get => _Version ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Version>)Options.GetTypeInfo(typeof(global::System.Version));
        }

        /// <summary>
        /// Version is written and read as a single JSON string by the library's VersionConverter,
        /// not as an object with separate components.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Version> Create_Version(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Version>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Version> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.Version>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.VersionConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Int32
        {
            // Cached after the first lookup. The int metadata here is also what int-typed members
            // elsewhere resolve through the options.
            get => _Int32 ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>)Options.GetTypeInfo(typeof(int));
        }

        /// <summary>
        /// Int32 uses the built-in converter. JSON numbers outside the int range fail to read, and
        /// string-encoded numbers are accepted only if the options' number handling allows them.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Create_Int32(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<int>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<int>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int32Converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?> NullableInt32
        {
            get => _NullableInt32 ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?>)Options.GetTypeInfo(typeof(int?));
        }

        /// <summary>
        /// Built the same way as the nullable TimeSpan: the int converter from the options is
        /// wrapped so that JSON null maps to a null int?.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?> Create_NullableInt32(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<int?>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<int>(options);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<int?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> Int64
        {
            get => _Int64 ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long>)Options.GetTypeInfo(typeof(long));
        }

        /// <summary>
        /// Int64 uses the built-in long converter. The range check and number-handling rules match
        /// Int32, with 64-bit limits.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> Create_Int64(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<long>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<long>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int64Converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long?> NullableInt64
        {
            get => _NullableInt64 ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long?>)Options.GetTypeInfo(typeof(long?));
        }

        /// <summary>
        /// Nullable long wraps the long converter that the options resolve, so JSON null maps to a
        /// null long?.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long?> Create_NullableInt64(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<long?>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long?> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<long>(options);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<long?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> String
        {
            // Cached in _String after the first lookup through the options, like the other
            // properties.
            get => _String ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>)Options.GetTypeInfo(typeof(string));
        }

    }
}
