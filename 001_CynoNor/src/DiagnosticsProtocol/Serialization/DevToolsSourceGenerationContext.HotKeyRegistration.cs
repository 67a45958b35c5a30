/*
 * Builds System.Text.Json metadata for HotKeyRegistration and LogEntry in the source-generated
 * serializer context. Each Create_ method first defers to a converter registered at runtime in the
 * options. Otherwise it assembles JsonObjectInfoValues that link a parameterized creator, lazily
 * built property and constructor-parameter metadata, and a fast-path serialize handler. The
 * creator reads its arguments by index, so each args slot must line up with the Position declared
 * in the matching constructor-parameter list.
 */
#pragma warning disable CS0612, CS0618, CS1591, SYSLIB1220, SYSLIB1221, SYSLIB1222, SYSLIB1223

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Numerics;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    using global::CynoNor.DiagnosticsProtocol.Target;
    using global::CynoNor.DiagnosticsProtocol.Runtime;
    using global::CynoNor.DiagnosticsProtocol.Visual;
    using global::CynoNor.DiagnosticsProtocol.Tree;
    using global::CynoNor.DiagnosticsProtocol.Application;
    using global::CynoNor.DiagnosticsProtocol;
    using global::CynoNor.DiagnosticsProtocol.Profiler;
    using global::CynoNor.DiagnosticsProtocol.Debugger;
    using global::CynoNor.DiagnosticsProtocol.Composition;
    using global::CynoNor.DiagnosticsProtocol.IDE;

    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration> Create_HotKeyRegistration(JsonSerializerOptions options)
        {
            // When the options hold a runtime custom converter for this type, that converter's
            // type info is used and the generated metadata below is skipped; OriginatingResolver
            // is set in both cases.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration>
                {
                    // With ObjectCreator null, deserialization goes through the parameterized
                    // creator, which sets the init-only HotKeys from args[0], the slot declared at
                    // Position 0 in HotKeyRegistrationCtorParamInit.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration()
                    {HotKeys = (IReadOnlyDictionary<string, string>)args[0]!},
                    PropertyMetadataInitializer = _ => HotKeyRegistrationPropInit(options),
                    ConstructorParameterMetadataInitializer = HotKeyRegistrationCtorParamInit,
                    SerializeHandler = HotKeyRegistrationSerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            // Records this context as the resolver that produced the type info, including when it
            // came from a runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] HotKeyRegistrationPropInit(JsonSerializerOptions options)
        {
            // The array is sized 1 because HotKeys is the only property described for this type.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[1];
            var info0 = new JsonPropertyInfoValues<IReadOnlyDictionary<string, string>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration)obj).HotKeys,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "HotKeys",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<IReadOnlyDictionary<string, string>>(options, info0);
            // Because the property is required, deserializing JSON that lacks HotKeys raises an
            // error instead of producing an object with no dictionary.
            properties[0].IsRequired = true;
            return properties;
        }

        /// <summary>
        /// Writes the object directly without metadata lookups: a null instance becomes JSON null,
        /// otherwise the output has the form {"HotKeys":{...}}.
        /// </summary>
        private void HotKeyRegistrationSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_HotKeys);
            // The dictionary body is written by the matching IReadOnlyDictionary<string,string>
            // handler, so the start and end of that inner object are its job.
            IReadOnlyDictionaryStringStringSerializeHandler(writer, value.HotKeys);
            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] HotKeyRegistrationCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Name and Position tie this entry to args[0] in the HotKeyRegistration creator;
                // changing either one without the other would misassign the value.
                Name = "HotKeys",
                ParameterType = typeof(IReadOnlyDictionary<string, string>),
                Position = 0,
            }
        };

        /// <summary>
        /// The first access resolves the type info through Options.GetTypeInfo and caches it in
        /// _LogEntry; later accesses return the cached instance.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntry> LogEntry => _LogEntry ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntry>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntry> Create_LogEntry(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.LogEntry>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntry> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.LogEntry> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.LogEntry>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Application.LogEntry((global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity)args[0]!, (global::System.DateTime)args[1]!)
                    {Template = (string?)args[2], Area = (string?)args[3], Source = (global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference?)args[4], IsSourceAttachedTreeNode = (bool)args[5]!, Exception = (global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException?)args[6], Args = (IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>?)args[7]},
                    PropertyMetadataInitializer = _ => LogEntryPropInit(options),
                    ConstructorParameterMetadataInitializer = LogEntryCtorParamInit,
                    SerializeHandler = LogEntrySerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntry>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
