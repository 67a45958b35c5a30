/*
 * Describes to System.Text.Json how the LogEntry record is read and written: its eight properties,
 * its eight constructor parameters, and a handler that writes an entry straight to a
 * Utf8JsonWriter. LogEntryPropInit builds the property list and LogEntryCtorParamInit the
 * constructor parameter list. Because every setter throws, reading JSON fills a LogEntry only
 * through its constructor, and the two lists are matched by name. LogEntrySerializeHandler writes
 * the same eight values in the same order, passing the nested values to sibling handlers of this
 * partial class. The file also exposes a lazily cached JsonTypeInfo for LogEntryFilter.
 */
#pragma warning disable

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using global::System;
    using global::System.Buffers;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Numerics;
    using global::System.Reflection;
    using global::CynoNor.DiagnosticsProtocol.Application;
    using global::CynoNor.DiagnosticsProtocol.Composition;
    using global::CynoNor.DiagnosticsProtocol.Debugger;
    using global::CynoNor.DiagnosticsProtocol.IDE;
    using global::CynoNor.DiagnosticsProtocol.Profiler;
    using global::CynoNor.DiagnosticsProtocol.Runtime;
    using global::CynoNor.DiagnosticsProtocol.Target;
    using global::CynoNor.DiagnosticsProtocol.Tree;
    using global::CynoNor.DiagnosticsProtocol.Visual;


    /// <summary>
    /// Provide JSON serialization support for the specified types.
    /// </summary>
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// Builds the metadata for LogEntry's eight public properties, one slot per property, in
        /// the order the type declares them. A JsonPropertyInfoValues record is filled for each
        /// property and turned into a JsonPropertyInfo with the caller's options, so converters and
        /// naming settings from those options apply. Each record casts the boxed object back to
        /// LogEntry to read the value, and its setter throws, because the properties are init-only.
        /// Changing a property of LogEntry means changing its entry here, in the constructor
        /// parameter list and in the serialize handler, all in step.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] LogEntryPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The size must equal the number of info blocks below. With eight blocks filling slots
            // 0 to 7, a ninth property would need both a larger array and a new slot.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[8];

            // Verbosity uses LogEntryVerbosity as its value type. Converter is null here and in
            // every block, so the converter registered in the options for that type is used rather
            // than one fixed per property.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>()
            {
                // The flags describe a public, non-virtual property with no JsonInclude, ignore
                // condition, number handling or extension-data role. JsonPropertyName null keeps
                // the JSON name taken from PropertyName unless the options' naming policy changes
                // it.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).Verbosity,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Verbosity",
                JsonPropertyName = null
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>(options, info0);

            // Timestamp is a DateTime value type, so it can never be null on the wire when written
            // by this metadata.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTime>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).Timestamp,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Timestamp",
                JsonPropertyName = null
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTime>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).Template,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Template",
                JsonPropertyName = null
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
            // Marking Template required makes deserialization raise a JsonException when the JSON
            // object has no Template property. The flag is set on the finished JsonPropertyInfo
            // because the values record has no field for it.
            properties[2].IsRequired = true;

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).Area,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Area",
                JsonPropertyName = null
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info3);
            // Area is required in the same way as Template. A payload missing either one is
            // rejected instead of producing an entry with a null Area.
            properties[3].IsRequired = true;

            // Source is a RuntimeObjectReference; its own contract elsewhere in this context
            // decides how it is nested.
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).Source,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Source",
                JsonPropertyName = null
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference>(options, info4);

            // IsSourceAttachedTreeNode is a plain bool. When it is absent while reading, the
            // constructor receives false, since it is not required and has no declared default.
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).IsSourceAttachedTreeNode,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IsSourceAttachedTreeNode",
                JsonPropertyName = null
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info5);

            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).Exception,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Exception",
                JsonPropertyName = null
            };
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>(options, info6);

            // Args is typed as IReadOnlyList of ValueVariant, so the options' collection handling
            // for that interface decides how the array is read back.
            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Application.LogEntry)obj).Args,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Args",
                JsonPropertyName = null
            };
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>>(options, info7);

            return properties;
        }

        /// <summary>
        /// Writes a LogEntry as one JSON object without going through the property metadata.
        /// Property names come from the PropName_ members shared across this partial class. A null
        /// entry becomes a JSON null instead of an empty object, and the method returns before
        /// writing anything else.
        /// </summary>
        private void LogEntrySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.LogEntry? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // Verbosity is written through JsonSerializer with the LogEntryVerbosity type info, so
            // whatever converter that contract carries sets its JSON form. For example, a
            // string-enum converter would produce a name rather than a number.
            writer.WritePropertyName(PropName_Verbosity);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Verbosity, LogEntryVerbosity);
            // Utf8JsonWriter writes a DateTime as an ISO 8601 string, keeping its Kind offset
            // information where it has one.
            writer.WriteString(PropName_Timestamp, value.Timestamp);
            // WriteString with a null string writes a JSON null. A Template or Area that is null
            // in memory is therefore still written, but it produces a null value in the output.
            writer.WriteString(PropName_Template, value.Template);
            writer.WriteString(PropName_Area, value.Area);
            // The name is written first and the value handed to the RuntimeObjectReference
            // handler, so that handler must emit exactly one JSON value for the object to stay
            // well formed.
            writer.WritePropertyName(PropName_Source);
            RuntimeObjectReferenceSerializeHandler(writer, value.Source);
            writer.WriteBoolean(PropName_IsSourceAttachedTreeNode, value.IsSourceAttachedTreeNode);
            // The Exception and Args values follow the same pattern as Source. Each nested handler
            // receives the raw property value, including when it is null.
            writer.WritePropertyName(PropName_Exception);
            RemoteExceptionSerializeHandler(writer, value.Exception);
            writer.WritePropertyName(PropName_Args);
            IReadOnlyListValueVariantSerializeHandler(writer, value.Args);

            // Closes the object opened above. The writes in between must stay balanced, or the
            // writer will raise an error for an invalid JSON structure.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists LogEntry's constructor parameters in position order 0 to 7, which must match the
        /// real constructor's signature. During reading, JSON properties are collected by these
        /// names and passed to the constructor at these positions. HasDefaultValue is false for all
        /// eight, so the DefaultValue entries carry no meaning. A parameter absent from the JSON
        /// receives its type's default unless the matching property is required; for example, a
        /// missing Verbosity becomes the enum's zero value.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] LogEntryCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                // Name must agree with the PropertyName of the matching property block, or the
                // JSON value would not reach this parameter.
                Name = "Verbosity",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity)!
            },
            new()
            {
                Name = "Timestamp",
                ParameterType = typeof(global::System.DateTime),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(global::System.DateTime)!
            },
            new()
            {
                Name = "Template",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default(string)!
            },
            new()
            {
                Name = "Area",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = default(string)!
            },
            new()
            {
                Name = "Source",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference)!
            },
            new()
            {
                Name = "IsSourceAttachedTreeNode",
                ParameterType = typeof(bool),
                Position = 5,
                HasDefaultValue = false,
            },
            new()
            {
                Name = "Exception",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException)!
            },
            new()
            {
                Name = "Args",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>)!
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntryFilter> LogEntryFilter
        {
            // The first read asks the context's Options to resolve the contract for LogEntryFilter
            // and casts it to the typed form. The ??= stores the result in _LogEntryFilter, so
            // later reads return the cached instance without another lookup.
            get => _LogEntryFilter ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntryFilter>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntryFilter));
        }
    }
}
#pragma warning restore
