/*
 * Supplies System.Text.Json source-generated metadata for XamlReloadRequest and XamlReloadResult:
 * property descriptors, constructor parameter descriptors and fast-path writers.
 * Create_XamlReloadResult assembles the result's type info from the property initializer, the
 * constructor parameter initializer, a positional-argument creator and the serialize handler,
 * unless a runtime custom converter supplies the info instead. Every property setter throws, so
 * reading JSON has to build instances through the parameterized constructor, with values matched
 * to parameters by name and position. Writing can bypass the metadata and use the handlers, which
 * emit properties in a fixed order using the PropName_ fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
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

#nullable enable
namespace CynoNor.DiagnosticsProtocol.Serialization {
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver {
        /// <summary>
        /// Builds the four property descriptors for XamlReloadRequest. Each getter reads the typed
        /// property. Each setter throws because the properties are init-only, so these descriptors
        /// serve writing and name matching, while values arrive through the constructor parameters
        /// described by XamlReloadRequestCtorParamInit. JsonPropertyName is null, so no attribute
        /// override applies and the options' naming policy governs the JSON name.
        /// </summary>
        private static JsonPropertyInfo[] XamlReloadRequestPropInit(JsonSerializerOptions options) {
            var properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<string> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest)obj).XamlContent,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "XamlContent",
                JsonPropertyName = null
            };
            // CreatePropertyInfo binds the descriptor to these options, which is why the
            // initializer takes options rather than being built once statically.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<string> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest)obj).AssemblyName,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "AssemblyName",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<string> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest)obj).TypeFullName,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "TypeFullName",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new JsonPropertyInfoValues<string> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest)obj).FilePath,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "FilePath",
                JsonPropertyName = null
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            return properties;
        }

        /// <summary>
        /// Fast-path writer for a request. A null request becomes a JSON null. Otherwise it writes
        /// an object with the four strings in a fixed order. WriteString emits a JSON null for a
        /// null string, so absent values still appear as keys; for example, a request with only
        /// XamlContent set produces three null-valued keys after it.
        /// </summary>
        private void XamlReloadRequestSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest? value) {
            if (value == null) {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_XamlContent, value.XamlContent);
            writer.WriteString(PropName_AssemblyName, value.AssemblyName);
            writer.WriteString(PropName_TypeFullName, value.TypeFullName);
            writer.WriteString(PropName_FilePath, value.FilePath);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor's four string parameters. Name and Position must match the
        /// real constructor, because the creator fills its argument array by position. Only
        /// XamlContent is declared without a default value; the other three fall back to null when
        /// the JSON omits them.
        /// </summary>
        private static JsonParameterInfoValues[] XamlReloadRequestCtorParamInit() => new JsonParameterInfoValues[] {
            new() {
                Name = "XamlContent",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new() {
                Name = "AssemblyName",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = null
            },
            new() {
                Name = "TypeFullName",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = null
            },
            new() {
                Name = "FilePath",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = null
            }
        };
        /// <summary>
        /// Lazily fetches the result's type info from Options and caches it in _XamlReloadResult.
        /// The cast relies on the options resolving this type through a resolver that yields a
        /// JsonTypeInfo&lt;XamlReloadResult&gt;.
        /// </summary>
        public JsonTypeInfo<XamlReloadResult> XamlReloadResult {
            get => _XamlReloadResult ??= (JsonTypeInfo<XamlReloadResult>)Options.GetTypeInfo(typeof(XamlReloadResult));
        }

        private JsonTypeInfo<XamlReloadResult> Create_XamlReloadResult(JsonSerializerOptions options) {
            // When a converter registered on the options applies to XamlReloadResult, the helper
            // returns type info built around that converter, and the object metadata below is
            // never created.
            if (!TryGetTypeInfoForRuntimeCustomConverter<XamlReloadResult>(options, out JsonTypeInfo<XamlReloadResult> info)) {
                var objectInfo = new JsonObjectInfoValues<XamlReloadResult>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new XamlReloadResult((bool)args[0]!, (int)args[1]!, (global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>)args[2]!, (string?)args[3]!),
                    PropertyMetadataInitializer = _ => XamlReloadResultPropInit(options),
                    ConstructorParameterMetadataInitializer = XamlReloadResultCtorParamInit,
                    SerializeHandler = XamlReloadResultSerializeHandler
                };

                // CreateObjectInfo combines the creator, both initializers and the serialize
                // handler into the info used for both reading and writing.
                info = JsonMetadataServices.CreateObjectInfo<XamlReloadResult>(options, objectInfo);
                // A null NumberHandling leaves number handling to the options rather than fixing
                // it per type.
                info.NumberHandling = null;
            }

            // Set on both branches, so converter-backed info is also attributed to this context as
            // its resolver.
            info.OriginatingResolver = this;
            return info;
        }

        /// <summary>
        /// Same pattern as the request descriptors, but with mixed property types: bool, int, the
        /// diagnostics list and a nullable string. The array order matches the order the serialize
        /// handler writes.
        /// </summary>
        private static JsonPropertyInfo[] XamlReloadResultPropInit(JsonSerializerOptions options) {
            var properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<bool> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult)obj).Success,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Success",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<int> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult)obj).UpdatedInstanceCount,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "UpdatedInstanceCount",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            // Declared as the IReadOnlyList interface, so the list value for reading is produced
            // by the serializer's list handling and passed to the constructor, not assigned
            // through this descriptor.
            var info2 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult)obj).Diagnostics,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Diagnostics",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            // Nullable string, matching the constructor's optional last argument, which the
            // creator casts with a null-forgiving operator.
            var info3 = new JsonPropertyInfoValues<string?> {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult)obj).ErrorMessage,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ErrorMessage",
                JsonPropertyName = null
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            return properties;
        }

        /// <summary>
        /// Fast-path writer for a result. A null result becomes a JSON null. Otherwise it writes
        /// Success as a boolean and UpdatedInstanceCount as a number; for example, a failed reload
        /// with no instances writes false and 0. It then delegates Diagnostics to the list handler
        /// and finally writes ErrorMessage, which appears as a JSON null when unset.
        /// </summary>
        private void XamlReloadResultSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult? value) {
            if (value == null) {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteBoolean(PropName_Success, value.Success);
            writer.WriteNumber(PropName_UpdatedInstanceCount, value.UpdatedInstanceCount);
            // Once WritePropertyName has run, the writer must receive exactly one value before the
            // next property. The list handler has to write something, even null, or the writer
            // throws when ErrorMessage is written.
            writer.WritePropertyName(PropName_Diagnostics);
            // Nested diagnostic objects are written by this separate handler, so their layout is
            // defined there and not in this method.
            IReadOnlyListXamlReloadDiagnosticSerializeHandler(writer, value.Diagnostics);
            writer.WriteString(PropName_ErrorMessage, value.ErrorMessage);
            writer.WriteEndObject();
        }}}
