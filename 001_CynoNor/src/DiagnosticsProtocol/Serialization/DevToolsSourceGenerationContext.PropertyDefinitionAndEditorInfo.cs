/*
 * Supplies System.Text.Json metadata and direct writers for a property description record and its
 * editor info, as part of a serializer context. PropertyDefinitionSerializeHandler writes every
 * field itself, passing nested values either to sibling handlers (editor info, member id) or to
 * JsonSerializer with cached type infos (value variant, category, type references). The type-info
 * properties resolve lazily through Options.GetTypeInfo and keep the result in backing fields.
 * Each Create_ method first lets a converter registered in the options at runtime take over, and
 * only otherwise builds its own metadata. Reading a PropertyEditorInfo goes through a
 * parameterized creator, because its property setters refuse assignment.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes a definition as one JSON object in a fixed field order, which differs from the
        /// parameter order listed in PropertyDefinitionCtorParamInit. FullName is written here but
        /// has no entry in that parameter list.
        /// </summary>
        private void PropertyDefinitionSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition? value)
        {
            // A null definition becomes the JSON literal null rather than an empty object, so it
            // fills the slot after a property name the caller has already written.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteBoolean(PropName_IsAttached, value.IsAttached);
            writer.WriteString(PropName_DisplayName, value.DisplayName);
            writer.WriteBoolean(PropName_IsReadOnly, value.IsReadOnly);
            // The name is written first, then Serialize with a JsonTypeInfo writes just the value,
            // using whatever converter that type info carries.
            writer.WritePropertyName(PropName_DefaultValue);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.DefaultValue, ValueVariant);
            writer.WriteBoolean(PropName_IsBrowsable, value.IsBrowsable);
            writer.WritePropertyName(PropName_Category);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Category, PropertyEditorCategory);
            writer.WritePropertyName(PropName_EditorInfo);
            // This calls the sibling writer directly instead of going through the
            // PropertyEditorInfo type info, so a converter for PropertyEditorInfo added to the
            // options is not consulted on this path.
            PropertyEditorInfoSerializeHandler(writer, value.EditorInfo);
            writer.WritePropertyName(PropName_PropertyType);
            // PropertyType and DeclaringType share the one cached TypeReference type info, so both
            // are written the same way.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.PropertyType, TypeReference);
            writer.WritePropertyName(PropName_Id);
            // Like EditorInfo, the member id goes straight to its own handler after the name is
            // written.
            MemberIdSerializeHandler(writer, value.Id);
            writer.WriteString(PropName_Name, value.Name);
            writer.WritePropertyName(PropName_DeclaringType);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.DeclaringType, TypeReference);
            writer.WriteString(PropName_FullName, value.FullName);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the eleven constructor parameters of PropertyDefinition. Each Position must equal
        /// the argument's place in the constructor, because the deserializer fills an argument
        /// array by position before calling it.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PropertyDefinitionCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                // Only Id and Name set HasDefaultValue and DefaultValue explicitly; the later
                // entries leave those members at their defaults.
                Name = "Id",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Runtime.MemberId)!,
            },
            new()
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new()
            {
                Name = "IsAttached",
                ParameterType = typeof(bool),
                Position = 2,
            },
            new()
            {
                Name = "DisplayName",
                ParameterType = typeof(string),
                Position = 3,
            },
            new()
            {
                Name = "IsReadOnly",
                ParameterType = typeof(bool),
                Position = 4,
            },
            new()
            {
                Name = "DefaultValue",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant),
                Position = 5,
            },
            new()
            {
                Name = "IsBrowsable",
                ParameterType = typeof(bool),
                Position = 6,
            },
            new()
            {
                Name = "Category",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory),
                Position = 7,
            },
            new()
            {
                Name = "EditorInfo",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo),
                Position = 8,
            },
            new()
            {
                Name = "PropertyType",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Position = 9,
            },
            new()
            {
                Name = "DeclaringType",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Position = 10,
            }
        };

        /// <summary>
        /// On first access this asks Options.GetTypeInfo and stores the result; later reads return
        /// the stored field. If two threads read it first at the same time, both may resolve it,
        /// and the field keeps whichever assignment lands last.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory> PropertyEditorCategory
        {
            get => _PropertyEditorCategory ?? (_PropertyEditorCategory = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory> Create_PropertyEditorCategory(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When the options already hold a converter for this enum, its type info is returned
            // and the string enum converter below is never built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory> jsonTypeInfo))
            {
                // The last argument makes ExpandConverter check that the converter handles this
                // enum. A name that does not match any member fails to read instead of mapping to
                // a number.
                global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory>(), options, true);
                // CreateValueInfo wraps the converter as a single-value type info with no property
                // list, so the converter alone reads and writes the whole value as a member name.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory>(options, converter);
            }

            // Set on both branches, so even a type info that came from a runtime converter records
            // this context as its resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached the same way as PropertyEditorCategory: GetTypeInfo on first access, then the
        /// stored field.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo> PropertyEditorInfo
        {
            get => _PropertyEditorInfo ?? (_PropertyEditorInfo = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo> Create_PropertyEditorInfo(global::System.Text.Json.JsonSerializerOptions options)
        {
            // As with the category, a converter for PropertyEditorInfo supplied in the options
            // replaces all of the object metadata below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo> jsonTypeInfo))
            {
                // ObjectCreator is null, so instances are only built through the parameterized
                // creator. Its args indexes 0 to 3 must line up with the positions in
                // PropertyEditorInfoCtorParamInit, or values land in the wrong property or fail
                // the cast.
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo() { Choices = (global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.ObjectValueVariant>)args[0], IsMultiChoice = (bool)args[1], ExclusiveValues = (bool)args[2], IsPreviewableImage = (bool)args[3] },
                    PropertyMetadataInitializer = _ => PropertyEditorInfoPropInit(options),
                    ConstructorParameterMetadataInitializer = PropertyEditorInfoCtorParamInit,
                    SerializeHandler = PropertyEditorInfoSerializeHandler
                };

                // Property and parameter metadata are supplied as callbacks, so
                // PropertyEditorInfoPropInit and PropertyEditorInfoCtorParamInit run only when the
                // metadata is first needed.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo>(options, objectInfo);
                // A null NumberHandling leaves number handling to the setting in the options.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Builds the four property entries in the same order the writer at 238 emits them. Every
        /// getter reads the live property, and every setter throws, so values reach a new instance
        /// only through the creator's argument array.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PropertyEditorInfoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The array length must equal the number of entries filled below. Adding a property
            // means growing this array and adding a matching creator argument and constructor
            // parameter.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            // Converter is null, so the converter for the read-only collection of
            // ObjectValueVariant is looked up from the options by its declared type.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.ObjectValueVariant>>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo)obj).Choices,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Choices",
                JsonPropertyName = null
            };

            // Each property's JsonPropertyInfo is built at once against the same options, so
            // options changes made later do not reach these entries.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo)obj).IsMultiChoice,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsMultiChoice",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo)obj).ExclusiveValues,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ExclusiveValues",
                JsonPropertyName = null
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo)obj).IsPreviewableImage,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsPreviewableImage",
                JsonPropertyName = null
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

            return properties;
        }

        /// <summary>
        /// Writes editor info as an object with Choices followed by three flags. A null value
        /// becomes JSON null, which is what the call at 24 relies on when EditorInfo is absent.
        /// </summary>
        private void PropertyEditorInfoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_Choices);
            // Choices is handed to the collection writer, which decides how a null or empty
            // collection is written.
            IReadOnlyCollectionObjectValueVariantSerializeHandler(writer, value.Choices);
            // The three flags are written as plain booleans, in the same order as entries 1 to 3
            // in PropertyEditorInfoPropInit.
            writer.WriteBoolean(PropName_IsMultiChoice, value.IsMultiChoice);
            writer.WriteBoolean(PropName_ExclusiveValues, value.ExclusiveValues);
            writer.WriteBoolean(PropName_IsPreviewableImage, value.IsPreviewableImage);
            writer.WriteEndObject();
        }
    }
}
