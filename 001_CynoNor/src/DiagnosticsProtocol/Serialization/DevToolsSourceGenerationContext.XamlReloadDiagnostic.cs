/*
 * Supplies System.Text.Json metadata and fast-path writers for XamlReloadDiagnostic, arrays of
 * XamlReloadDiagnostic, and XamlReloadRequest, as part of a JsonSerializerContext. Property
 * descriptors expose getters and names, and their setters throw. Values read from JSON can
 * therefore reach a XamlReloadDiagnostic only through the constructor parameters described
 * alongside them. On write, the array handler calls the single-object handler once per element,
 * and that handler delegates Severity, Line and Column to other type infos of this context. Each
 * public type-info property caches its result on first use by asking Options, and the matching
 * Create_ method builds the info unless a runtime converter in the options takes precedence.
 */
#pragma warning restore

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the five property descriptors in the order Severity, Message, Code, Line, Column,
        /// which is also the order of constructor positions 0 to 4 below. Each getter casts the
        /// boxed object back to XamlReloadDiagnostic. Each setter throws InvalidOperationException,
        /// so anything that tries to assign these properties after construction fails instead of
        /// silently succeeding.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] XamlReloadDiagnosticPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Converter is null here, so Severity uses whatever converter the options resolve for
            // XamlReloadSeverity. JsonPropertyName is null, so the descriptor carries only the CLR
            // name "Severity".
            var propInfo0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadSeverity>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic)obj).Severity,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Severity",
                JsonPropertyName = null
            };
            // Message and Code are plain string properties with no ignore condition, so null
            // values are kept rather than skipped by this metadata.
            var propInfo1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic)obj).Message,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Message",
                JsonPropertyName = null
            };
            var propInfo2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic)obj).Code,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Code",
                JsonPropertyName = null
            };
            // Line and Column are int? so an absent position can be represented as null.
            // NumberHandling null leaves number formatting to the options.
            var propInfo3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic)obj).Line,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Line",
                JsonPropertyName = null
            };
            var propInfo4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic)obj).Column,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Column",
                JsonPropertyName = null
            };

            // CreatePropertyInfo binds each descriptor to the given options. The array order fixes
            // the order in which the metadata path visits properties.
            return new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[]
            {
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo0),
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo1),
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo2),
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo3),
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo4)
            };
        }

        private void XamlReloadDiagnosticSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WritePropertyName(global::CynoNor.DiagnosticsProtocol.Serialization.DevToolsSourceGenerationContext.PropName_Severity);
            // Severity is routed through the XamlReloadSeverity type info rather than written
            // directly. Whatever converter that info carries therefore decides whether the value
            // appears as a number or a string.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Severity, XamlReloadSeverity);
            // WriteString writes a JSON null when the string is null, so Message and Code are
            // never dropped from the object.
            writer.WriteString(global::CynoNor.DiagnosticsProtocol.Serialization.DevToolsSourceGenerationContext.PropName_Message, value.Message);
            writer.WriteString(global::CynoNor.DiagnosticsProtocol.Serialization.DevToolsSourceGenerationContext.PropName_Code, value.Code);
            writer.WritePropertyName(global::CynoNor.DiagnosticsProtocol.Serialization.DevToolsSourceGenerationContext.PropName_Line);
            // Line and Column go through the NullableInt32 type info, which writes null for a
            // missing value and a JSON number otherwise.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Line, NullableInt32);
            writer.WritePropertyName(global::CynoNor.DiagnosticsProtocol.Serialization.DevToolsSourceGenerationContext.PropName_Column);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Column, NullableInt32);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor parameters by position, and the names must match the property
        /// names so JSON keys can be paired with arguments. Code, Line and Column are marked as
        /// having a null default, so a JSON object that omits them can still construct a diagnostic
        /// with those values null.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] XamlReloadDiagnosticCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Severity",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadSeverity),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = global::CynoNor.DiagnosticsProtocol.Application.XamlReloadSeverity.Info
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Message",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Code",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = null
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Line",
                ParameterType = typeof(int?),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = null
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Column",
                ParameterType = typeof(int?),
                Position = 4,
                HasDefaultValue = true,
                DefaultValue = null
            }
        };

        /// <summary>
        /// Caches the array type info in a backing field on first access. Options.GetTypeInfo
        /// resolves it through the resolvers of those options, and later reads return the stored
        /// instance.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]> XamlReloadDiagnosticArray
        {
            get => _XamlReloadDiagnosticArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]));
        }

        /// <summary>
        /// Builds the type info for XamlReloadDiagnostic[] when the options ask this context for
        /// it.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]> Create_XamlReloadDiagnosticArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the options hold a converter for the array type added at runtime, this call
            // yields type info wrapping that converter. The collection metadata below is then
            // skipped entirely.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]> jsonTypeInfo))
            {
                // ObjectCreator is null because arrays are built by CreateArrayInfo itself when
                // reading. SerializeHandler enables the fast path for writing.
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = XamlReloadDiagnosticArraySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>(options, collectionInfo);
                // NumberHandling null leaves element number handling to the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set on both branches so the returned info, custom-converter or not, records this
            // context as the resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes null for a null array and [] for an empty one. Otherwise each element is passed
        /// to XamlReloadDiagnosticSerializeHandler, so a null element becomes a JSON null inside
        /// the array. For example, two diagnostics produce an array of two objects in index order.
        /// </summary>
        private void XamlReloadDiagnosticArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Length; i++)
            {
                XamlReloadDiagnosticSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Lazily caches the XamlReloadRequest type info the same way as the array property above.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest> XamlReloadRequest
        {
            get => _XamlReloadRequest ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest));
        }

        /// <summary>
        /// Builds object metadata for XamlReloadRequest, again yielding to a runtime custom
        /// converter when the options supply one.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest> Create_XamlReloadRequest(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest>
                {
                    // ObjectCreator is null, so reading must go through the four-argument
                    // constructor below rather than a parameterless one.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest((string)args[0], (string)args[1], (string)args[2], (string)args[3]),
                    PropertyMetadataInitializer = _ => XamlReloadRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = XamlReloadRequestCtorParamInit,
                    SerializeHandler = XamlReloadRequestSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Stamps this context as the originating resolver before the type info is returned to
            // Options for caching.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
