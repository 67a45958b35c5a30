/*
 * Supplies System.Text.Json contract metadata for RuntimeObjectId, its nullable form,
 * RuntimeObjectReference and RemoteException, inside a JsonSerializerContext that also acts as an
 * IJsonTypeInfoResolver. Each public property reads its JsonTypeInfo lazily from
 * Options.GetTypeInfo and keeps it in a backing field, so later reads reuse that instance. The
 * Create_ methods assemble metadata from an object creator, a deferred property-initializer
 * callback and a serialize handler that writes JSON straight to a Utf8JsonWriter. Warning 8669 is
 * disabled for the whole file and restored after the namespace closes.
 */
#pragma warning disable 8669

using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsProtocol.IDE;
using System;
using System.Buffers;
using System.Buffers.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId> RuntimeObjectId
        {
            // The first read asks Options for the type info and stores the cast result, and every
            // later read returns the stored instance. The cast relies on Options handing back type
            // info built for RuntimeObjectId.
            get => _RuntimeObjectId ?? (_RuntimeObjectId = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId> Create_RuntimeObjectId(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When this call returns true, its out value is used as it is. Object metadata is
            // assembled below only when it returns false.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId> jsonTypeInfo))
            {
                // There is no parameterized-constructor creator and no constructor parameter
                // metadata, so deserialization starts from the parameterless constructor and fills
                // Value through its setter. The property initializer is a callback, so the
                // property array is built only when the library asks for it, using the same
                // options passed in here.
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId> objectInfo = new()
                {
                    ObjectCreator = static () => new global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => RuntimeObjectIdPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = RuntimeObjectIdSerializeHandler
                };

                // Builds the object contract from the values above. Leaving NumberHandling null
                // lets the options decide how numbers are read and written for this type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            // Marks this context as the resolver that produced the type info. This is done on both
            // branches, including when the out value came from the call above.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RuntimeObjectIdPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // RuntimeObjectId exposes exactly one serialized member, so the array has a single
            // slot.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)obj).Value,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>(obj).Value = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Value",
                JsonPropertyName = null
            };

            // The property info is typed int to match the Value getter and setter declared above.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info0);
            return properties;
        }

        private void RuntimeObjectIdSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId value)
        {
            // Writes the struct as a one-member object. For example, Value 42 becomes
            // {"Value":42}. No null check is needed here because a struct value is never null.
            writer.WriteStartObject();
            writer.WriteNumber(PropName_Value, value.Value);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>> NullableRuntimeObjectId
        {
            get => _NullableRuntimeObjectId ?? (_NullableRuntimeObjectId = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>>)Options.GetTypeInfo(typeof(global::System.Nullable<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>> Create_NullableRuntimeObjectId(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Nullable<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>> jsonTypeInfo))
            {
                // The nullable converter wraps RuntimeObjectId's own handling. A null Nullable is
                // written as JSON null, and a present value is written in the same object form as
                // RuntimeObjectId.
                global::System.Text.Json.Serialization.JsonConverter converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>(options);
                // A value contract has no per-property metadata. All reading and writing goes
                // through the converter obtained above.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.Nullable<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference> RuntimeObjectReference
        {
            // Follows the same lazy, cached lookup as the other properties. Here the type is
            // RuntimeObjectReference.
            get => _RuntimeObjectReference ?? (_RuntimeObjectReference = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference)));
        }

        /// <summary>
        /// Declares four string or collection members in the order Type, Message, StackTrace,
        /// InnerExceptions. Index i in the array matches info i.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RemoteExceptionPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException)obj).Type,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Type",
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException)obj).Message,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Message",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException)obj).StackTrace,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "StackTrace",
                JsonPropertyName = null
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
            // InnerExceptions holds further RemoteException instances, so the contract is
            // recursive. Each inner exception carries its own Type, Message, StackTrace and
            // InnerExceptions.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException)obj).InnerExceptions,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "InnerExceptions",
                JsonPropertyName = null
            };

            // The property info's generic type must match the declared IReadOnlyCollection type
            // for the getter above to fit.
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>>(options, info3);
            return properties;
        }

        private void RemoteExceptionSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException value)
        {
            // RemoteException can be null, unlike RuntimeObjectId. In that case a bare JSON null
            // replaces the object, and no braces are written.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // When a string passed to WriteString is null, the writer emits a JSON null for that
            // property, so "Type", "Message" and "StackTrace" always appear in the output.
            writer.WriteString(PropName_Type, value.Type);
            writer.WriteString(PropName_Message, value.Message);
            writer.WriteString(PropName_StackTrace, value.StackTrace);
            // The name must be written before the nested value, because the collection handler
            // writes only the value that follows it.
            writer.WritePropertyName(PropName_InnerExceptions);
            IReadOnlyCollectionRemoteExceptionSerializeHandler(writer, value.InnerExceptions);
            // The object always has four members in fixed order. For example:
            // {"Type":"...","Message":"...","StackTrace":null,"InnerExceptions":...}.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes four constructor parameters whose names and positions 0 to 3 match the four
        /// properties. System.Text.Json pairs constructor parameters with JSON properties by name.
        /// None of them has a default value, so each is passed explicitly.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] RemoteExceptionCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Type",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "Message",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "StackTrace",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "InnerExceptions",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null
            }
        };
    }
}
#pragma warning restore 8669
