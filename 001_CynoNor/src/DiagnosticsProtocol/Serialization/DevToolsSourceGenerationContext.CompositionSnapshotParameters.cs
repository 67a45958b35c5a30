/*
 * Describes to System.Text.Json how to read and write three diagnostics protocol types: the
 * XamlReloadSeverity enum, CompositionSnapshotParameters, and the constructor parameters of
 * XamlReloadResult. It also exposes a cached type-info property for CompositionVisualSnapshot.
 * Each public property asks Options for its type info once and keeps it in a backing field. Each
 * Create_ method checks for a runtime converter on the options before using the metadata built
 * here. For CompositionSnapshotParameters, the creator delegate, the constructor parameter table
 * and the serialize handler must all use the same member order: SubTreeRoot, IncludeRenderInfo,
 * CompressRenderInfo, MaxDepth, MergeChildrenRenderInfo.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
	/// <summary>
	/// Lists the constructor parameters of XamlReloadResult by position, so JSON members are bound
	/// to the right constructor argument when reading.
	/// </summary>
	private static JsonParameterInfoValues[] XamlReloadResultCtorParamInit() => new JsonParameterInfoValues[]
	{
		new()
		{
			// Success is the only parameter without a default, so it is treated as required. When
			// UpdatedInstanceCount is absent, 0 is passed; when Diagnostics or ErrorMessage is
			// absent, null is passed.
			Name = "Success",
			ParameterType = typeof(bool),
			Position = 0,
			HasDefaultValue = false,
			DefaultValue = false
		},
		new()
		{
			Name = "UpdatedInstanceCount",
			ParameterType = typeof(int),
			Position = 1,
			HasDefaultValue = true,
			DefaultValue = 0
		},
		new()
		{
			Name = "Diagnostics",
			ParameterType = typeof(IReadOnlyList<XamlReloadDiagnostic>),
			Position = 2,
			HasDefaultValue = true,
			DefaultValue = null
		},
		new()
		{
			Name = "ErrorMessage",
			ParameterType = typeof(string),
			Position = 3,
			HasDefaultValue = true,
			DefaultValue = null
		}
	};

	/// <summary>
	/// The ?? assignment fills the backing field on first read and returns the cached value after
	/// that. It takes no lock, so two threads reading it for the first time can each resolve the
	/// info, and the later assignment wins.
	/// </summary>
	public JsonTypeInfo<XamlReloadSeverity> XamlReloadSeverity
	{
		get
		{
			return _XamlReloadSeverity ?? (_XamlReloadSeverity = (JsonTypeInfo<XamlReloadSeverity>)Options.GetTypeInfo(typeof(XamlReloadSeverity)));
		}
	}

	private JsonTypeInfo<XamlReloadSeverity> Create_XamlReloadSeverity(JsonSerializerOptions options)
	{
		// A converter for XamlReloadSeverity registered on the options at runtime takes
		// precedence, and the string-enum fallback below is then skipped.
		if (!TryGetTypeInfoForRuntimeCustomConverter<XamlReloadSeverity>(options, out JsonTypeInfo<XamlReloadSeverity> jsonTypeInfo))
		{
			// The string enum converter writes and reads the member's name instead of its
			// underlying number.
			JsonConverter converter = ExpandConverter(typeof(XamlReloadSeverity), new JsonStringEnumConverter<XamlReloadSeverity>(), options, true);
			jsonTypeInfo = JsonMetadataServices.CreateValueInfo<XamlReloadSeverity>(options, converter);
		}

		// Set on both branches so the resulting info is tied back to this context.
		jsonTypeInfo.OriginatingResolver = this;
		return jsonTypeInfo;
	}

	public JsonTypeInfo<CompositionSnapshotParameters> CompositionSnapshotParameters
	{
		get
		{
			return _CompositionSnapshotParameters ?? (_CompositionSnapshotParameters = (JsonTypeInfo<CompositionSnapshotParameters>)Options.GetTypeInfo(typeof(CompositionSnapshotParameters)));
		}
	}

	private JsonTypeInfo<CompositionSnapshotParameters> Create_CompositionSnapshotParameters(JsonSerializerOptions options)
	{
		if (!TryGetTypeInfoForRuntimeCustomConverter<CompositionSnapshotParameters>(options, out JsonTypeInfo<CompositionSnapshotParameters> jsonTypeInfo))
		{
			// ObjectCreator is null, so reading always goes through the parameterized creator.
			// args[0] goes to the constructor. args[1] to args[4] are assigned in the object
			// initializer, which is the only place the init-only properties can be set. These
			// indices must match the positions in CompositionSnapshotParametersCtorParamInit.
			JsonObjectInfoValues<CompositionSnapshotParameters> objectInfo = new JsonObjectInfoValues<CompositionSnapshotParameters>
			{
				ObjectCreator = null,
				ObjectWithParameterizedConstructorCreator = args => new CompositionSnapshotParameters((CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)args[0]) { IncludeRenderInfo = (bool)args[1], CompressRenderInfo = (bool)args[2], MaxDepth = (int?)args[3], MergeChildrenRenderInfo = (bool)args[4] },
				PropertyMetadataInitializer = _ => CompositionSnapshotParametersPropInit(options),
				ConstructorParameterMetadataInitializer = CompositionSnapshotParametersCtorParamInit,
				SerializeHandler = CompositionSnapshotParametersSerializeHandler
			};
			jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<CompositionSnapshotParameters>(options, objectInfo);
			// Null here leaves number handling to whatever the options specify.
			jsonTypeInfo.NumberHandling = null;
		}

		jsonTypeInfo.OriginatingResolver = this;
		return jsonTypeInfo;
	}

	/// <summary>
	/// Builds one property descriptor per member, in the same order as the constructor parameter
	/// table. Getters are used when writing. JsonPropertyName is null, so each member is named from
	/// PropertyName.
	/// </summary>
	private static JsonPropertyInfo[] CompositionSnapshotParametersPropInit(JsonSerializerOptions options)
	{
		JsonPropertyInfo[] array = new JsonPropertyInfo[5];
		JsonPropertyInfoValues<CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId> propertyInfo = new JsonPropertyInfoValues<CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(CompositionSnapshotParameters),
			Converter = null,
			Getter = (object obj) => ((CompositionSnapshotParameters)obj).SubTreeRoot,
			Setter = delegate(object obj, CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId value)
			{
				// All five setters throw, so any attempt to assign these properties after
				// construction fails with InvalidOperationException. Values can only be supplied
				// through the creator delegate.
				throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "SubTreeRoot",
			JsonPropertyName = null
		};
		// The slot index here is the member's position in the property list. The later slots
		// follow the same order.
		array[0] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo);
		JsonPropertyInfoValues<bool> propertyInfo2 = new JsonPropertyInfoValues<bool>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(CompositionSnapshotParameters),
			Converter = null,
			Getter = (object obj) => ((CompositionSnapshotParameters)obj).IncludeRenderInfo,
			Setter = delegate(object obj, bool value)
			{
				throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "IncludeRenderInfo",
			JsonPropertyName = null
		};
		array[1] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo2);
		JsonPropertyInfoValues<bool> propertyInfo3 = new JsonPropertyInfoValues<bool>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(CompositionSnapshotParameters),
			Converter = null,
			Getter = (object obj) => ((CompositionSnapshotParameters)obj).CompressRenderInfo,
			Setter = delegate(object obj, bool value)
			{
				throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "CompressRenderInfo",
			JsonPropertyName = null
		};
		array[2] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo3);
		JsonPropertyInfoValues<int?> propertyInfo4 = new JsonPropertyInfoValues<int?>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(CompositionSnapshotParameters),
			Converter = null,
			Getter = (object obj) => ((CompositionSnapshotParameters)obj).MaxDepth,
			Setter = delegate(object obj, int? value)
			{
				throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "MaxDepth",
			JsonPropertyName = null
		};
		array[3] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo4);
		JsonPropertyInfoValues<bool> propertyInfo5 = new JsonPropertyInfoValues<bool>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(CompositionSnapshotParameters),
			Converter = null,
			Getter = (object obj) => ((CompositionSnapshotParameters)obj).MergeChildrenRenderInfo,
			Setter = delegate(object obj, bool value)
			{
				throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "MergeChildrenRenderInfo",
			JsonPropertyName = null
		};
		array[4] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo5);
		return array;
	}

	/// <summary>
	/// Writes the object directly without going through the property descriptors. Members are
	/// emitted in a fixed order, and a null instance becomes a JSON null rather than an empty
	/// object.
	/// </summary>
	private void CompositionSnapshotParametersSerializeHandler(Utf8JsonWriter writer, CompositionSnapshotParameters? value)
	{
		if (value == null)
		{
			writer.WriteNullValue();
			return;
		}

		writer.WriteStartObject();
		// SubTreeRoot is a nested value, so its name is written first and its body is delegated to
		// RuntimeObjectIdSerializeHandler.
		writer.WritePropertyName(PropName_SubTreeRoot);
		RuntimeObjectIdSerializeHandler(writer, value.SubTreeRoot);
		writer.WriteBoolean(PropName_IncludeRenderInfo, value.IncludeRenderInfo);
		writer.WriteBoolean(PropName_CompressRenderInfo, value.CompressRenderInfo);
		// MaxDepth is serialized through the NullableInt32 type info, so a value of 5 is written
		// as 5 and an unset value is written as null.
		writer.WritePropertyName(PropName_MaxDepth);
		JsonSerializer.Serialize(writer, value.MaxDepth, NullableInt32);
		writer.WriteBoolean(PropName_MergeChildrenRenderInfo, value.MergeChildrenRenderInfo);
		writer.WriteEndObject();
	}

	/// <summary>
	/// Exposes SubTreeRoot as the real constructor parameter, and appends the init-only properties
	/// as positions 1 to 4 so the creator can receive them in its args array.
	/// </summary>
	private static JsonParameterInfoValues[] CompositionSnapshotParametersCtorParamInit() => new JsonParameterInfoValues[]
	{
		new()
		{
			// SubTreeRoot has no default value, so it must be present when deserializing.
			Name = "SubTreeRoot",
			ParameterType = typeof(CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId),
			Position = 0,
			HasDefaultValue = false,
			DefaultValue = default(CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)
		},
		new()
		{
			Name = "IncludeRenderInfo",
			ParameterType = typeof(bool),
			Position = 1
		},
		new()
		{
			Name = "CompressRenderInfo",
			ParameterType = typeof(bool),
			Position = 2
		},
		new()
		{
			Name = "MaxDepth",
			ParameterType = typeof(int?),
			Position = 3
		},
		new()
		{
			Name = "MergeChildrenRenderInfo",
			ParameterType = typeof(bool),
			Position = 4
		}
	};

	/// <summary>
	/// Uses the same lazy caching pattern as the other public type-info properties.
	/// </summary>
	public JsonTypeInfo<CompositionVisualSnapshot> CompositionVisualSnapshot
	{
		get
		{
			return _CompositionVisualSnapshot ?? (_CompositionVisualSnapshot = (JsonTypeInfo<CompositionVisualSnapshot>)Options.GetTypeInfo(typeof(CompositionVisualSnapshot)));
		}
	}

}
