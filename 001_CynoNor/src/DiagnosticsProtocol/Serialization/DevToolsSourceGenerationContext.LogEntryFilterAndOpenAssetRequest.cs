/*
 * Supplies System.Text.Json metadata for LogEntryFilter, LogEntryVerbosity and OpenAssetRequest as
 * part of a JsonSerializerContext. Each Create_ method first lets a converter registered on the
 * options take over the type. Otherwise it builds the metadata itself: object info assembled from
 * property and constructor-parameter descriptions, or, for the enum, value info around a string
 * enum converter. The public LogEntryVerbosity and OpenAssetRequest properties fetch their info
 * once through Options.GetTypeInfo and keep it in backing fields. LogEntryFilter is written by a
 * handler that emits its properties directly, and both object types are read back through a
 * parameterized creator whose argument slots follow the constructor-parameter positions.
 */
#pragma warning disable CS8669
#nullable enable

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    /// <summary>
    /// Core source generation context for serializing <see cref="System.Text.Json"/> messages over devtools protocol
    /// </summary>
    internal partial class DevToolsSourceGenerationContext : System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// Builds LogEntryFilter metadata for the given options and stamps it with this context,
        /// whichever path produced it.
        /// </summary>
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.LogEntryFilter> Create_LogEntryFilter(System.Text.Json.JsonSerializerOptions options)
        {
            // When the options carry a converter for LogEntryFilter, that info is used as is and
            // nothing below is built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<CynoNor.DiagnosticsProtocol.Application.LogEntryFilter>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.LogEntryFilter> jsonTypeInfo))
            {
                // ObjectCreator is null, so reading always goes through the parameterized creator.
                // AreaVerbosity arrives in args[0] because the constructor-parameter metadata
                // gives it position 0. MinVerbosity has a working setter, so it is assigned after
                // construction.
                var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<CynoNor.DiagnosticsProtocol.Application.LogEntryFilter>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new CynoNor.DiagnosticsProtocol.Application.LogEntryFilter() { AreaVerbosity = (System.Collections.Generic.IReadOnlyDictionary<string, CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>)args[0] },
                    PropertyMetadataInitializer = _ => LogEntryFilterPropInit(options),
                    ConstructorParameterMetadataInitializer = LogEntryFilterCtorParamInit,
                    SerializeHandler = LogEntryFilterSerializeHandler
                };

                // The property and constructor-parameter initializers are passed as delegates
                // rather than invoked here.
                jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // Leaves the type with no number-handling override of its own.
                jsonTypeInfo.NumberHandling = default;
            }

            // Runs on both branches, so info that came from a runtime converter also records this
            // context as its resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Array slots and info0/info1 keep the same order, MinVerbosity first and AreaVerbosity
        /// second. Each getter casts the boxed object back to LogEntryFilter.
        /// </summary>
        private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] LogEntryFilterPropInit(System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            // MinVerbosity is the only property here with a real setter.
            var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.Application.LogEntryFilter),
                Converter = null,
                Getter = static obj => ((CynoNor.DiagnosticsProtocol.Application.LogEntryFilter)obj).MinVerbosity,
                Setter = static (obj, value) => ((CynoNor.DiagnosticsProtocol.Application.LogEntryFilter)obj).MinVerbosity = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "MinVerbosity",
            };

            properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            // AreaVerbosity is init-only, so its setter throws. Its value can only reach the
            // object through the constructor argument in slot 0.
            var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<System.Collections.Generic.IReadOnlyDictionary<string, CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.Application.LogEntryFilter),
                Converter = null,
                Getter = static obj => ((CynoNor.DiagnosticsProtocol.Application.LogEntryFilter)obj).AreaVerbosity,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "AreaVerbosity",
            };

            properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            return properties;
        }

        /// <summary>
        /// Writes LogEntryFilter straight to the writer. The output is a JSON null for a null
        /// value; otherwise it is an object with MinVerbosity followed by AreaVerbosity.
        /// </summary>
        private void LogEntryFilterSerializeHandler(System.Text.Json.Utf8JsonWriter writer, CynoNor.DiagnosticsProtocol.Application.LogEntryFilter? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // Property names are taken from the PropName_ members, not from the PropertyName
            // strings above. Both must stay in step if a property is renamed.
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_MinVerbosity);
            // Goes through the LogEntryVerbosity type info, so the enum is written by the string
            // enum converter as its member name rather than a number.
            System.Text.Json.JsonSerializer.Serialize(writer, value.MinVerbosity, LogEntryVerbosity);
            writer.WritePropertyName(PropName_AreaVerbosity);
            // The dictionary is handed to its own handler, which writes each key with its
            // verbosity value.
            IReadOnlyDictionaryStringLogEntryVerbositySerializeHandler(writer, value.AreaVerbosity);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the one constructor argument. Its Name matches the AreaVerbosity JSON
        /// property, so that property's value lands in args[0] at Position 0.
        /// </summary>
        private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] LogEntryFilterCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "AreaVerbosity",
                ParameterType = typeof(System.Collections.Generic.IReadOnlyDictionary<string, CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>),
                Position = 0,
            },
        };

        /// <remarks>
        /// Source-generated JsonTypeInfo for Application.LogEntryVerbosity
        /// </remarks>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity> LogEntryVerbosity => _LogEntryVerbosity ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>)Options.GetTypeInfo(typeof(CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity))!;

        /// <summary>
        /// LogEntryVerbosity is a value type for the serializer, so it gets value info wrapped
        /// around a converter instead of object info with properties.
        /// </summary>
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity> Create_LogEntryVerbosity(System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity> jsonTypeInfo))
            {
                // JsonStringEnumConverter makes the enum travel as text in both directions.
                // ExpandConverter adapts that converter to these options before it is used.
                System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity), new System.Text.Json.Serialization.JsonStringEnumConverter<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>(), options, true);
                jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>(options, converter);
            }

            // As with the other types, the context is recorded as resolver even when a runtime
            // converter supplied the info.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <remarks>
        /// Source-generated JsonTypeInfo for Application.OpenAssetRequest
        /// </remarks>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest> OpenAssetRequest => _OpenAssetRequest ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest>)Options.GetTypeInfo(typeof(CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest))!;

        /// <summary>
        /// Builds OpenAssetRequest metadata the same way as LogEntryFilter, with three
        /// constructor-related arguments instead of one.
        /// </summary>
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest> Create_OpenAssetRequest(System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest> jsonTypeInfo))
            {
                // args[0] and args[1] feed the constructor as AssetUri and MaxSize, and args[2]
                // fills the init-only ImageOptions. The (long) cast unboxes, so slot 1 must hold a
                // boxed long.
                var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest((string)args[0], (long)args[1]) { ImageOptions = (CynoNor.DiagnosticsProtocol.Runtime.ImageOptions)args[2] },
                    PropertyMetadataInitializer = _ => OpenAssetRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = OpenAssetRequestCtorParamInit,
                    SerializeHandler = OpenAssetRequestSerializeHandler
                };

                // As above, the initializers and the OpenAssetRequestSerializeHandler writer are
                // captured as delegates for later use.
                jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes AssetUri, MaxSize and ImageOptions in slots 0 to 2, matching the argument
        /// order used by the creator.
        /// </summary>
        private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] OpenAssetRequestPropInit(System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            // All three setters of this type throw, because every property is init-only. Reading
            // can set them only through the creator's argument array, never after construction.
            var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest),
                Converter = null,
                Getter = static obj => ((CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest)obj).AssetUri,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "AssetUri",
            };

            properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            // MaxSize is a long with default number handling, so it must appear as a JSON number,
            // not a quoted string.
            var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest),
                Converter = null,
                Getter = static obj => ((CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest)obj).MaxSize,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "MaxSize",
            };

            properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            // ImageOptions is described only by its type here. The converter for it is resolved
            // from the options when the property info is created.
            var info2 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<CynoNor.DiagnosticsProtocol.Runtime.ImageOptions>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest),
                Converter = null,
                Getter = static obj => ((CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest)obj).ImageOptions,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ImageOptions",
            };

            properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

            // The array is returned with every slot filled. Its length of 3 has to change together
            // with any added or removed property.
            return properties;
        }
    }
}
