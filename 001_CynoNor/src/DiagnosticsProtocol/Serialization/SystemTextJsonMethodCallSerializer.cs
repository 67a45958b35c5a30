using System;
using System.Buffers;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;
using CoreRPC;
using CoreRPC.Binding;
using CoreRPC.Routing;
using CoreRPC.Serialization;
using CoreRPC.Transferable;
using CoreRPC.Utility;
using Microsoft.IO;

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal class SystemTextJsonMethodCallSerializer : IMethodCallSerializer
{
    private readonly JsonSerializerContext _context;

    public SystemTextJsonMethodCallSerializer(JsonSerializerContext context)
    {
        _context = context;
    }

    public async Task SerializeCallAsync(Stream stream, IMethodBinder binder, string target, MethodCall call)
    {
        var methodSignature = binder.GetMethodSignature(call.Method);

        var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = false });
        try
        {
            writer.WriteStartObject();

            writer.WriteString("Target", target);
            writer.WriteBase64String("MethodSignature", methodSignature);

            if (call.Arguments != null)
            {
                writer.WritePropertyName(nameof(call.Arguments));
                writer.WriteStartArray();

                var methodParameters = call.Method.GetParameters();
                if (call.Arguments.Length != methodParameters.Length)
                    throw new InvalidOperationException("Invalid number of arguments.");

                for (var i = 0; i < call.Arguments.Length; i++)
                {
                    using var document = JsonSerializer.SerializeToDocument(call.Arguments[i],
                        methodParameters[i].ParameterType, _context);
                    document.WriteTo(writer);
                }

                writer.WriteEndArray();
            }

            if (call.StreamingInfo.HasValue)
            {
                var streamingInfo = call.StreamingInfo.Value;

                writer.WritePropertyName(nameof(call.StreamingInfo));
                writer.WriteStartObject();

                writer.WriteNumber(nameof(streamingInfo.CallId), streamingInfo.CallId);
                writer.WriteNumber(nameof(streamingInfo.CallCommand), (int)streamingInfo.CallCommand);

                writer.WriteEndObject();
            }

            writer.WriteEndObject();
        }
        finally
        {
            await writer.DisposeAsync().ConfigureAwait(false);
        }
    }

    public async Task<MethodCall> DeserializeCallAsync(Stream stream, IMethodBinder binder, ITargetSelector selector,
        object callContext)
    {
        var node = (await JsonNode.ParseAsync(stream).ConfigureAwait(false))?.AsObject();
        if (node == null)
            throw new InvalidOperationException("Expected Json Object.");

        var target = node[nameof(MethodCall.Target)]?.GetValue<string>();
        if (target == null)
            throw new InvalidOperationException("Expected Target");

        var targetObj = selector.GetTarget(target, callContext);

        byte[] methodSignature;
        {
            var methodSignatureStr = node["MethodSignature"]?.GetValue<string>();
            if (methodSignatureStr == null)
                throw new InvalidOperationException("Expected Method.");

            methodSignature = Convert.FromBase64String(methodSignatureStr);
        }

        var call = new MethodCall
        {
            Target = targetObj,
            Method = binder.GetInfoProviderFor(targetObj).GetMethod(methodSignature)
        };

        var nodeArguments = node[nameof(call.Arguments)]?.AsArray();
        if (nodeArguments != null)
        {
            var methodParameters = call.Method.GetParameters();

            var count = nodeArguments.Count;
            if (count != methodParameters.Length)
                throw new InvalidOperationException("Invalid number of arguments.");

            call.Arguments = new object?[count];

            for (var i = 0; i < count; i++)
                call.Arguments[i] =
                    JsonSerializer.Deserialize(nodeArguments[i], methodParameters[i].ParameterType, _context);
        }

        var streamingInfo = node[nameof(call.StreamingInfo)]?.AsObject();
        if (streamingInfo != null)
        {
            call.StreamingInfo = new StreamingMethodCallInfo
            {
                CallId = streamingInfo[nameof(call.StreamingInfo.Value.CallId)]!.GetValue<int>(),
                CallCommand = (StreamingMethodCallCommand)streamingInfo[nameof(call.StreamingInfo.Value.CallCommand)]!
                    .GetValue<int>()
            };
        }

        return call;
    }

    public async Task SerializeResultAsync(Stream stream, object? result,
        Type resultType)
    {
        var w = new Utf8JsonWriter(stream);
        try
        {
            w.WriteStartObject();
            w.WritePropertyName("Result");

            if (resultType == typeof(void) || result == null)
                w.WriteNullValue();
            else if (resultType == typeof(Stream))
            {
                if (result is MemoryStream ms0)
                {
                    //Preserve Stream position
                    var p = ms0.Position;
                    WriteMemoryStreamAsBase64(w, ms0);
                    ms0.Position = p;
                }
                else
                    using (var ms = new RecyclableMemoryStream(StreamPool.Shared))
                    {
                        await ((Stream)result).CopyToAsync(ms).ConfigureAwait(false);
                        ms.Position = 0;
                        WriteMemoryStreamAsBase64(w, ms);
                    }
            }
            else
                JsonSerializer.Serialize(w, result, resultType, _context);

            w.WriteEndObject();
        }
        finally
        {
            await w.DisposeAsync().ConfigureAwait(false);
        }
    }

    public async Task SerializeExceptionAsync(Stream stream, RemoteException exception)
    {
        var w = new Utf8JsonWriter(stream);
        try
        {
            w.WriteStartObject();
            w.WritePropertyName("Exception");
            JsonSerializer.Serialize(w, exception, RemoteExceptionContext.Default.RemoteException);
            w.WriteEndObject();
        }
        finally
        {
            await w.DisposeAsync().ConfigureAwait(false);
        }
    }

    [UnconditionalSuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality when AOT compiling.", Justification = "<Pending>")]
    [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
    public Task<MethodCallResult> DeserializeResultAsync(Stream stream, Type expectedType)
    {
        var jsonTypeInfo = JsonTypeInfo.CreateJsonTypeInfo<MethodCallResult>(new JsonSerializerOptions
        {
            Converters =
            {
                new MethodCallResultConverter(expectedType, _context)
            },
            TypeInfoResolver = _context,
            MaxDepth = _context.Options.MaxDepth
        });
        return JsonSerializer.DeserializeAsync(stream, jsonTypeInfo).AsTask();
    }

    internal static  void WriteMemoryStreamAsBase64(Utf8JsonWriter w, MemoryStream memory) =>
        w.WriteBase64StringValue(memory.TryGetBuffer(out ArraySegment<byte> buffer)
            ? buffer.AsSpan()
            : memory.ToArray());

    private class MethodCallResultConverter : JsonConverter<MethodCallResult>
    {
        private readonly Type _expectedResultType;
        private readonly JsonSerializerContext _resolver;

        public MethodCallResultConverter(Type expectedResultType, JsonSerializerContext resolver)
        {
            _expectedResultType = expectedResultType;
            _resolver = resolver;
        }

        public override MethodCallResult? Read(ref Utf8JsonReader reader, Type typeToConvert,
            JsonSerializerOptions options)
        {
            string? propName = null;
            MethodCallResult? result = null;
            while (reader.Read())
                if (reader.TokenType == JsonTokenType.PropertyName)
                    propName = reader.GetString();
                else if (reader.TokenType == JsonTokenType.EndObject) return result;
                else if (propName != null)
                {
                    if (reader.TokenType == JsonTokenType.Null)
                        result = new MethodCallResult();

                    if (propName == nameof(result.Exception))
                        result = new MethodCallResult
                        {
                            Exception =
                                (RemoteException?)JsonSerializer.Deserialize(ref reader, typeof(RemoteException),
                                    RemoteExceptionContext.Default)
                        };

                    if (propName == nameof(result.Result))
                        result = new MethodCallResult
                        {
                            Result = _expectedResultType == typeof(Stream)
                                ? reader.TokenType == JsonTokenType.Null
                                    ? null
                                    : new MemoryStream(reader.GetBytesFromBase64())
                                : JsonSerializer.Deserialize(ref reader, _expectedResultType, _resolver)
                        };
                }

            throw new InvalidOperationException("Unexpected result message.");
        }

        public override void Write(Utf8JsonWriter writer, MethodCallResult value, JsonSerializerOptions options) =>
            throw new NotSupportedException();
    }

    [JsonSerializable(typeof(RemoteException))]
    [GeneratedCode("System.Text.Json.SourceGeneration", "8.0.14.26413")]
    public class RemoteExceptionContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private static readonly JsonSerializerOptions s_defaultOptions = new JsonSerializerOptions();
        private static readonly JsonEncodedText PropName_Type = JsonEncodedText.Encode("Type");

        private static readonly JsonEncodedText PropName_Message = JsonEncodedText.Encode("Message");
        private static readonly JsonEncodedText PropName_StackTrace = JsonEncodedText.Encode("StackTrace");
        private static readonly JsonEncodedText PropName_InnerExceptions = JsonEncodedText.Encode("InnerExceptions");

        public static RemoteExceptionContext Default { get; } =
            new(new JsonSerializerOptions(s_defaultOptions));

        private JsonTypeInfo<RemoteException>? _RemoteException;
        public JsonTypeInfo<RemoteException> RemoteException => 
            _RemoteException ??= (JsonTypeInfo<RemoteException>)Options.GetTypeInfo(typeof(RemoteException));

        private JsonTypeInfo<RemoteException> Create_RemoteException(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter(options, out JsonTypeInfo<RemoteException> jsonTypeInfo))
            {
                JsonObjectInfoValues<RemoteException> objectInfo = new JsonObjectInfoValues<RemoteException>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args =>
                        new RemoteException
                        {
                            Type = (string)args[0], Message = (string)args[1], StackTrace = (string)args[2],
                            InnerExceptions = (IReadOnlyCollection<RemoteException>)args[3]
                        },
                    PropertyMetadataInitializer =
                        _ => RemoteExceptionPropInit(options),
                    ConstructorParameterMetadataInitializer =
                        RemoteExceptionCtorParamInit,
                    SerializeHandler = RemoteExceptionSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] RemoteExceptionPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(RemoteException),
                Converter = null,
                Getter = static obj => ((RemoteException)obj).Type,
                Setter = static (obj, value) => throw new InvalidOperationException(
                    "Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Type",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(RemoteException),
                Converter = null,
                Getter = static obj => ((RemoteException)obj).Message,
                Setter = static (obj, value) => throw new InvalidOperationException(
                    "Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Message",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(RemoteException),
                Converter = null,
                Getter = static obj => ((RemoteException)obj).StackTrace,
                Setter = static (obj, value) => throw new InvalidOperationException(
                    "Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "StackTrace",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new JsonPropertyInfoValues<IReadOnlyCollection<RemoteException>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(RemoteException),
                Converter = null,
                Getter = static obj => ((RemoteException)obj).InnerExceptions,
                Setter = static (obj, value) => throw new InvalidOperationException(
                    "Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "InnerExceptions",
                JsonPropertyName = null
            };

            properties[3] =
                JsonMetadataServices.CreatePropertyInfo<IReadOnlyCollection<RemoteException>>(options, info3);

            return properties;
        }

        private void RemoteExceptionSerializeHandler(Utf8JsonWriter writer, RemoteException value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_Type, value.Type);
            writer.WriteString(PropName_Message, value.Message);
            writer.WriteString(PropName_StackTrace, value.StackTrace);
            writer.WritePropertyName(PropName_InnerExceptions);
            IReadOnlyCollectionRemoteExceptionSerializeHandler(writer, value.InnerExceptions);

            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] RemoteExceptionCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues { Name = "Type", ParameterType = typeof(string), Position = 0 },

            new JsonParameterInfoValues { Name = "Message", ParameterType = typeof(string), Position = 1 },

            new JsonParameterInfoValues { Name = "StackTrace", ParameterType = typeof(string), Position = 2 },

            new JsonParameterInfoValues
            {
                Name = "InnerExceptions", ParameterType = typeof(IReadOnlyCollection<RemoteException>), Position = 3
            }
        };

        private JsonTypeInfo<IReadOnlyCollection<RemoteException>>? _IReadOnlyCollectionRemoteException;
        public JsonTypeInfo<IReadOnlyCollection<RemoteException>> IReadOnlyCollectionRemoteException => 
            _IReadOnlyCollectionRemoteException ??= 
                (JsonTypeInfo<IReadOnlyCollection<RemoteException>>)Options.GetTypeInfo(typeof(IReadOnlyCollection<RemoteException>));

        private JsonTypeInfo<IReadOnlyCollection<RemoteException>> Create_IReadOnlyCollectionRemoteException(
            JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter(options,
                    out JsonTypeInfo<IReadOnlyCollection<RemoteException>> jsonTypeInfo))
            {
                JsonCollectionInfoValues<IReadOnlyCollection<RemoteException>> collectionInfo =
                    new()
                    {
                        ObjectCreator = null,
                        SerializeHandler = IReadOnlyCollectionRemoteExceptionSerializeHandler
                    };

                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<IReadOnlyCollection<RemoteException>,
                    RemoteException>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void IReadOnlyCollectionRemoteExceptionSerializeHandler(Utf8JsonWriter writer,
            IReadOnlyCollection<RemoteException> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            foreach (var item in value) RemoteExceptionSerializeHandler(writer, item);

            writer.WriteEndArray();
        }

        private JsonTypeInfo<System.String> _String;
        public JsonTypeInfo<System.String> String => 
            _String ??= (JsonTypeInfo<System.String>)Options.GetTypeInfo(typeof(string));

        private JsonTypeInfo<System.String> Create_String(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out JsonTypeInfo<string> jsonTypeInfo))
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<string>(options,
                    JsonMetadataServices.StringConverter);
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        protected override JsonSerializerOptions GeneratedSerializerOptions { get; } = s_defaultOptions;

        public RemoteExceptionContext() : base(null)
        {
        }

        public RemoteExceptionContext(JsonSerializerOptions options) : base(options)
        {
        }

        private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(
            JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
        {
            JsonConverter? converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
            if (converter != null)
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
                return true;
            }

            jsonTypeInfo = null;
            return false;
        }

        private static JsonConverter? GetRuntimeConverterForType(Type type, JsonSerializerOptions? options)
        {
            for (var i = 0; i < options!.Converters.Count; i++)
            {
                JsonConverter? converter = options.Converters[i];
                if (converter != null && converter.CanConvert(type))
                    return ExpandConverter(type, converter, options, validateCanConvert: false);
            }

            return null;
        }

        private static JsonConverter ExpandConverter(Type type, JsonConverter converter, JsonSerializerOptions options,
            bool validateCanConvert = true)
        {
            if (validateCanConvert && !converter.CanConvert(type))
                throw new InvalidOperationException(
                    string.Format("The converter '{0}' is not compatible with the type '{1}'.",
                        converter.GetType(), type));

            if (converter is JsonConverterFactory factory)
            {
                converter = factory.CreateConverter(type, options);
                if (converter == null || converter is JsonConverterFactory)
                    throw new InvalidOperationException(
                        string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.",
                            factory.GetType()));
            }

            return converter;
        }

        public override JsonTypeInfo? GetTypeInfo(Type type)
        {
            Options.TryGetTypeInfo(type, out JsonTypeInfo? typeInfo);
            return typeInfo;
        }

        JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options)
        {
            if (type == typeof(RemoteException)) return Create_RemoteException(options);
            if (type == typeof(IReadOnlyCollection<RemoteException>))
                return Create_IReadOnlyCollectionRemoteException(options);
            if (type == typeof(string)) return Create_String(options);
            return null;
        }
    }
}
