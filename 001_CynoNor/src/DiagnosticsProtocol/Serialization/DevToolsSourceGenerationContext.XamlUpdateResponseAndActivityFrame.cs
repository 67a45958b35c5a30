/*
 * Builds System.Text.Json metadata for XamlUpdateResponse and PerformanceActivityFrame on this
 * serializer context. Each Create_ method first looks for a runtime custom converter in the
 * options. Failing that, it assembles object info from a constructor delegate, a property
 * initializer and constructor-parameter descriptions. Property setters throw, so deserialization
 * fills values only through the constructor args array. XamlUpdateResponse also has a direct write
 * path that emits its three fields without going through the property metadata. The
 * PerformanceActivityFrame property caches its type info after the first lookup through Options.
 */
#pragma warning disable CS0618

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Numerics;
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

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Returns type info for XamlUpdateResponse, preferring a converter registered in the options
    /// and otherwise building object metadata; in both cases the result is stamped with this
    /// context as its originating resolver.
    /// </summary>
    private JsonTypeInfo<XamlUpdateResponse> Create_XamlUpdateResponse(JsonSerializerOptions options)
    {
        // When the options carry a custom converter for this type, that converter's type info is
        // used as is and none of the metadata below is built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<XamlUpdateResponse>(options, out JsonTypeInfo<XamlUpdateResponse> jsonTypeInfo))
        {
            // With ObjectCreator null there is no parameterless path, so every deserialized
            // instance comes from the args delegate, whose indexes 0, 1 and 2 must line up with
            // the Position values in XamlUpdateResponseCtorParamInit.
            JsonObjectInfoValues<XamlUpdateResponse> objectInfo = new JsonObjectInfoValues<XamlUpdateResponse>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = (object[] args) =>
                new XamlUpdateResponse((bool)args[0], (XamlTargetResult[])args[1], (string)args[2]),
                PropertyMetadataInitializer = (JsonSerializerContext _) => XamlUpdateResponsePropInit(options),
                ConstructorParameterMetadataInitializer = XamlUpdateResponseCtorParamInit,
                SerializeHandler = XamlUpdateResponseSerializeHandler
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<XamlUpdateResponse>(options, objectInfo);
            // Null means no per-type number handling override, so the options' setting applies.
            jsonTypeInfo.NumberHandling = null;
        }
        // Set on both branches, including the converter one, so callers can tell which resolver
        // produced the info.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Describes the three public properties in the order Success, TargetResults, ErrorMessage;
    /// each exposes a getter only, because the values are supplied through the constructor.
    /// </summary>
    private static JsonPropertyInfo[] XamlUpdateResponsePropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[3];

        // The setter throws if ever called; reading goes through the constructor parameters, so
        // this path is not reached during normal deserialization.
        var info0 = new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(XamlUpdateResponse),
            Converter = null,
            Getter = static obj => ((XamlUpdateResponse)obj).Success,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Success",
            JsonPropertyName = null
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        // TargetResults is typed as a nullable array here, matching the constructor parameter's
        // null default.
        var info1 = new JsonPropertyInfoValues<XamlTargetResult[]?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(XamlUpdateResponse),
            Converter = null,
            Getter = static obj => ((XamlUpdateResponse)obj).TargetResults,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "TargetResults",
            JsonPropertyName = null
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(XamlUpdateResponse),
            Converter = null,
            Getter = static obj => ((XamlUpdateResponse)obj).ErrorMessage,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ErrorMessage",
            JsonPropertyName = null
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

        return properties;
    }

    /// <summary>
    /// Writes XamlUpdateResponse straight to the writer in a fixed field order; a renamed or added
    /// property must be mirrored here as well as in the property metadata.
    /// </summary>
    private void XamlUpdateResponseSerializeHandler(Utf8JsonWriter writer, XamlUpdateResponse? value)
    {
        // A null response becomes the JSON literal null rather than an empty object.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteBoolean(PropName_Success, value.Success);
        writer.WritePropertyName(PropName_TargetResults);
        // The property name is written first and the array handler then writes the value, so the
        // two calls must stay paired and in this order.
        XamlTargetResultArraySerializeHandler(writer, value.TargetResults);
        // Utf8JsonWriter.WriteString writes a JSON null when ErrorMessage is null, so the key is
        // always present.
        writer.WriteString(PropName_ErrorMessage, value.ErrorMessage);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Position values index into the args array built for the constructor delegate; for JSON
    /// {"Success":true}, TargetResults and ErrorMessage take their null defaults, giving args
    /// [true, null, null].
    /// </summary>
    private static JsonParameterInfoValues[] XamlUpdateResponseCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            // Success has no default value, unlike the two later parameters.
            Name = "Success",
            ParameterType = typeof(bool),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = false
        },
        new JsonParameterInfoValues
        {
            Name = "TargetResults",
            ParameterType = typeof(XamlTargetResult[]),
            Position = 1,
            HasDefaultValue = true,
            DefaultValue = null
        },
        new JsonParameterInfoValues
        {
            Name = "ErrorMessage",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = true,
            DefaultValue = null
        }
    };

    /// <summary>
    /// Resolves PerformanceActivityFrame's type info through Options on first access and stores it;
    /// two threads racing here may each resolve and assign, and the last store wins.
    /// </summary>
    public JsonTypeInfo<PerformanceActivityFrame> PerformanceActivityFrame => _PerformanceActivityFrame ?? (_PerformanceActivityFrame = (JsonTypeInfo<PerformanceActivityFrame>)Options.GetTypeInfo(typeof(PerformanceActivityFrame)));

    /// <summary>
    /// Same pattern as Create_XamlUpdateResponse, with PerformanceActivityFrameSerializeHandler as
    /// the direct write path.
    /// </summary>
    private JsonTypeInfo<PerformanceActivityFrame> Create_PerformanceActivityFrame(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<PerformanceActivityFrame>(options, out JsonTypeInfo<PerformanceActivityFrame> jsonTypeInfo))
        {
            // Only Source and Timestamp go to the constructor; args[2] is assigned to Items
            // through an object initializer after construction, so Items still needs position 2 in
            // the parameter metadata.
            JsonObjectInfoValues<PerformanceActivityFrame> objectInfo = new JsonObjectInfoValues<PerformanceActivityFrame>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = (object[] args) =>
                new PerformanceActivityFrame((string)args[0], (DateTimeOffset)args[1]) { Items = (IReadOnlyCollection<PerformanceActivityFrameItem>)args[2] },
                PropertyMetadataInitializer = (JsonSerializerContext _) => PerformanceActivityFramePropInit(options),
                ConstructorParameterMetadataInitializer = PerformanceActivityFrameCtorParamInit,
                SerializeHandler = PerformanceActivityFrameSerializeHandler
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<PerformanceActivityFrame>(options, objectInfo);
            // No per-type override, so number handling comes from the options.
            jsonTypeInfo.NumberHandling = null;
        }
        // Marks this context as the source of the info even when a custom converter supplied it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Lists Source, Timestamp and Items with getters only; any attempt to set them through this
    /// metadata throws, since values arrive through the parameterized creator.
    /// </summary>
    private static JsonPropertyInfo[] PerformanceActivityFramePropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[3];

        var info0 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(PerformanceActivityFrame),
            Converter = null,
            Getter = static obj => ((PerformanceActivityFrame)obj).Source,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Source",
            JsonPropertyName = null
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        // Timestamp is a non-nullable DateTimeOffset, and the creator unboxes args[1] directly
        // into it.
        var info1 = new JsonPropertyInfoValues<DateTimeOffset>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(PerformanceActivityFrame),
            Converter = null,
            Getter = static obj => ((PerformanceActivityFrame)obj).Timestamp,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Timestamp",
            JsonPropertyName = null
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        // Items is declared through the read-only collection interface, which is the type the
        // creator casts args[2] to.
        var info2 = new JsonPropertyInfoValues<IReadOnlyCollection<PerformanceActivityFrameItem>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(PerformanceActivityFrame),
            Converter = null,
            Getter = static obj => ((PerformanceActivityFrame)obj).Items,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Items",
            JsonPropertyName = null
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

        // The array order Source, Timestamp, Items fixes the order the metadata presents the
        // properties in.
        return properties;
    }

}
