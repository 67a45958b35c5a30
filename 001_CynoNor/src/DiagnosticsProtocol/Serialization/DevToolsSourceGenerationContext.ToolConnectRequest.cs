/*
 * Describes to System.Text.Json how to build and write ToolConnectRequest and XamlDiagnostic
 * objects, as part of a JsonSerializerContext. Each public property hands out metadata that is
 * fetched once through Options and then cached. Each Create_ method assembles object metadata from
 * a constructor delegate, property and parameter initializers and a direct-write handler, unless a
 * runtime custom converter already supplies the metadata. Reading goes through the parameterized
 * constructor, whose argument positions must line up with the parameter metadata. Writing can use
 * the handler, which emits the properties in a fixed order.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Caches the metadata in _ToolConnectRequest, so only the first read calls
        /// Options.GetTypeInfo. There is no lock, so two threads reading it first at the same time
        /// may each resolve the metadata, and the later assignment wins.
        /// </summary>
        public JsonTypeInfo<ToolConnectRequest> ToolConnectRequest
        {
            get => _ToolConnectRequest ?? (_ToolConnectRequest = (JsonTypeInfo<ToolConnectRequest>)Options.GetTypeInfo(typeof(ToolConnectRequest)));
        }

        private JsonTypeInfo<ToolConnectRequest> Create_ToolConnectRequest(JsonSerializerOptions options)
        {
            // If a runtime custom converter yields metadata, that metadata is used as it is and
            // the object description below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<ToolConnectRequest>(options, out JsonTypeInfo<ToolConnectRequest> jsonTypeInfo))
            {
                // ObjectCreator is null, so instances are only made through the constructor, with
                // args[0], args[1] and args[2] cast to the types declared at positions 0, 1 and 2
                // in ToolConnectRequestCtorParamInit.
                JsonObjectInfoValues<ToolConnectRequest> objectInfo = new JsonObjectInfoValues<ToolConnectRequest>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new ToolConnectRequest((string)args[0], (string)args[1], (string[])args[2]),
                    PropertyMetadataInitializer = _ => ToolConnectRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = ToolConnectRequestCtorParamInit,
                    SerializeHandler = ToolConnectRequestSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null NumberHandling leaves number handling to whatever the options specify.
                jsonTypeInfo.NumberHandling = null;
            }
            // Set on both paths, so the returned metadata is always tied to this context as its
            // resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds one JsonPropertyInfo per property, with array index 0, 1 and 2 in the same order
        /// as the constructor parameters.
        /// </summary>
        private static JsonPropertyInfo[] ToolConnectRequestPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            // The setters throw because the properties are init-only, so values read from JSON
            // have to arrive through the constructor instead.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.IDE.ToolConnectRequest),
                Converter = null,
                Getter = static obj => ((ToolConnectRequest)obj).ToolName,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ToolName",
                JsonPropertyName = null,
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.IDE.ToolConnectRequest),
                Converter = null,
                Getter = static obj => ((ToolConnectRequest)obj).ToolVersion,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ToolVersion",
                JsonPropertyName = null,
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<string[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.IDE.ToolConnectRequest),
                Converter = null,
                Getter = static obj => ((ToolConnectRequest)obj).Capabilities,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Capabilities",
                JsonPropertyName = null,
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            return properties;
        }

        /// <summary>
        /// Writes the object straight to the writer without walking the property metadata, so a
        /// change to the properties must be made here as well as in the initializers.
        /// </summary>
        private void ToolConnectRequestSerializeHandler(Utf8JsonWriter writer, ToolConnectRequest value)
        {
            // A null request is written as the JSON literal null rather than as an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // If ToolName or ToolVersion is null, WriteString writes null as the value rather than
            // skipping the property.
            writer.WriteString(PropName_ToolName, value.ToolName);
            writer.WriteString(PropName_ToolVersion, value.ToolVersion);
            // Only the name is written here, so StringArraySerializeHandler must write exactly one
            // JSON value for the array.
            writer.WritePropertyName(PropName_Capabilities);
            StringArraySerializeHandler(writer, value.Capabilities);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Name ties each constructor parameter to a JSON property, and Position sets its index in
        /// the args array used by the constructor delegate.
        /// </summary>
        private static JsonParameterInfoValues[] ToolConnectRequestCtorParamInit()
        {
            return new JsonParameterInfoValues[]
            {
                new JsonParameterInfoValues
                {
                    // Only Capabilities is marked as having a default, so when it is absent from
                    // the JSON the constructor receives null at position 2.
                    Name = "ToolName",
                    ParameterType = typeof(string),
                    Position = 0,
                    HasDefaultValue = false,
                    DefaultValue = null
                },
                new JsonParameterInfoValues
                {
                    Name = "ToolVersion",
                    ParameterType = typeof(string),
                    Position = 1,
                    HasDefaultValue = false,
                    DefaultValue = null
                },
                new JsonParameterInfoValues
                {
                    Name = "Capabilities",
                    ParameterType = typeof(string[]),
                    Position = 2,
                    HasDefaultValue = true,
                    DefaultValue = null
                }
            };
        }
        /// <summary>
        /// Uses the same unlocked, first-read caching as ToolConnectRequest, this time in
        /// _XamlDiagnostic.
        /// </summary>
        public JsonTypeInfo<XamlDiagnostic> XamlDiagnostic
        {
            get => _XamlDiagnostic ?? (_XamlDiagnostic = (JsonTypeInfo<XamlDiagnostic>)Options.GetTypeInfo(typeof(XamlDiagnostic)));
        }

        /// <summary>
        /// Follows the same steps as Create_ToolConnectRequest for an eight-argument constructor: a
        /// DiagnosticSeverity, three strings, then four nullable ints.
        /// </summary>
        private JsonTypeInfo<XamlDiagnostic> Create_XamlDiagnostic(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<XamlDiagnostic>(options, out JsonTypeInfo<XamlDiagnostic> jsonTypeInfo))
            {
                // Because of the casts in the constructor delegate, XamlDiagnosticCtorParamInit
                // must declare positions 0 to 7 with exactly these types and in this order. A
                // mismatch fails with an invalid cast when an object is read.
                JsonObjectInfoValues<XamlDiagnostic> objectInfo = new JsonObjectInfoValues<XamlDiagnostic>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new XamlDiagnostic((DiagnosticSeverity)args[0], (string)args[1], (string)args[2], (string)args[3], (int?)args[4], (int?)args[5], (int?)args[6], (int?)args[7]),
                    PropertyMetadataInitializer = _ => XamlDiagnosticPropInit(options),
                    ConstructorParameterMetadataInitializer = XamlDiagnosticCtorParamInit,
                    SerializeHandler = XamlDiagnosticSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
