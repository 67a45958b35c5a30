/*
 * Supplies System.Text.Json metadata and direct writers for two protocol types: an event
 * definition and a variant that carries a remote exception. For each type, a property initializer
 * describes the members the serializer reads, and a constructor-parameter table tells
 * deserialization which constructor argument each JSON value fills, by position. A serialize
 * handler writes the object straight to a Utf8JsonWriter in the same member order as the property
 * table. The ExceptionValueVariant accessor resolves its type info through Options once and caches
 * it. Create_ExceptionValueVariant yields to a converter registered at runtime when one exists.
 */
#pragma warning disable CS8669 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Numerics;
    using System.Runtime.CompilerServices;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using CynoNor.DiagnosticsProtocol.Runtime;
    using CynoNor.DiagnosticsProtocol.Target;
    using CynoNor.DiagnosticsProtocol.Tree;
    using CynoNor.DiagnosticsProtocol.Visual;
    using CynoNor.DiagnosticsProtocol.Application;
    using CynoNor.DiagnosticsProtocol.Composition;
    using CynoNor.DiagnosticsProtocol.Profiler;
    using CynoNor.DiagnosticsProtocol.Debugger;
    using CynoNor.DiagnosticsProtocol.IDE;

    /// <summary>
    /// Source generated JsonSerializerContext for all the types used in the DevTools protocol.
    /// </summary>
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the six property descriptors for EventDefinition. The first two are declared on
        /// EventDefinition itself, and the next four are read through a cast to MemberDefinition,
        /// so EventDefinition must be assignable to MemberDefinition or those getters fail at
        /// serialization time.
        /// </summary>
        private static JsonPropertyInfo[] EventDefinitionPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[6];
            var info0 = new JsonPropertyInfoValues<TypeReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(EventDefinition),
                Converter = null,
                Getter = static obj => ((EventDefinition)obj).EventArgsType,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "EventArgsType",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Marks the property as required, so deserializing JSON that lacks EventArgsType fails
            // instead of passing a default to the constructor.
            properties[0].IsRequired = true;
            var info1 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(EventDefinition),
                Converter = null,
                Getter = static obj => ((EventDefinition)obj).IsRouted,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsRouted",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            var info2 = new JsonPropertyInfoValues<MemberId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(MemberDefinition),
                Converter = null,
                Getter = static obj => ((MemberDefinition)obj).Id,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            var info3 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(MemberDefinition),
                Converter = null,
                Getter = static obj => ((MemberDefinition)obj).Name,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            var info4 = new JsonPropertyInfoValues<TypeReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(MemberDefinition),
                Converter = null,
                Getter = static obj => ((MemberDefinition)obj).DeclaringType,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DeclaringType",
                JsonPropertyName = null
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
            // DeclaringType is required too. Id, Name and IsRouted are not marked, so JSON missing
            // them still deserializes.
            properties[4].IsRequired = true;
            var info5 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(MemberDefinition),
                Converter = null,
                Getter = static obj => ((MemberDefinition)obj).FullName,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FullName",
                JsonPropertyName = null
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);
            return properties;
        }

        /// <summary>
        /// Writes EventDefinition in the same order as the property table: EventArgsType, IsRouted,
        /// Id, Name, DeclaringType, FullName. Reordering these calls changes the JSON output order.
        /// </summary>
        private void EventDefinitionSerializeHandler(Utf8JsonWriter writer, EventDefinition? value)
        {
            if (value == null)
            {
                // A null reference becomes a JSON null literal rather than an empty object.
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_EventArgsType);
            // TypeReference values go through JsonSerializer with the context's TypeReference
            // metadata. MemberId, by contrast, is written by its own handler in this class.
            JsonSerializer.Serialize(writer, value.EventArgsType, TypeReference);
            writer.WriteBoolean(PropName_IsRouted, value.IsRouted);
            writer.WritePropertyName(PropName_Id);
            MemberIdSerializeHandler(writer, value.Id);
            // Name and FullName are written with WriteString, so the null case of these strings is
            // left to the writer's own behavior rather than checked here.
            writer.WriteString(PropName_Name, value.Name);
            writer.WritePropertyName(PropName_DeclaringType);
            JsonSerializer.Serialize(writer, value.DeclaringType, TypeReference);
            writer.WriteString(PropName_FullName, value.FullName);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the constructor parameters in positional order: Id at 0, Name at 1, EventArgsType
        /// at 2, IsRouted at 3 and DeclaringType at 4. The argument array handed to the object
        /// creator is indexed by these positions, so they must match the real constructor
        /// signature. For example, a JSON "IsRouted": true lands in slot 3.
        /// </summary>
        private static JsonParameterInfoValues[] EventDefinitionCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Only the first two entries set HasDefaultValue explicitly. The last three leave
                // it at false by default, so none of the five parameters has a default value.
                Name = "Id",
                ParameterType = typeof(MemberId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(MemberId)
            },
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "EventArgsType",
                ParameterType = typeof(TypeReference),
                Position = 2
            },
            new JsonParameterInfoValues
            {
                Name = "IsRouted",
                ParameterType = typeof(bool),
                Position = 3
            },
            new JsonParameterInfoValues
            {
                Name = "DeclaringType",
                ParameterType = typeof(TypeReference),
                Position = 4
            }
        };
        public JsonTypeInfo<ExceptionValueVariant> ExceptionValueVariant
        {
            // The ??= assignment caches the resolved type info on first access. Later reads return
            // the cached instance without querying Options again.
            get => _ExceptionValueVariant ??= (JsonTypeInfo<ExceptionValueVariant>)Options.GetTypeInfo(typeof(ExceptionValueVariant));
        }

        /// <summary>
        /// Creates the metadata for ExceptionValueVariant. If Options holds a custom converter for
        /// this type, the type info for that converter is used as is and the object description
        /// below is skipped.
        /// </summary>
        private JsonTypeInfo<ExceptionValueVariant> Create_ExceptionValueVariant(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<ExceptionValueVariant>(options, out JsonTypeInfo<ExceptionValueVariant> jsonTypeInfo))
            {
                // ObjectCreator is null, so there is no parameterless construction path.
                // Deserialization always builds the object through the one-argument constructor,
                // and args[0] is cast to RemoteException, which relies on the constructor
                // parameter at position 0 being of that type.
                var objectInfo = new JsonObjectInfoValues<ExceptionValueVariant>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new ExceptionValueVariant((RemoteException)args[0]),
                    PropertyMetadataInitializer = _ => ExceptionValueVariantPropInit(options),
                    ConstructorParameterMetadataInitializer = ExceptionValueVariantCtorParamInit,
                    SerializeHandler = ExceptionValueVariantSerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<ExceptionValueVariant>(options, objectInfo);
                // Null number handling leaves numeric formatting to whatever Options specifies.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set in both branches, so type info from a runtime converter is also attributed to
            // this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Describes the single Exception property. Like EventDefinition's members, it is
        /// init-only, so its setter throws and the value must arrive through the constructor.
        /// </summary>
        private static JsonPropertyInfo[] ExceptionValueVariantPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[1];
            var info0 = new JsonPropertyInfoValues<RemoteException>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ExceptionValueVariant),
                Converter = null,
                Getter = static obj => ((ExceptionValueVariant)obj).Exception,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Exception",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            return properties;
        }

        /// <summary>
        /// Writes the variant as an object with one Exception member, or as JSON null when the
        /// variant itself is null.
        /// </summary>
        private void ExceptionValueVariantSerializeHandler(Utf8JsonWriter writer, ExceptionValueVariant? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_Exception);
            // The exception is passed to RemoteExceptionSerializeHandler as is, so any null
            // Exception is handled there and not in this method.
            RemoteExceptionSerializeHandler(writer, value.Exception);
            writer.WriteEndObject();
        }
    }
}
