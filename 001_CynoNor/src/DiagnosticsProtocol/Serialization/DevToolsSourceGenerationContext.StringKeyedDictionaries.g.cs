#pragma warning disable CS9113 // Parameter is unread.

#nullable enable

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using CynoNor.DiagnosticsProtocol.Application;
    using CynoNor.DiagnosticsProtocol.Composition;
    using CynoNor.DiagnosticsProtocol.Debugger;
    using CynoNor.DiagnosticsProtocol.IDE;
    using CynoNor.DiagnosticsProtocol.Profiler;
    using CynoNor.DiagnosticsProtocol.Runtime;
    using CynoNor.DiagnosticsProtocol.Target;
    using CynoNor.DiagnosticsProtocol.Tree;
    using CynoNor.DiagnosticsProtocol.Visual;
    using System.Collections.Generic;
    using System.Numerics;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;


    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>> Create_IReadOnlyDictionaryStringResourceProviderMetadata(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>> objectInfo = new()
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>(),
                    SerializeHandler = IReadOnlyDictionaryStringResourceProviderMetadataSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>, string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void IReadOnlyDictionaryStringResourceProviderMetadataSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            foreach (global::System.Collections.Generic.KeyValuePair<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata> entry in value)
            {
                writer.WritePropertyName(entry.Key);
                this.ResourceProviderMetadataSerializeHandler(writer, entry.Value);

            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>> IReadOnlyDictionaryStringValueVariant
        {
            get => _IReadOnlyDictionaryStringValueVariant ?? (_IReadOnlyDictionaryStringValueVariant = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>> Create_IReadOnlyDictionaryStringValueVariant(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>> objectInfo = new()
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>(),
                    SerializeHandler = IReadOnlyDictionaryStringValueVariantSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>, string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void IReadOnlyDictionaryStringValueVariantSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            foreach (global::System.Collections.Generic.KeyValuePair<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant> entry in value)
            {
                writer.WritePropertyName(entry.Key);
                global::System.Text.Json.JsonSerializer.Serialize(writer, entry.Value, ValueVariant);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>> IReadOnlyDictionaryStringSupportedFrameworkCompatibility
        {
            get => _IReadOnlyDictionaryStringSupportedFrameworkCompatibility ?? (_IReadOnlyDictionaryStringSupportedFrameworkCompatibility = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>> Create_IReadOnlyDictionaryStringSupportedFrameworkCompatibility(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>> objectInfo = new()
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>(),
                    SerializeHandler = IReadOnlyDictionaryStringSupportedFrameworkCompatibilitySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>, string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void IReadOnlyDictionaryStringSupportedFrameworkCompatibilitySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            foreach (global::System.Collections.Generic.KeyValuePair<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility> entry in value)
            {
                writer.WritePropertyName(entry.Key);
                this.SupportedFrameworkCompatibilitySerializeHandler(writer, entry.Value);

            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>> IReadOnlyDictionaryStringIReadOnlyListString
        {
            get => _IReadOnlyDictionaryStringIReadOnlyListString ?? (_IReadOnlyDictionaryStringIReadOnlyListString = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>> Create_IReadOnlyDictionaryStringIReadOnlyListString(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>> objectInfo = new()
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>(),
                    SerializeHandler = IReadOnlyDictionaryStringIReadOnlyListStringSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>, string, global::System.Collections.Generic.IReadOnlyList<string>>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void IReadOnlyDictionaryStringIReadOnlyListStringSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            foreach (global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.IReadOnlyList<string>> entry in value)
            {
                writer.WritePropertyName(entry.Key);
                this.IReadOnlyListStringSerializeHandler(writer, entry.Value);

            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>> IReadOnlyDictionaryStringString
        {
            get => _IReadOnlyDictionaryStringString ?? (_IReadOnlyDictionaryStringString = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, string>)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>> Create_IReadOnlyDictionaryStringString(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<string, string>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, string>> objectInfo = new()
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, string>(),
                    SerializeHandler = IReadOnlyDictionaryStringStringSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>, string, string>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore CS9113 // Parameter is unread.
