/*
 * Supplies System.Text.Json metadata and writers for the OpenAssetRequest, RaisedHotKey and
 * ResourceEntry message types inside a JsonSerializerContext. Each public JsonTypeInfo property
 * fetches its info from Options on first use and caches it in a backing field. Each Create_ method
 * builds object metadata from property initializers, constructor-parameter tables and a direct
 * serialize handler, unless a runtime custom converter supplies the type info. Deserialization
 * builds objects through parameterized constructors, so the argument indexes in each creator must
 * agree with the Position values in the matching parameter table.
 */
#nullable disable
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using global::System;
using global::System.Collections.Generic;
using global::System.Numerics;
using global::System.Text.Json;
using global::System.Text.Json.Serialization;
using global::System.Text.Json.Serialization.Metadata;

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Writes a null request as JSON null; otherwise writes one object whose three properties
    /// always appear in this order.
    /// </summary>
    private void OpenAssetRequestSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteString(PropName_AssetUri, value.AssetUri);
        writer.WriteNumber(PropName_MaxSize, value.MaxSize);
        // Only the name is written here, so ImageOptionsSerializeHandler must write exactly one
        // JSON value to complete the property.
        writer.WritePropertyName(PropName_ImageOptions);
        ImageOptionsSerializeHandler(writer, value.ImageOptions);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Maps JSON properties to constructor arguments by Position (AssetUri 0, MaxSize 1,
    /// ImageOptions 2). Only MaxSize declares a default, which is the value passed to the
    /// constructor when the payload omits it.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] OpenAssetRequestCtorParamInit() =>
    [
        new()
        {
            Name = "AssetUri",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null
        },

        new()
        {
            Name = "MaxSize",
            ParameterType = typeof(long),
            Position = 1,
            HasDefaultValue = true,
            DefaultValue = 104857600L
        },

        new()
        {
            Name = "ImageOptions",
            ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.ImageOptions),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null
        },
    ];

    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey> RaisedHotKey
    {
        // The first read calls Options.GetTypeInfo and stores the result in _RaisedHotKey. Later
        // reads return the cached instance. The cast is needed because GetTypeInfo returns the
        // non-generic JsonTypeInfo.
        get => _RaisedHotKey ?? (_RaisedHotKey = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey)));
    }
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey> Create_RaisedHotKey(global::System.Text.Json.JsonSerializerOptions options)
    {
        // When TryGetTypeInfoForRuntimeCustomConverter yields type info, that info is used and the
        // object metadata below is never built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey((string)args[0]),
                PropertyMetadataInitializer = _ => RaisedHotKeyPropInit(options),
                ConstructorParameterMetadataInitializer = RaisedHotKeyCtorParamInit,
                SerializeHandler = RaisedHotKeySerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey>(options, objectInfo);
            // A null NumberHandling sets no per-type override, so number handling comes from the
            // options.
            jsonTypeInfo.NumberHandling = null;
        }

        // Set on both paths, so even converter-supplied info records this context as the resolver
        // that produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RaisedHotKeyPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // The array length matches the single property, Identifier.
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey),
            Converter = null,
            Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey)obj).Identifier,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Identifier",
            JsonPropertyName = null
        };

        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

        return properties;
    }

    /// <summary>
    /// Writes a null hot key as JSON null; otherwise writes an object with only Identifier.
    /// </summary>
    private void RaisedHotKeySerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteString(PropName_Identifier, value.Identifier);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Has a single entry, and its Position 0 is the args[0] read by the creator in
    /// Create_RaisedHotKey.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] RaisedHotKeyCtorParamInit() =>
    [
        new()
        {
            Name = "Identifier",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null
        },
    ];

    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry> ResourceEntry
    {
        // Same lazy caching as RaisedHotKey, backed by _ResourceEntry.
        get => _ResourceEntry ?? (_ResourceEntry = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry)));
    }
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry> Create_ResourceEntry(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry((global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)args[0], (bool)args[1], (global::CynoNor.DiagnosticsProtocol.Runtime.TypeId)args[2], (string)args[3], (global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant)args[4]),
                PropertyMetadataInitializer = _ => ResourceEntryPropInit(options),
                ConstructorParameterMetadataInitializer = ResourceEntryCtorParamInit,
                SerializeHandler = ResourceEntrySerializeHandler
            };
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>(options, objectInfo);
            // Leaves number handling to the options, as for RaisedHotKey.
            jsonTypeInfo.NumberHandling = null;
        }

        // The originating resolver is recorded for both the converter path and the object-metadata
        // path.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
