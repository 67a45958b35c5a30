/*
 * Supplies the serializer context with the property metadata System.Text.Json uses to write and
 * read PropertyDefinition objects without reflection. PropertyDefinitionPropInit fills a fixed
 * twelve-slot array. Seven entries read PropertyDefinition's own members, one reads a member
 * declared on PropertyReference, and four read members declared on MemberDefinition, each through
 * a static getter that casts the boxed object. The options passed in go to every
 * CreatePropertyInfo call, so naming policy, converters and ignore rules all come from that one
 * options instance. Three entries are marked required, and none of the entries can assign a value
 * to an existing object.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization {

#pragma warning disable 8767

    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the entries in a fixed order: own members first, then the PropertyReference
        /// member, then the MemberDefinition members. Each slot index stays tied to one member for
        /// as long as the array is used.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PropertyDefinitionPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The length must equal the number of slots filled below. Adding a property means
            // raising this count along with the highest index, because a slot that is never filled
            // stays null.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[12];

            // Every entry has the same shape. Converter, IgnoreCondition and NumberHandling are
            // left null, so they fall back to the options and the property's type.
            // JsonPropertyName is left null, so the JSON name comes from PropertyName after any
            // naming policy in the options; with a camel-case policy, IsAttached is written as
            // "isAttached".
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool> propInfo0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition)obj).IsAttached,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsAttached",
                JsonPropertyName = null
            };

            // CreatePropertyInfo binds the values above to the given options, producing the entry
            // the serializer actually consults for this member.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo0);
            // Because IsAttached is required, deserializing JSON that lacks this property fails
            // with a JsonException instead of quietly leaving false. Only slots 0, 7 and 10 carry
            // this flag.
            properties[0].IsRequired = true;

            // The setter here, as in every entry except FullName, throws
            // InvalidOperationException. The serializer therefore cannot fill these init-only
            // properties by assigning them after the object already exists.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?> propInfo1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition)obj).DisplayName,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DisplayName",
                JsonPropertyName = null
            };

            // DisplayName is a nullable string and is not required. An absent value is accepted,
            // and a null one is written as JSON null unless the options ignore nulls.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo1);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool> propInfo2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition)obj).IsReadOnly,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsReadOnly",
                JsonPropertyName = null
            };

            // IsReadOnly is a bool like IsAttached, but it is not required, so JSON without it is
            // not rejected by this entry.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo2);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant?> propInfo3 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition)obj).DefaultValue,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DefaultValue",
                JsonPropertyName = null
            };

            // DefaultValue is typed as a nullable ValueVariant. No converter is given, so the one
            // used is looked up from the options for that type.
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo3);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool> propInfo4 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition)obj).IsBrowsable,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsBrowsable",
                JsonPropertyName = null
            };

            // IsBrowsable follows the same pattern as IsReadOnly: a bool read straight from the
            // object, with no required flag.
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo4);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory> propInfo5 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition)obj).Category,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Category",
                JsonPropertyName = null
            };

            // Category is a non-nullable PropertyEditorCategory. Whether it appears as a number or
            // a name depends on the converter the options provide for that type.
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo5);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo?> propInfo6 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition)obj).EditorInfo,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "EditorInfo",
                JsonPropertyName = null
            };

            // EditorInfo is nullable and not required, so a definition without editor details
            // serializes with a null here rather than failing.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo6);

            // From this slot on, getters cast to base types. This entry reads PropertyType through
            // PropertyReference, and its DeclaringType records PropertyReference rather than
            // PropertyDefinition.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference> propInfo7 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference)obj).PropertyType,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PropertyType",
                JsonPropertyName = null
            };

            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo7);
            // PropertyType is required. JSON that omits it fails to deserialize, just as it would
            // if IsAttached were missing.
            properties[7].IsRequired = true;

            // Id is declared on MemberDefinition and typed as MemberId. It is not marked required,
            // so this entry alone does not force its presence.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId> propInfo8 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).Id,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null
            };

            properties[8] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo8);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> propInfo9 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).Name,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null
            };

            // Name is a non-nullable string yet not marked required, so this metadata does not
            // reject JSON that omits it.
            properties[9] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo9);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference> propInfo10 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).DeclaringType,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DeclaringType",
                JsonPropertyName = null
            };

            properties[10] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo10);
            // DeclaringType is required. It and PropertyType are the two TypeReference entries,
            // and they are the only required entries that are not booleans.
            properties[10].IsRequired = true;

            // FullName is the only entry with a null setter rather than a throwing one, so the
            // serializer treats it as get-only. It is written out but is never set from incoming
            // JSON.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> propInfo11 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).FullName,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FullName",
                JsonPropertyName = null
            };

            // This fills the last slot, index 11, which is the highest index the length of 12
            // allows.
            properties[11] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, propInfo11);

            // The array is returned as built. Its slot order is the only record of which member
            // each entry serves.
            return properties;
        }
    }
}
