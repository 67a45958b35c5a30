/*
 * Describes to System.Text.Json how to read and write a ValueStoreDiagnosticFrame without
 * reflection. It supplies per-property metadata with getters, a constructor parameter list for
 * building instances from JSON, and a direct writer that emits the six properties in a fixed
 * order. Nested values (the frame type enum, TypeReference and the setters dictionary) are handed
 * to their own type infos on this context, which are looked up through Options on first use and
 * then cached. FrameType is written as its member name via JsonStringEnumConverter unless the
 * options already supply a runtime converter for that enum.
 */
using System;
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

namespace CynoNor.DiagnosticsProtocol.Serialization
{
#pragma warning disable 0219, 0162

    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {
		/// <summary>
		/// Property metadata is built in the same order as the constructor parameters and the
		/// writer. IsRequired is set by array index below, so inserting or reordering properties
		/// must keep those indices pointing at IsActive and Setters.
		/// </summary>
		private static JsonPropertyInfo[] ValueStoreDiagnosticFramePropInit(JsonSerializerOptions options)
		{
			// Every setter throws because the properties are init-only. Reading goes through the
			// constructor parameters from ValueStoreDiagnosticFrameCtorParamInit instead, which
			// the serializer pairs with these properties by name. A null Converter means the
			// property type's own metadata from the options is used.
			var info0 = new JsonPropertyInfoValues<Visual.ValueStoreDiagnosticFrameType>
			{
				IsProperty = true,
				IsPublic = true,
				IsVirtual = false,
				DeclaringType = typeof(Visual.ValueStoreDiagnosticFrame),
				Converter = null,
				Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame)obj).FrameType,
				Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
				IgnoreCondition = null,
				HasJsonInclude = false,
				IsExtensionData = false,
				NumberHandling = null,
				PropertyName = "FrameType",
				JsonPropertyName = null
			};
			var info1 = new JsonPropertyInfoValues<string>
			{
				IsProperty = true,
				IsPublic = true,
				IsVirtual = false,
				DeclaringType = typeof(Visual.ValueStoreDiagnosticFrame),
				Converter = null,
				Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame)obj).SourceSelector,
				Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
				IgnoreCondition = null,
				HasJsonInclude = false,
				IsExtensionData = false,
				NumberHandling = null,
				PropertyName = "SourceSelector",
				JsonPropertyName = null
			};
			var info2 = new JsonPropertyInfoValues<Runtime.TypeReference>
			{
				IsProperty = true,
				IsPublic = true,
				IsVirtual = false,
				DeclaringType = typeof(Visual.ValueStoreDiagnosticFrame),
				Converter = null,
				Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame)obj).SourceType,
				Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
				IgnoreCondition = null,
				HasJsonInclude = false,
				IsExtensionData = false,
				NumberHandling = null,
				PropertyName = "SourceType",
				JsonPropertyName = null
			};
			var info3 = new JsonPropertyInfoValues<string>
			{
				IsProperty = true,
				IsPublic = true,
				IsVirtual = false,
				DeclaringType = typeof(Visual.ValueStoreDiagnosticFrame),
				Converter = null,
				Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame)obj).Priority,
				Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
				IgnoreCondition = null,
				HasJsonInclude = false,
				IsExtensionData = false,
				NumberHandling = null,
				PropertyName = "Priority",
				JsonPropertyName = null
			};
			var info4 = new JsonPropertyInfoValues<bool>
			{
				IsProperty = true,
				IsPublic = true,
				IsVirtual = false,
				DeclaringType = typeof(Visual.ValueStoreDiagnosticFrame),
				Converter = null,
				Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame)obj).IsActive,
				Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
				IgnoreCondition = null,
				HasJsonInclude = false,
				IsExtensionData = false,
				NumberHandling = null,
				PropertyName = "IsActive",
				JsonPropertyName = null
			};
			// The serializer reads and writes this dictionary as a JSON object whose keys come
			// from MemberId and whose values use the ValueStoreDiagnosticSetter metadata.
			var info5 = new JsonPropertyInfoValues<IReadOnlyDictionary<Runtime.MemberId, Visual.ValueStoreDiagnosticSetter>>
			{
				IsProperty = true,
				IsPublic = true,
				IsVirtual = false,
				DeclaringType = typeof(Visual.ValueStoreDiagnosticFrame),
				Converter = null,
				Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame)obj).Setters,
				Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
				IgnoreCondition = null,
				HasJsonInclude = false,
				IsExtensionData = false,
				NumberHandling = null,
				PropertyName = "Setters",
				JsonPropertyName = null
			};

			var properties = new JsonPropertyInfo[6];
			properties[0] = JsonMetadataServices.CreatePropertyInfo<Visual.ValueStoreDiagnosticFrameType>(options, info0);
			properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
			properties[2] = JsonMetadataServices.CreatePropertyInfo<Runtime.TypeReference>(options, info2);
			properties[3] = JsonMetadataServices.CreatePropertyInfo<string>(options, info3);
			properties[4] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info4);
			// Only IsActive and Setters are required, so reading a payload that lacks either one
			// throws a JsonException. The other four may be absent, and their constructor
			// arguments then fall back to default values: null for the strings and SourceType, and
			// the zero enum value for FrameType.
			properties[4].IsRequired = true;
			properties[5] = JsonMetadataServices.CreatePropertyInfo<IReadOnlyDictionary<Runtime.MemberId, Visual.ValueStoreDiagnosticSetter>>(options, info5);
			properties[5].IsRequired = true;
			return properties;
		}

		/// <summary>
		/// The writer goes straight to the Utf8JsonWriter instead of walking property metadata. Its
		/// property order matches the metadata above.
		/// </summary>
		private void ValueStoreDiagnosticFrameSerializeHandler(Utf8JsonWriter writer, Visual.ValueStoreDiagnosticFrame? value)
		{
			// A null frame is written as a JSON null, not as an empty object.
			if (value == null)
			{
				writer.WriteNullValue();
				return;
			}

			writer.WriteStartObject();
			writer.WritePropertyName(PropName_FrameType);
			// Going through the enum's type info means FrameType comes out as a name string, for
			// example "Style" rather than a number if the enum had such a member.
			JsonSerializer.Serialize(writer, value.FrameType, ValueStoreDiagnosticFrameType);
			// A null SourceSelector or Priority is written by WriteString as a JSON null, not as
			// an omitted property.
			writer.WriteString(PropName_SourceSelector, value.SourceSelector);
			writer.WritePropertyName(PropName_SourceType);
			JsonSerializer.Serialize(writer, value.SourceType, TypeReference);
			writer.WriteString(PropName_Priority, value.Priority);
			writer.WriteBoolean(PropName_IsActive, value.IsActive);
			writer.WritePropertyName(PropName_Setters);
			JsonSerializer.Serialize(writer, value.Setters, IReadOnlyDictionaryMemberIdValueStoreDiagnosticSetter);
			writer.WriteEndObject();
		}
		/// <summary>
		/// Positions 0 to 5 must match the constructor's parameter order. During reading, matching
		/// JSON values are collected into these slots and the constructor is called once at the
		/// end. Only FrameType states HasDefaultValue explicitly; the others leave it at false.
		/// </summary>
		private static JsonParameterInfoValues[] ValueStoreDiagnosticFrameCtorParamInit() => new JsonParameterInfoValues[]
		{
			new()
			{
				Name = "FrameType",
				ParameterType = typeof(Visual.ValueStoreDiagnosticFrameType),
				Position = 0,
				HasDefaultValue = false,
				DefaultValue = default(Visual.ValueStoreDiagnosticFrameType)!
			},
			new()
			{
				Name = "SourceSelector",
				ParameterType = typeof(string),
				Position = 1
			},
			new()
			{
				Name = "SourceType",
				ParameterType = typeof(Runtime.TypeReference),
				Position = 2
			},
			new()
			{
				Name = "Priority",
				ParameterType = typeof(string),
				Position = 3
			},
			new()
			{
				Name = "IsActive",
				ParameterType = typeof(bool),
				Position = 4
			},
			new()
			{
				Name = "Setters",
				ParameterType = typeof(IReadOnlyDictionary<Runtime.MemberId, Visual.ValueStoreDiagnosticSetter>),
				Position = 5
			}
		};
		public JsonTypeInfo<ValueStoreDiagnosticFrameType> ValueStoreDiagnosticFrameType
		{
			// The ??= operator stores the first lookup in the backing field, so later calls reuse
			// the same JsonTypeInfo instead of asking Options again.
			get => _ValueStoreDiagnosticFrameType ??= (JsonTypeInfo<ValueStoreDiagnosticFrameType>)Options.GetTypeInfo(typeof(ValueStoreDiagnosticFrameType));
		}

		private JsonTypeInfo<ValueStoreDiagnosticFrameType> Create_ValueStoreDiagnosticFrameType(JsonSerializerOptions options)
		{
			// A converter registered on the options at runtime takes precedence. The string enum
			// converter is used only when no such converter is present.
			if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrameType>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrameType> jsonTypeInfo))
			{
				// JsonStringEnumConverter is a converter factory, so it is expanded into the
				// concrete converter for this enum. Value-only metadata with no properties is then
				// built around that converter.
				JsonConverter customConverter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrameType), new JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrameType>(), options, true);
				jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrameType>(options, customConverter);
			}

			// This marks the info as produced by this context, whichever branch created it.
			jsonTypeInfo.OriginatingResolver = this;
			return jsonTypeInfo;
		}

		public JsonTypeInfo<ValueStoreDiagnosticSetter> ValueStoreDiagnosticSetter
		{
			// The same lazy, cached lookup applies here. This info serves the values of the
			// Setters dictionary.
			get => _ValueStoreDiagnosticSetter ??= (JsonTypeInfo<ValueStoreDiagnosticSetter>)Options.GetTypeInfo(typeof(ValueStoreDiagnosticSetter));
		}

#pragma warning restore 0219, 0162
    }
}
