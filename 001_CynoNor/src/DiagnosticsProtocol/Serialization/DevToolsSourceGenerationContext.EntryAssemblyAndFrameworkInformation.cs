#pragma warning disable CS8669
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using static System.Text.Json.JsonSerializer;

    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {

        #region EntryAssemblyInformation
        /// <summary>
        /// Returns the type info for EntryAssemblyInformation. If the helper call yields no type
        /// info, it is built from the metadata pieces below. Either way, this context is recorded
        /// as the resolver that produced the result.
        /// </summary>
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation> Create_EntryAssemblyInformation(JsonSerializerOptions options)
        {
            // Only when the helper returns false does the metadata path run. A true result keeps
            // the type info from the out parameter, and that value skips the object-info setup.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation>? jsonTypeInfo))
            {
                // ObjectCreator stays null because the type is built only through its
                // four-argument constructor. The creator reads args by the Position values in
                // EntryAssemblyInformationCtorParamInit, so args[2] is TargetFramework. A null
                // JSON value passes through the string cast as null.
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation((global::System.String)args[0]!, (global::System.String)args[1]!, (global::System.String)args[2]!, (global::System.String)args[3]!),
                    PropertyMetadataInitializer = _ => EntryAssemblyInformationPropInit(options),
                    ConstructorParameterMetadataInitializer = EntryAssemblyInformationCtorParamInit,
                    SerializeHandler = EntryAssemblyInformationSerializeHandler,
                };

                // CreateObjectInfo combines the delegates above with the options. The property
                // initializer captures these same options, so the property metadata is built
                // against them.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null NumberHandling sets no override for this type, so the setting falls back
                // to the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // This is set in both branches, so the returned type info always names this context as
            // its origin.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds four property descriptors in the same order as the constructor parameters and the
        /// write handler. If a property is added, the array size, this list, the parameter list,
        /// the creator and the handler must all change together.
        /// </summary>
        private static JsonPropertyInfo[] EntryAssemblyInformationPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

            // Each descriptor reads through a static getter cast. The setter throws, so
            // deserialization cannot assign the property afterward; the value has to arrive
            // through the matching constructor parameter instead. The null Converter and null
            // JsonPropertyName leave both the converter and the JSON name to the options and to
            // the PropertyName.
            JsonPropertyInfoValues<global::System.String> infoValues0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation)obj).Name,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling =  null,
                PropertyName = "Name",
                JsonPropertyName = null,
            };

            // The slot index matches the constructor Position of the same property: Name is 0 in
            // both lists.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, infoValues0);

            JsonPropertyInfoValues<global::System.String> infoValues1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation)obj).Version,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling =  null,
                PropertyName = "Version",
                JsonPropertyName = null,
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, infoValues1);

            JsonPropertyInfoValues<global::System.String> infoValues2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation)obj).TargetFramework,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling =  null,
                PropertyName = "TargetFramework",
                JsonPropertyName = null,
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, infoValues2);

            JsonPropertyInfoValues<global::System.String> infoValues3 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation)obj).Configuration,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling =  null,
                PropertyName = "Configuration",
                JsonPropertyName = null,
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, infoValues3);

            return properties;
        }

        /// <summary>
        /// Writes the object directly, without going through property metadata. A null instance
        /// becomes a JSON null, and otherwise the four strings are written as members in the order
        /// Name, Version, TargetFramework, Configuration.
        /// </summary>
        private void EntryAssemblyInformationSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // The property names come from the PropName_ members, not from the descriptors above.
            // Renaming a descriptor does not change what this handler writes. A null string value
            // is written as a JSON null member.
            writer.WriteString(PropName_Name, value.Name);
            writer.WriteString(PropName_Version, value.Version);
            writer.WriteString(PropName_TargetFramework, value.TargetFramework);
            writer.WriteString(PropName_Configuration, value.Configuration);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the four constructor parameters. The deserializer binds JSON members to these
        /// names and fills the args array by Position before it calls the creator. None of them has
        /// a default value, so a missing member leaves that argument at the default for its type.
        /// </summary>
        private static JsonParameterInfoValues[] EntryAssemblyInformationCtorParamInit()
        {
            return
            [
                new()
                {
                    Name = "Name",
                    ParameterType = typeof(global::System.String),
                    Position = 0,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "Version",
                    ParameterType = typeof(global::System.String),
                    Position = 1,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "TargetFramework",
                    ParameterType = typeof(global::System.String),
                    Position = 2,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "Configuration",
                    ParameterType = typeof(global::System.String),
                    Position = 3,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
            ];
        }

        #endregion

        #region FrameworkInformation
        /// <summary>
        /// Looks the type info up through Options once and stores it in the backing field. Later
        /// reads return the same cached instance.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation> FrameworkInformation => _FrameworkInformation ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation));

        /// <summary>
        /// Follows the same steps as Create_EntryAssemblyInformation, but for the two-argument
        /// FrameworkInformation constructor.
        /// </summary>
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation> Create_FrameworkInformation(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation>? jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation>
                {
                    // args[0] is cast to string for Framework and args[1] to System.Version for
                    // FrameworkVersion, following the Positions in
                    // FrameworkInformationCtorParamInit.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation((global::System.String)args[0]!, (global::System.Version)args[1]!),
                    PropertyMetadataInitializer = _ => FrameworkInformationPropInit(options),
                    ConstructorParameterMetadataInitializer = FrameworkInformationCtorParamInit,
                    SerializeHandler = FrameworkInformationSerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Two descriptors, in constructor order. The second is typed as System.Version, so its
        /// value is handled with the metadata for Version rather than written as plain text here.
        /// </summary>
        private static JsonPropertyInfo[] FrameworkInformationPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[2];

            JsonPropertyInfoValues<global::System.String> infoValues0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation)obj).Framework,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling =  null,
                PropertyName = "Framework",
                JsonPropertyName = null,
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, infoValues0);

            // The setter throws here as well, so FrameworkVersion can only be supplied through
            // constructor position 1.
            JsonPropertyInfoValues<global::System.Version> infoValues1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation)obj).FrameworkVersion,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling =  null,
                PropertyName = "FrameworkVersion",
                JsonPropertyName = null,
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, infoValues1);

            return properties;
        }

        /// <summary>
        /// A null instance becomes a JSON null. Otherwise Framework is written as a string and
        /// FrameworkVersion is passed to the serializer.
        /// </summary>
        private void FrameworkInformationSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_Framework, value.Framework);
            // The property name has to be written before Serialize is called, because that call
            // writes only the value.
            writer.WritePropertyName(PropName_FrameworkVersion);
            // The Version value is handed to JsonSerializer together with this context's Version
            // type info, so its format follows that metadata rather than a plain string write.
            JsonSerializer.Serialize(writer, value.FrameworkVersion, Version);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Parameter names and positions must match FrameworkInformationPropInit and the creator's
        /// argument order, with Framework at 0 and FrameworkVersion at 1.
        /// </summary>
        private static JsonParameterInfoValues[] FrameworkInformationCtorParamInit()
        {
            return
            [
                new()
                {
                    Name = "Framework",
                    ParameterType = typeof(global::System.String),
                    Position = 0,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
                new()
                {
                    Name = "FrameworkVersion",
                    ParameterType = typeof(global::System.Version),
                    Position = 1,
                    HasDefaultValue = false,
                    DefaultValue = null,
                },
            ];
        }
        #endregion

        #region PingPongMessage
        /// <summary>
        /// Looks up the PingPongMessage type info through Options on first access and returns the
        /// cached instance after that.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.PingPongMessage> PingPongMessage => _PingPongMessage ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.PingPongMessage>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Target.PingPongMessage));

        #endregion
    }
}
