/*
 * Supplies the serialization contract for XamlTargetResult, arrays of it and XamlUpdateRequest on
 * the DevTools JSON context, and exposes a cached accessor for XamlUpdateResponse. Each public
 * accessor asks Options for the type info once and keeps it in its backing field. For the two
 * types with Create_ methods, a custom converter registered in the options takes precedence;
 * otherwise the method builds metadata that pairs a hand-written serialize handler with
 * constructor parameter metadata used for reading. The serialize handlers write directly to a
 * shared Utf8JsonWriter, using the context's PropName_ names in a fixed order, and nested values
 * go through the handlers for their own types.
 */
#nullable disable
using System;
using System.Numerics;
using System.Buffers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.Json.Nodes;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Visual;
using Console =  System.Console;
using Math =  System.Math;
using Type =  System.Type;
using Array =  System.Array;



namespace CynoNor.DiagnosticsProtocol.Serialization
{
    /// <summary>
    /// Metadata and serialization context for DevTools JSON serialization in AOT.
    /// </summary>
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes the four members in a fixed order. The order follows the handler's statements,
        /// not the constructor parameter order.
        /// </summary>
        private void XamlTargetResultSerializeHandler(Utf8JsonWriter writer, XamlTargetResult? value)
        {
            // A null result becomes a JSON null instead of an empty object, so null entries in an
            // array survive as null.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_TargetId, value.TargetId);
            writer.WriteBoolean(PropName_Success, value.Success);
            // Only the name is written here. The next call writes the value, either an array or
            // null, into the same writer as this property's value.
            writer.WritePropertyName(PropName_Diagnostics);
            XamlDiagnosticArraySerializeHandler(writer, value.Diagnostics);
            writer.WriteNumber(PropName_UpdatedControlCount, value.UpdatedControlCount);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Constructor parameter metadata for XamlTargetResult, read in order of Position 0 to 3.
        /// TargetId and Success have no default. Diagnostics defaults to null and
        /// UpdatedControlCount to 0, so input that lacks those two still constructs with those
        /// values.
        /// </summary>
        private static JsonParameterInfoValues[] XamlTargetResultCtorParamInit()
        {
            return new JsonParameterInfoValues[]
            {
                new()
                {
                    // The Name values are how the serializer pairs constructor parameters with
                    // JSON properties. Renaming a property without changing this entry breaks that
                    // pairing.
                    Name = "TargetId",
                    ParameterType = typeof(string),
                    Position = 0,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "Success",
                    ParameterType = typeof(bool),
                    Position = 1,
                    HasDefaultValue = false,
                    DefaultValue = false,
                },
                new()
                {
                    Name = "Diagnostics",
                    ParameterType = typeof(XamlDiagnostic[]),
                    Position = 2,
                    HasDefaultValue = true,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "UpdatedControlCount",
                    ParameterType = typeof(int),
                    Position = 3,
                    HasDefaultValue = true,
                    DefaultValue = 0,
                },
            };
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<XamlTargetResult[]> XamlTargetResultArray => _XamlTargetResultArray ??= (JsonTypeInfo<XamlTargetResult[]>)Options.GetTypeInfo(typeof(XamlTargetResult[]));

        /// <summary>
        /// Builds the metadata for XamlTargetResult[]. Its writing path goes through
        /// XamlTargetResultArraySerializeHandler, which writes each element without looking up
        /// separate element metadata.
        /// </summary>
        private JsonTypeInfo<XamlTargetResult[]> Create_XamlTargetResultArray(JsonSerializerOptions options)
        {
            // When the options carry a runtime converter for this type, the metadata that method
            // returns is used and nothing below is built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<XamlTargetResult[]>(options, out JsonTypeInfo<XamlTargetResult[]> jsonTypeInfo))
            {
                // ObjectCreator is null because arrays are created by the library's array
                // metadata, not by a parameterless constructor.
                JsonCollectionInfoValues<XamlTargetResult[]> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = XamlTargetResultArraySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<XamlTargetResult>(options, objectInfo);
                // Null here sets no number handling for this type, so number handling is left to
                // the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // This runs on both paths, so even converter-based metadata is marked as coming from
            // this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// A null array is written as null and an empty array as []. For example, { a, null }
        /// becomes [ {…}, null ], because each element goes through the single-result handler.
        /// </summary>
        private void XamlTargetResultArraySerializeHandler(Utf8JsonWriter writer, XamlTargetResult[]? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // The start and end array tokens must enclose all element writes. The writer tracks
            // this nesting and rejects an unbalanced sequence.
            writer.WriteStartArray();

            for (int i = 0; i < value.Length; i++)
            {
                XamlTargetResultSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<XamlUpdateRequest> XamlUpdateRequest => _XamlUpdateRequest ??= (JsonTypeInfo<XamlUpdateRequest>)Options.GetTypeInfo(typeof(XamlUpdateRequest));

        /// <summary>
        /// Builds the metadata for XamlUpdateRequest. No ObjectCreator is given, so deserialization
        /// uses only the five-argument constructor creator.
        /// </summary>
        private JsonTypeInfo<XamlUpdateRequest> Create_XamlUpdateRequest(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<XamlUpdateRequest>(options, out JsonTypeInfo<XamlUpdateRequest> jsonTypeInfo))
            {
                JsonObjectInfoValues<XamlUpdateRequest> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => {
 // args[0] to args[4] follow the Position values in XamlUpdateRequestCtorParamInit. Reordering
 // either one without the other would pass values to the wrong parameters.
 return new XamlUpdateRequest((string)args[0], (string)args[1],(string)args[2], (string)args[3], (string)args[4]);
 },
                    PropertyMetadataInitializer = _ => XamlUpdateRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = XamlUpdateRequestCtorParamInit,
                    SerializeHandler = XamlUpdateRequestSerializeHandler
                };

                // The object info combines the creator, the property and constructor metadata, and
                // the serialize handler into one contract.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<XamlUpdateRequest>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns exactly five property entries. Their indexes line up with the constructor
        /// positions, and XamlContent is the only one typed as non-nullable string.
        /// </summary>
        private static JsonPropertyInfo[] XamlUpdateRequestPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[5];
            // Every setter in this method throws because the properties are init-only. Values
            // reach the object only through the constructor creator.
            var info0 = new JsonPropertyInfoValues<string>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(XamlUpdateRequest),
                Converter = null,
                Getter = static obj => ((XamlUpdateRequest)obj).XamlContent,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "XamlContent",
                JsonPropertyName = null
            };
            // CreatePropertyInfo combines these values with the options into the runtime property
            // metadata that the object info uses.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            var info1 = new JsonPropertyInfoValues<string?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(XamlUpdateRequest),
                Converter = null,
                Getter = static obj => ((XamlUpdateRequest)obj).FilePath,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FilePath",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info1);
            var info2 = new JsonPropertyInfoValues<string?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(XamlUpdateRequest),
                Converter = null,
                Getter = static obj => ((XamlUpdateRequest)obj).TargetId,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TargetId",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info2);
            var info3 = new JsonPropertyInfoValues<string?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(XamlUpdateRequest),
                Converter = null,
                Getter = static obj => ((XamlUpdateRequest)obj).AssemblyName,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AssemblyName",
                JsonPropertyName = null
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info3);
            var info4 = new JsonPropertyInfoValues<string?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(XamlUpdateRequest),
                Converter = null,
                Getter = static obj => ((XamlUpdateRequest)obj).TypeFullName,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TypeFullName",
                JsonPropertyName = null
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info4);
            return properties;
        }

        /// <summary>
        /// Writes all five properties as strings in declaration order. Utf8JsonWriter.WriteString
        /// writes a null string as JSON null, so the property is still present.
        /// </summary>
        private void XamlUpdateRequestSerializeHandler(Utf8JsonWriter writer, XamlUpdateRequest? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Unlike the result handler, every member here is written inline, so no nested handler
            // shares the writer.
            writer.WriteStartObject();
            writer.WriteString(PropName_XamlContent, value.XamlContent);
            writer.WriteString(PropName_FilePath, value.FilePath);
            writer.WriteString(PropName_TargetId, value.TargetId);
            writer.WriteString(PropName_AssemblyName, value.AssemblyName);
            writer.WriteString(PropName_TypeFullName, value.TypeFullName);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Only XamlContent lacks a default. For example, input holding just XamlContent reaches
        /// the constructor as (content, null, null, null, null), with the null defaults filled in
        /// by position.
        /// </summary>
        private static JsonParameterInfoValues[] XamlUpdateRequestCtorParamInit()
        {
            return new JsonParameterInfoValues[]
            {
                new()
                {
                    Name = "XamlContent",
                    ParameterType = typeof(string),
                    Position = 0,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "FilePath",
                    ParameterType = typeof(string),
                    Position = 1,
                    HasDefaultValue = true,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "TargetId",
                    ParameterType = typeof(string),
                    Position = 2,
                    HasDefaultValue = true,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "AssemblyName",
                    ParameterType = typeof(string),
                    Position = 3,
                    HasDefaultValue = true,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "TypeFullName",
                    ParameterType = typeof(string),
                    Position = 4,
                    HasDefaultValue = true,
                    DefaultValue = null,
                },
            };
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<XamlUpdateResponse> XamlUpdateResponse => _XamlUpdateResponse ??= (JsonTypeInfo<XamlUpdateResponse>)Options.GetTypeInfo(typeof(XamlUpdateResponse));
    }
}
