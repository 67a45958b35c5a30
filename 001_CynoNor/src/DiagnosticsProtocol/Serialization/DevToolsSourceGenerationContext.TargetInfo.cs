/*
 * Supplies the System.Text.Json metadata and fast write paths that let the serializer context turn
 * TargetInfo, TargetInfo arrays and TargetDisconnectedEvent values into JSON, and rebuild
 * TargetInfo from JSON, without reflection. Public properties lazily fetch type info from Options
 * and cache it in fields. The Create methods build that info from property and
 * constructor-parameter tables. The SerializeHandler methods write JSON straight to a
 * Utf8JsonWriter, and the array handler reuses the single-item handler for each element.
 */
#pragma warning disable CS8669 // Allow nullable reference types
#nullable enable annotations
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using global::System;
    using global::System.Buffers;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.Collections.ObjectModel;
    using global::System.Collections.Specialized;
    using global::System.ComponentModel;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Net;
    using global::System.Numerics;
    using global::System.Reflection;
    using global::System.Runtime.CompilerServices;
    using global::System.Text;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {

        /// <summary>
        /// The first read asks Options for the TargetInfo type info and stores it in _TargetInfo;
        /// later reads return the cached instance. The ??= is not synchronized, so two threads
        /// reading at once may both resolve it, and the last write wins.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo> TargetInfo => _TargetInfo ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo> Create_TargetInfo(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If this call hands back a type info through its out parameter, all of the metadata
            // building below is skipped. Only the resolver stamp at the end is still applied.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo>
                {
                    // No parameterless creator is given, so reading JSON must build TargetInfo
                    // through its four-argument constructor. args is indexed by the Position
                    // values in TargetInfoCtorParamInit. If the parameters were reordered there
                    // but not in this lambda, the casts would throw InvalidCastException, or two
                    // strings could be swapped without any error.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo((string)args[0], (global::System.DateTimeOffset)args[1], (global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)args[2], (global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities)args[3]),
                    PropertyMetadataInitializer = _ => TargetInfoPropInit(options),
                    ConstructorParameterMetadataInitializer = TargetInfoCtorParamInit,
                    SerializeHandler = TargetInfoSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo>(options, objectInfo);
                // A null value means no per-type number rule, so number handling falls back to
                // whatever Options specifies.
                jsonTypeInfo.NumberHandling = null;
            }

            // This is set on both paths, including the one from the runtime-converter check, so
            // the returned info is always tied to this context as its resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds one JsonPropertyInfo per TargetInfo property, in the order TargetId,
        /// ConnectionTime, Product, Capabilities. The array size of 4 must match the number of
        /// slots filled below.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] TargetInfoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                // Every setter in this table throws InvalidOperationException. Values can only
                // enter a TargetInfo through the constructor, so a deserializer that tried to
                // assign a property afterwards would fail instead of quietly mutating the object.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo)obj).TargetId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TargetId",
                JsonPropertyName = null
            };
            // PropertyName is the CLR name. With JsonPropertyName left null, the JSON name comes
            // from that name after any naming policy in options is applied.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            // ConnectionTime is a DateTimeOffset value type, so its getter boxes the value when it
            // is called through the object-typed delegate.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTimeOffset>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo)obj).ConnectionTime,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ConnectionTime",
                JsonPropertyName = null
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset>(options, info1);

            // Product and Capabilities are given no converter here. Their converters are resolved
            // from options when the property info is created.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo)obj).Product,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Product",
                JsonPropertyName = null
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation>(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo)obj).Capabilities,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Capabilities",
                JsonPropertyName = null
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities>(options, info3);

            // The returned array order also sets the default order in which properties are written
            // when this fast handler is not used.
            return properties;
        }

        /// <summary>
        /// Each Name matches a property name so that a JSON property read for that member is routed
        /// to the constructor argument at the same Position.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] TargetInfoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                // TargetId, ConnectionTime and Product have no default value. Capabilities is the
                // only parameter marked HasDefaultValue, and its default is
                // default(TargetCapabilities), which the constructor receives when the JSON has no
                // Capabilities member.
                Name = "TargetId",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(string)!
            },
            new()
            {
                Name = "ConnectionTime",
                ParameterType = typeof(global::System.DateTimeOffset),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(global::System.DateTimeOffset)!
            },
            new()
            {
                Name = "Product",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation)!
            },
            new()
            {
                Name = "Capabilities",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities)!
            }
        };

        /// <summary>
        /// Writes a null TargetInfo as the JSON literal null. Otherwise it writes an object whose
        /// members always appear in the fixed order TargetId, ConnectionTime, Product,
        /// Capabilities, using the pre-encoded PropName_ names.
        /// </summary>
        private void TargetInfoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_TargetId, value.TargetId);
            // Utf8JsonWriter writes a DateTimeOffset as an ISO 8601 string that keeps the offset,
            // so for example an offset of +02:00 is written out rather than converted to UTC.
            writer.WriteString(PropName_ConnectionTime, value.ConnectionTime);
            // The property name must be written on its own before the nested handler runs, because
            // that handler writes only a value, either null or an object.
            writer.WritePropertyName(PropName_Product);
            ProductInformationSerializeHandler(writer, value.Product);
            writer.WritePropertyName(PropName_Capabilities);
            TargetCapabilitiesSerializeHandler(writer, value.Capabilities);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Caches the TargetInfo[] type info in _TargetInfoArray the same lazy way as the
        /// TargetInfo property above.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]> TargetInfoArray => _TargetInfoArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]> Create_TargetInfoArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]>
                {
                    // A null ObjectCreator leaves array allocation to CreateArrayInfo. Elements
                    // are read through the TargetInfo metadata.
                    ObjectCreator = null,
                    SerializeHandler = TargetInfoArraySerializeHandler
                };

                // The generic argument is the element type, TargetInfo, not the array type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// A null array becomes null and an empty array becomes []. Each element goes through
        /// TargetInfoSerializeHandler, so a null slot is written as null, and for example a
        /// two-item array gives [{...},null].
        /// </summary>
        private void TargetInfoArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            // Indexing by Length writes the elements in array order with no copy or enumerator.
            for (int i = 0; i < value.Length; i++)
            {
                TargetInfoSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes a TargetDisconnectedEvent as an object with only TargetId, reusing the same
        /// PropName_TargetId name as TargetInfo. A null event is written as JSON null.
        /// </summary>
        private void TargetDisconnectedEventSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_TargetId, value.TargetId);

            writer.WriteEndObject();
        }

        /// <summary>
        /// TargetDisconnectedEvent is rebuilt through a one-argument constructor. TargetId sits at
        /// Position 0 and has no default value.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] TargetDisconnectedEventCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "TargetId",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(string)!
            }
        };

        /// <summary>
        /// Caches the TargetLogEvent type info in _TargetLogEvent on first read. Later reads return
        /// the stored instance without going back to Options.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetLogEvent> TargetLogEvent => _TargetLogEvent ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetLogEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetLogEvent));
    }
}
