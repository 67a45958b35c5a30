/*
 * Provides the JSON serialization metadata that this context supplies for read-only lists of value
 * variants, tree nodes, value-store frames and strings, and for DateTime, nullable DateTime,
 * DateTimeOffset and Matrix4x4. Each public property caches a type info obtained from
 * Options.GetTypeInfo in a backing field. Each Create_ method either takes a type info built from
 * a custom converter registered on the options, or builds its own metadata and ties it to a
 * serialize handler. The list handlers write a JSON array and pass every element to the element
 * type's own handler or type info.
 */
#pragma warning disable CS0162, CS0219, IDE0060, SYSLIB1220, SYSLIB1223
#nullable enable annotations

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using System.Runtime.CompilerServices;
    using System.Diagnostics.CodeAnalysis;
    using CynoNor.DiagnosticsProtocol.Tree;
    using CynoNor.DiagnosticsProtocol.Visual;
    
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes a null list as JSON null and any other list as an array, even when it is empty
        /// (giving []). Each element goes through JsonSerializer with the ValueVariant type info
        /// rather than a direct handler call, so the converter or handler set on that type info
        /// decides its shape.
        /// </summary>
        private void IReadOnlyListValueVariantSerializeHandler(Utf8JsonWriter writer, IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>? value)
        {
            // The null check must come before WriteStartArray; otherwise a null list would produce
            // an unbalanced array or fail during enumeration.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();

            foreach (var item in value)
            {
                JsonSerializer.Serialize(writer, item, ValueVariant);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// The ??= assignment means Options.GetTypeInfo runs only while the backing field is null;
        /// later reads return the cached instance, and the cast assumes the options resolve this
        /// exact generic type.
        /// </summary>
        public JsonTypeInfo<IReadOnlyList<TreeNode>> IReadOnlyListTreeNode
        {
            get => _IReadOnlyListTreeNode ??= (JsonTypeInfo<IReadOnlyList<TreeNode>>)Options.GetTypeInfo(typeof(IReadOnlyList<TreeNode>));
        }

        /// <summary>
        /// If the options carry a custom converter for IReadOnlyList&lt;TreeNode&gt;, its type info
        /// is used unchanged; only otherwise is collection metadata built here with no object
        /// creator and IReadOnlyListTreeNodeSerializeHandler as the fast-path writer.
        /// </summary>
        private JsonTypeInfo<IReadOnlyList<TreeNode>> Create_IReadOnlyListTreeNode(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<IReadOnlyList<TreeNode>>(options, out JsonTypeInfo<IReadOnlyList<TreeNode>> jsonTypeInfo))
            {
                var collectionInfo = new JsonCollectionInfoValues<IReadOnlyList<TreeNode>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListTreeNodeSerializeHandler
                };

                // The second type argument tells the metadata service that the element type is
                // TreeNode, which it needs to resolve element metadata separately from the list
                // interface.
                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<IReadOnlyList<TreeNode>, global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>(options, collectionInfo);
                // A null NumberHandling sets no type-level number handling, so nothing extra is
                // applied at this level.
                jsonTypeInfo.NumberHandling = null;
            }

            // OriginatingResolver is set on both branches, so even a converter-based type info is
            // recorded as coming from this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Same null-then-array pattern as the value-variant list. Here each element is written by
        /// calling TreeNodeSerializeHandler directly, which skips a per-element type-info lookup; a
        /// list of two nodes gives [ {...}, {...} ].
        /// </summary>
        private void IReadOnlyListTreeNodeSerializeHandler(Utf8JsonWriter writer, IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();

            foreach (var item in value)
            {
                TreeNodeSerializeHandler(writer, item);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<IReadOnlyList<ValueStoreDiagnosticFrame>> IReadOnlyListValueStoreDiagnosticFrame
        {
            get => _IReadOnlyListValueStoreDiagnosticFrame ??= (JsonTypeInfo<IReadOnlyList<ValueStoreDiagnosticFrame>>)Options.GetTypeInfo(typeof(IReadOnlyList<ValueStoreDiagnosticFrame>));
        }

        private JsonTypeInfo<IReadOnlyList<ValueStoreDiagnosticFrame>> Create_IReadOnlyListValueStoreDiagnosticFrame(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<IReadOnlyList<ValueStoreDiagnosticFrame>>(options, out JsonTypeInfo<IReadOnlyList<ValueStoreDiagnosticFrame>> jsonTypeInfo))
            {
                var collectionInfo = new JsonCollectionInfoValues<IReadOnlyList<ValueStoreDiagnosticFrame>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListValueStoreDiagnosticFrameSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<IReadOnlyList<ValueStoreDiagnosticFrame>, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Writes frames with ValueStoreDiagnosticFrameSerializeHandler directly, in the list's
        /// enumeration order.
        /// </summary>
        private void IReadOnlyListValueStoreDiagnosticFrameSerializeHandler(Utf8JsonWriter writer, IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();

            foreach (var item in value)
            {
                ValueStoreDiagnosticFrameSerializeHandler(writer, item);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<IReadOnlyList<string>> IReadOnlyListString
        {
            get => _IReadOnlyListString ??= (JsonTypeInfo<IReadOnlyList<string>>)Options.GetTypeInfo(typeof(IReadOnlyList<string>));
        }

        /// <summary>
        /// Builds string-list metadata the same way as the other lists, using the string element
        /// type and IReadOnlyListStringSerializeHandler.
        /// </summary>
        private JsonTypeInfo<IReadOnlyList<string>> Create_IReadOnlyListString(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<IReadOnlyList<string>>(options, out JsonTypeInfo<IReadOnlyList<string>> jsonTypeInfo))
            {
                var collectionInfo = new JsonCollectionInfoValues<IReadOnlyList<string>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListStringSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<IReadOnlyList<string>, string>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// A null list becomes JSON null; a list such as ["a", "b"] is written element by element
        /// as string values.
        /// </summary>
        private void IReadOnlyListStringSerializeHandler(Utf8JsonWriter writer, IReadOnlyList<string>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();

            foreach (var item in value)
            {
                // Utf8JsonWriter writes a null string element as JSON null, so a list holding a
                // null entry yields [null] rather than failing.
                writer.WriteStringValue(item);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<DateTime> DateTime
        {
            get => _DateTime ??= (JsonTypeInfo<DateTime>)Options.GetTypeInfo(typeof(DateTime));
        }

        /// <summary>
        /// DateTime needs no custom handler; unless the options override it, the metadata wraps the
        /// built-in DateTimeConverter from JsonMetadataServices.
        /// </summary>
        private JsonTypeInfo<DateTime> Create_DateTime(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTime>(options, out JsonTypeInfo<DateTime> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTime>(options, JsonMetadataServices.DateTimeConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<DateTime?> NullableDateTime
        {
            get => _NullableDateTime ??= (JsonTypeInfo<DateTime?>)Options.GetTypeInfo(typeof(DateTime?));
        }

        /// <summary>
        /// Nullable DateTime gets its own type info, separate from the DateTime one, because a
        /// DateTime? value can be absent.
        /// </summary>
        private JsonTypeInfo<DateTime?> Create_NullableDateTime(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTime?>(options, out JsonTypeInfo<DateTime?> jsonTypeInfo))
            {
                // GetNullableConverter builds on the DateTime converter resolved from these
                // options, so a null value is written as JSON null and a non-null value is
                // formatted by the underlying DateTime converter.
                JsonConverter converter = JsonMetadataServices.GetNullableConverter<DateTime>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTime?>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<DateTimeOffset> DateTimeOffset
        {
            get => _DateTimeOffset ??= (JsonTypeInfo<DateTimeOffset>)Options.GetTypeInfo(typeof(DateTimeOffset));
        }

        /// <summary>
        /// DateTimeOffset uses the built-in DateTimeOffsetConverter in the same way as DateTime,
        /// which keeps the offset part in the written value.
        /// </summary>
        private JsonTypeInfo<DateTimeOffset> Create_DateTimeOffset(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTimeOffset>(options, out JsonTypeInfo<DateTimeOffset> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTimeOffset>(options, JsonMetadataServices.DateTimeOffsetConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<global::System.Numerics.Matrix4x4> Matrix4x4
        {
            get => _Matrix4x4 ??= (JsonTypeInfo<global::System.Numerics.Matrix4x4>)Options.GetTypeInfo(typeof(global::System.Numerics.Matrix4x4));
        }

        /// <summary>
        /// Matrix4x4 is described as an object rather than a value, so its metadata lists
        /// properties and a serialize handler instead of a single converter.
        /// </summary>
        private JsonTypeInfo<global::System.Numerics.Matrix4x4> Create_Matrix4x4(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Numerics.Matrix4x4>(options, out JsonTypeInfo<global::System.Numerics.Matrix4x4> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::System.Numerics.Matrix4x4>
                {
                    // The static creator returns new Matrix4x4(), the default all-zero matrix,
                    // which deserialization then fills through the property metadata.
                    ObjectCreator = static () => new global::System.Numerics.Matrix4x4(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => Matrix4x4PropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = Matrix4x4SerializeHandler
                };

                // The property initializer given above ignores its argument and calls
                // Matrix4x4PropInit with the captured options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::System.Numerics.Matrix4x4>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // As in every Create_ method here, the resolver is recorded last, after either branch
            // has produced jsonTypeInfo.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
