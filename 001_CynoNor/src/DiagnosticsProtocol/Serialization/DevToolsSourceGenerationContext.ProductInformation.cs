/*
 * Supplies System.Text.Json serializer-context metadata for ProductInformation, plus the
 * constructor-parameter table for ProcessInformation and a cached accessor for
 * SupportedFrameworkCompatibility. A read of the ProductInformation property asks
 * Options.GetTypeInfo for the type and caches the result. Create_ProductInformation then either
 * adopts a converter registered in the options or builds object metadata. That metadata ties
 * together the constructor lambda, the property table from ProductInformationPropInit, the
 * parameter table from ProductInformationCtorParamInit and the direct-write
 * ProductInformationSerializeHandler. The six members must keep the same order across the
 * constructor lambda, the parameter table and the property table, because their positions and
 * array indexes have to line up.
 */
#pragma warning disable CS0618

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Describes the four ProcessInformation constructor parameters; each Position must match
        /// that parameter's index in the constructor, since incoming JSON values are placed into an
        /// args array by this position. ProcessId is the only value-typed entry, so its
        /// DefaultValue is 0L (default of long) rather than null.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ProcessInformationCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "ProcessName",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "ProcessId",
                ParameterType = typeof(long),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = 0L,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "StartTimeUtc",
                ParameterType = typeof(global::System.DateTime?),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                // HasDefaultValue and DefaultValue are left unset here, so they keep their initial
                // values of false and null, the same as the string entry at Position 0.
                Name = "AppBaseDirectory",
                ParameterType = typeof(string),
                Position = 3,
            },
        };

        /// <summary>
        /// Resolves once through Options.GetTypeInfo, then reuses the instance cached in
        /// _ProductInformation on every later read; the cast to the nullable-annotated JsonTypeInfo
        /// type is what turns the untyped lookup into this typed property.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation?> ProductInformation
        {
            get => _ProductInformation ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation?>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation?> Create_ProductInformation(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the options carry a custom converter for ProductInformation, this returns type
            // info wrapping that converter and the object metadata below is skipped entirely.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation?>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation?> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation?>
                {
                    // No parameterless creator exists, so deserialization must build the object
                    // through the parameterized lambda. It receives values in an args array
                    // ordered by ProductInformationCtorParamInit: for example, a JSON "Framework"
                    // value lands in args[5] and is cast to FrameworkInformation.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Target.ProductInformation((string)args[0], (string)args[1], (global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation)args[2], (global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation)args[3], (global::CynoNor.DiagnosticsProtocol.Target.ProcessInformation)args[4], (global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation)args[5]),
                    PropertyMetadataInitializer = _ => ProductInformationPropInit(options),
                    ConstructorParameterMetadataInitializer = ProductInformationCtorParamInit,
                    SerializeHandler = ProductInformationSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation?>(options, objectInfo);
                // Null here leaves number handling to whatever the options specify instead of
                // overriding it for this type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Runs on both the converter path and the metadata path, so every returned type info
            // records this context as the resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ProductInformationPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Six slots, filled in the same order as the constructor parameters (ProductName
            // through Framework).
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[6];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                // The getter reads ProductName; the setter always throws, because the property is
                // init-only and its value can only arrive through the constructor args. With
                // JsonPropertyName null, the JSON name comes from PropertyName after any naming
                // policy in the options is applied.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)obj).ProductName,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ProductName",
                JsonPropertyName = null
            };
            // Binds the property description to the options, producing the entry stored at index
            // 0.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            // Same shape as info0, for RunningPlatform at index 1: read-only through the getter,
            // populated through constructor position 1.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)obj).RunningPlatform,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "RunningPlatform",
                JsonPropertyName = null
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            // Converter null means the converter for DiagnosticLibraryInformation is looked up
            // from the options, so nested objects use their own metadata rather than anything
            // defined here.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)obj).DiagnosticLibrary,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DiagnosticLibrary",
                JsonPropertyName = null
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

            // EntryAssembly follows the same pattern and maps to constructor position 3.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)obj).EntryAssembly,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "EntryAssembly",
                JsonPropertyName = null
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

            // Process maps to constructor position 4; its constructor shape is the four-parameter
            // table in ProcessInformationCtorParamInit.
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Target.ProcessInformation>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)obj).Process,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Process",
                JsonPropertyName = null
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);

            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)obj).Framework,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Framework",
                JsonPropertyName = null
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);

            return properties;
        }

        /// <summary>
        /// Writes ProductInformation straight to the writer, using the PropName_ fields as property
        /// names, and hands each nested object to its own serialize handler rather than going
        /// through type info.
        /// </summary>
        private void ProductInformationSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Target.ProductInformation? value)
        {
            // A null instance produces the JSON literal null rather than an empty object, and
            // nothing else is written.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // The two string properties are written as name/value pairs in one call each; a null
            // string value is written as a JSON null under the same name.
            writer.WriteString(PropName_ProductName, value.ProductName);
            writer.WriteString(PropName_RunningPlatform, value.RunningPlatform);
            // The property name has to be written before the nested handler runs, because that
            // handler writes only the value (an object or null) and the writer expects a value
            // right after a name.
            writer.WritePropertyName(PropName_DiagnosticLibrary);
            DiagnosticLibraryInformationSerializeHandler(writer, value.DiagnosticLibrary);
            writer.WritePropertyName(PropName_EntryAssembly);
            EntryAssemblyInformationSerializeHandler(writer, value.EntryAssembly);
            writer.WritePropertyName(PropName_Process);
            ProcessInformationSerializeHandler(writer, value.Process);
            writer.WritePropertyName(PropName_Framework);
            FrameworkInformationSerializeHandler(writer, value.Framework);

            writer.WriteEndObject();
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ProductInformationCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "ProductName",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "RunningPlatform",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "DiagnosticLibrary",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "EntryAssembly",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Process",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProcessInformation),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Framework",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
            },
        };

        /// <summary>
        /// Uses the same lazy lookup and cache pattern as the ProductInformation accessor, storing
        /// the result in _SupportedFrameworkCompatibility after the first read.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility?> SupportedFrameworkCompatibility
        {
            get => _SupportedFrameworkCompatibility ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility?>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility));
        }
    }
}
