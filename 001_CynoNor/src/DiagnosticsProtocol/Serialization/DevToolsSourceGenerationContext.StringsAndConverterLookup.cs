/*
 * Builds System.Text.Json metadata for string, string arrays and uint, plus the converter lookup
 * that these factories consult first. Each Create_ method asks
 * TryGetTypeInfoForRuntimeCustomConverter whether some entry in options.Converters handles the
 * type. If one does, the type is treated as a plain value written and read by that converter.
 * Otherwise the built-in string or uint converter, or array metadata, is used. Every result
 * records this context as its OriginatingResolver, and the public properties cache what
 * Options.GetTypeInfo returns on first access.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization;

#pragma warning disable

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
    private JsonTypeInfo<string> Create_String(JsonSerializerOptions options)
    {
        // A converter registered for string in the options takes precedence over the built-in
        // StringConverter.
        if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out JsonTypeInfo<string> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<string>(options, JsonMetadataServices.StringConverter);
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// The first read resolves through Options, so the cached value is the same instance the
    /// options hold; later reads return the stored field.
    /// </summary>
    public JsonTypeInfo<string[]> StringArray => _StringArray ??= (JsonTypeInfo<string[]>)Options.GetTypeInfo(typeof(string[]));

    private JsonTypeInfo<string[]> Create_StringArray(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<string[]>(options, out JsonTypeInfo<string[]> jsonTypeInfo))
        {
            // SerializeHandler gives a direct write path for string arrays and bypasses
            // per-element converter lookup on output.
            JsonCollectionInfoValues<string[]> objectInfo = new()
            {
                ObjectCreator = null,
                SerializeHandler = StringArraySerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateArrayInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// A null array becomes JSON null, and each element is written as a JSON string; for example,
    /// new[] { "a", "b" } writes ["a","b"].
    /// </summary>
    private void StringArraySerializeHandler(Utf8JsonWriter writer, string[]? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();
        for (int i = 0; i < value.Length; i++)
        {
            writer.WriteStringValue((string)value[i]);
        }

        writer.WriteEndArray();
    }

    public JsonTypeInfo<UInt32> UInt32 => _UInt32 ??= (JsonTypeInfo<global::System.UInt32>)Options.GetTypeInfo(typeof(global::System.UInt32));

    private JsonTypeInfo<UInt32> Create_UInt32(JsonSerializerOptions options)
    {
        // As with string, a user converter that reports it can handle uint replaces
        // UInt32Converter.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.UInt32>(options, out JsonTypeInfo<uint> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<uint>(options, JsonMetadataServices.UInt32Converter);
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    protected override JsonSerializerOptions? GeneratedSerializerOptions { get; } = s_defaultOptions;

    public DevToolsSourceGenerationContext() : base(null)
    {

    }

    public DevToolsSourceGenerationContext(JsonSerializerOptions options) : base(options)
    {

    }

    private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
    {
        // Only a non-null converter counts as a match; otherwise the out value is null and the
        // caller builds default metadata.
        JsonConverter? converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
        if (converter != null)
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
            return true;
        }

        jsonTypeInfo = null!;
        return false;
    }

    private static JsonConverter? GetRuntimeConverterForType(Type type, JsonSerializerOptions options)
    {
        // The list is scanned in order, so when several converters accept the type, the earliest
        // registered one wins.
        for (int i = 0; i < options.Converters.Count; i++)
        {
            JsonConverter? converter = options.Converters[i];
            // The null-conditional call skips null entries, and comparing with true turns the
            // nullable result into a plain test.
            if (converter?.CanConvert(type) == true)
            {
                // CanConvert has just returned true, so the check is not repeated.
                return ExpandConverter(type, converter, options, validateCanConvert: false);
            }
        }

        return null;
    }

    private static JsonConverter ExpandConverter(Type type, JsonConverter converter, JsonSerializerOptions options, bool validateCanConvert = true)
    {
        if (validateCanConvert && !converter.CanConvert(type))
        {
            throw new InvalidOperationException(string.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
        }

        // A factory is replaced by the concrete converter it creates for this exact type;
        // returning null or another factory throws instead of looping.
        if (converter is JsonConverterFactory factory)
        {
            converter = factory.CreateConverter(type, options)!;
            if (converter == null || converter is JsonConverterFactory)
            {
                throw new InvalidOperationException(string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
            }
        }

        return converter;
    }

    public override JsonTypeInfo? GetTypeInfo(Type type)
    {
        // Unresolvable types yield null rather than an exception, because TryGetTypeInfo leaves
        // the out value null on failure.
        Options.TryGetTypeInfo(type, out JsonTypeInfo? typeInfo);
        return typeInfo;
    }
}
