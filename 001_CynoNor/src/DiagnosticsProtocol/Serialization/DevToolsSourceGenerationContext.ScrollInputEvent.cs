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
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsProtocol.IDE;

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
    public JsonTypeInfo<InputEvent> InputEvent => _InputEvent ??= (JsonTypeInfo<InputEvent>)Options.GetTypeInfo(typeof(InputEvent));
    /// <summary>
    /// ScrollInputEventSerializeHandler writes Modifiers through this contract, so a converter
    /// registered for InputEventModifiers in the options applies there too.
    /// </summary>
    public JsonTypeInfo<InputEventModifiers> InputEventModifiers => _InputEventModifiers ??= (JsonTypeInfo<InputEventModifiers>)Options.GetTypeInfo(typeof(InputEventModifiers));
    /// <summary>
    /// There are six members. The four coordinates and Relativity are declared on ScrollInputEvent,
    /// and Modifiers on the base InputEvent. This order matches both
    /// ScrollInputEventSerializeHandler and the positions in ScrollInputEventCtorParamInit.
    /// </summary>
    private static JsonPropertyInfo[] ScrollInputEventPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] properties = new JsonPropertyInfo[6];
        // All six setters throw because the members are init-only. Values reach a new
        // ScrollInputEvent through the constructor parameters instead.
        var info0 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(ScrollInputEvent),
            Converter = null,
            Getter = static obj => ((ScrollInputEvent)obj).DeltaX,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "DeltaX",
            JsonPropertyName = null
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
        var info1 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(ScrollInputEvent),
            Converter = null,
            Getter = static obj => ((ScrollInputEvent)obj).DeltaY,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "DeltaY",
            JsonPropertyName = null
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
        var info2 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(ScrollInputEvent),
            Converter = null,
            Getter = static obj => ((ScrollInputEvent)obj).X,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "X",
            JsonPropertyName = null
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
        var info3 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(ScrollInputEvent),
            Converter = null,
            Getter = static obj => ((ScrollInputEvent)obj).Y,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Y",
            JsonPropertyName = null
        };
        properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
        var info4 = new JsonPropertyInfoValues<PositionRelativity>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(ScrollInputEvent),
            Converter = null,
            Getter = static obj => ((ScrollInputEvent)obj).Relativity,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Relativity",
            JsonPropertyName = null
        };
        properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
        // DeclaringType is InputEvent because Modifiers is inherited. The getter casts to the base
        // type, which every ScrollInputEvent satisfies.
        var info5 = new JsonPropertyInfoValues<InputEventModifiers>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(InputEvent),
            Converter = null,
            Getter = static obj => ((InputEvent)obj).Modifiers,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Modifiers",
            JsonPropertyName = null
        };
        properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);
        return properties;
    }

    private void ScrollInputEventSerializeHandler(Utf8JsonWriter writer, ScrollInputEvent? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        // Utf8JsonWriter rejects NaN and infinite doubles with an ArgumentException. A non-finite
        // delta or position therefore makes the whole write fail instead of producing a named
        // literal.
        writer.WriteNumber(PropName_DeltaX, value.DeltaX);
        writer.WriteNumber(PropName_DeltaY, value.DeltaY);
        writer.WriteNumber(PropName_X, value.X);
        writer.WriteNumber(PropName_Y, value.Y);
        writer.WritePropertyName(PropName_Relativity);
        // PositionRelativity here is this context's metadata property. Going through the
        // serializer lets an enum converter in the options decide whether the value is written as
        // a number or as a name.
        JsonSerializer.Serialize(writer, value.Relativity, PositionRelativity);
        writer.WritePropertyName(PropName_Modifiers);
        JsonSerializer.Serialize(writer, value.Modifiers, InputEventModifiers);
        writer.WriteEndObject();
    }

    public JsonTypeInfo<TemplatedBindingDiagnostic> TemplatedBindingDiagnostic => _TemplatedBindingDiagnostic ??= (JsonTypeInfo<TemplatedBindingDiagnostic>)Options.GetTypeInfo(typeof(TemplatedBindingDiagnostic));
    private JsonTypeInfo<TemplatedBindingDiagnostic> Create_TemplatedBindingDiagnostic(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<TemplatedBindingDiagnostic>(options, out JsonTypeInfo<TemplatedBindingDiagnostic> jsonTypeInfo))
        {
            // There is no parameterless creator. The parameterized creator receives args in
            // constructor-parameter position order, so index 0 is Property and index 5 is
            // Validation. Reordering the parameters without reordering these casts would put
            // values into the wrong members. Assigning through an object initializer is what lets
            // the init-only members be set.
            var objectInfo = new JsonObjectInfoValues<TemplatedBindingDiagnostic>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new TemplatedBindingDiagnostic { Property = ((PropertyReference)args[0]), Mode = ((string?)args[1]), Converter = ((RuntimeObjectReference?)args[2]), ConverterParameter = ((ValueVariant?)args[3]), ConverterCulture = ((string?)args[4]), Validation = ((ExpressionValidation?)args[5]) },
                PropertyMetadataInitializer = _ => TemplatedBindingDiagnosticPropInit(options),
                ConstructorParameterMetadataInitializer = TemplatedBindingDiagnosticCtorParamInit,
                SerializeHandler = TemplatedBindingDiagnosticSerializeHandler
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<TemplatedBindingDiagnostic>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Positions 0 to 5 and the names follow the property order above. Name matching is what pairs
    /// each JSON member with its parameter, so a renamed property needs its parameter renamed too.
    /// </summary>
    private static JsonParameterInfoValues[] ScrollInputEventCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            Name = "DeltaX",
            ParameterType = typeof(double),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = 0d
        },
        new JsonParameterInfoValues
        {
            Name = "DeltaY",
            ParameterType = typeof(double),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = 0d
        },
        new JsonParameterInfoValues
        {
            Name = "X",
            ParameterType = typeof(double),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = 0d
        },
        new JsonParameterInfoValues
        {
            Name = "Y",
            ParameterType = typeof(double),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = 0d
        },
        new JsonParameterInfoValues
        {
            Name = "Relativity",
            ParameterType = typeof(PositionRelativity),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = default(PositionRelativity)
        },
        new JsonParameterInfoValues
        {
            Name = "Modifiers",
            ParameterType = typeof(InputEventModifiers),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers.None
        }
    };
}
