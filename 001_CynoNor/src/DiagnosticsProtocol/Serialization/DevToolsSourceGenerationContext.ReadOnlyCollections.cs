/*
 * Supplies System.Text.Json source-generation metadata that serializes read-only collections of
 * five protocol element types as JSON arrays. Each collection type has a Create_ factory that
 * builds a JsonTypeInfo from a collection-info record whose SerializeHandler writes the array
 * directly. Four of the types also have a public property that caches whatever type info the
 * context's options resolve for them. Each handler writes the brackets itself and hands every
 * element to that element type's own handler or type info, so element layout is decided in one
 * place per type.
 */
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {
        /// <summary>
        /// Builds the JsonTypeInfo for IReadOnlyCollection&lt;RemoteException&gt; from the given
        /// options, preferring type info from the runtime-converter lookup and otherwise assembling
        /// enumerable metadata around the handler below.
        /// </summary>
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>> Create_IReadOnlyCollectionRemoteException(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When this lookup returns true, its type info is used as is and none of the
            // collection metadata below is built; only the resolver is stamped afterwards.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>>
                {
                    // IReadOnlyCollection<T> is an interface, so there is no constructor to call
                    // and no creator is supplied; the metadata only describes writing.
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionRemoteExceptionSerializeHandler
                };

                // The second type argument is the element type, which tells the enumerable
                // metadata what each item is while the first names the collection as declared.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>,global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>(options, objectInfo);
                // Null means no per-type override, so number handling falls back to whatever the
                // options specify.
                jsonTypeInfo.NumberHandling = null;
            }
            // Set on both branches so that type info coming from the runtime-converter lookup is
            // also recorded as produced by this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes the collection as a JSON array by calling RemoteExceptionSerializeHandler once
        /// per element, in enumeration order, so the element format lives in one place.
        /// </summary>
        private void IReadOnlyCollectionRemoteExceptionSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException> value)
        {
            // A null collection becomes the JSON literal null rather than an empty array, so
            // readers can tell "absent" from "no items".
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            // An empty collection skips the loop and yields [] because the start and end tokens
            // are written unconditionally once the null check passes.
            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException element in value)
            {
                // Each element goes through the element handler with the same writer, so its
                // output lands inside this array; two elements produce [ {...}, {...} ] in
                // enumeration order.
                RemoteExceptionSerializeHandler(writer, element);
            }
            // Closes the array opened above; leaving it out would leave the writer inside an
            // unfinished array for whatever is written next.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Exposes the type info for IReadOnlyCollection&lt;TypeDefinition&gt; as resolved through
        /// Options, so any converter or resolver configured there is honoured rather than bypassed.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>> IReadOnlyCollectionTypeDefinition
        {
            // The backing field is filled on the first read and returned unchanged afterwards, so
            // the options are queried once per context instance under normal use; the cast holds
            // because the lookup is keyed by exactly this collection type.
            get => _IReadOnlyCollectionTypeDefinition ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>));
        }

        /// <summary>
        /// Same construction as the RemoteException factory, with TypeDefinition as the element
        /// type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>> Create_IReadOnlyCollectionTypeDefinition(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result skips the metadata built below and reuses the returned type info.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionTypeDefinitionSerializeHandler
                };

                // Element type TypeDefinition is passed alongside the declared collection type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>,global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            // Stamped on both branches, as for the other factories.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Null gives JSON null, an empty collection gives [], and otherwise each TypeDefinition is
        /// written through TypeDefinitionSerializeHandler between the array tokens.
        /// </summary>
        private void IReadOnlyCollectionTypeDefinitionSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition element in value)
            {
                // Element output is nested inside the open array because the same writer is
                // shared.
                TypeDefinitionSerializeHandler(writer, element);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached type info for IReadOnlyCollection&lt;TreeInfo&gt;, resolved once through Options
        /// and then reused from the backing field.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>> IReadOnlyCollectionTreeInfo
        {
            get => _IReadOnlyCollectionTreeInfo ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>));
        }

        /// <summary>
        /// Same construction as the factories above, with TreeInfo as the element type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>> Create_IReadOnlyCollectionTreeInfo(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result bypasses the metadata built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionTreeInfoSerializeHandler
                };

                // TreeInfo is the element type paired with the declared collection type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>,global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            // Recorded on both branches as the resolver that produced this type info.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Null gives JSON null, an empty collection gives [], and otherwise each TreeInfo is
        /// written through TreeInfoSerializeHandler between the array tokens.
        /// </summary>
        private void IReadOnlyCollectionTreeInfoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo element in value)
            {
                TreeInfoSerializeHandler(writer, element);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached type info for IReadOnlyCollection&lt;ExpressionDiagnostic&gt;; the element type
        /// info it relies on is the ExpressionDiagnostic property used in the handler below.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>> IReadOnlyCollectionExpressionDiagnostic
        {
            get => _IReadOnlyCollectionExpressionDiagnostic ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>));
        }

        /// <summary>
        /// Same construction as the other factories, with ExpressionDiagnostic as the element type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>> Create_IReadOnlyCollectionExpressionDiagnostic(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result bypasses the metadata built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionExpressionDiagnosticSerializeHandler
                };

                // ExpressionDiagnostic is the element type paired with the declared collection
                // type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>,global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            // Recorded on both branches as the resolver that produced this type info.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Unlike the sibling handlers, this one does not call an element handler directly; each
        /// element is serialized through the ExpressionDiagnostic type info.
        /// </summary>
        private void IReadOnlyCollectionExpressionDiagnosticSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic> value)
        {
            // Null collection gives JSON null, matching the other handlers.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic element in value)
            {
                // Going through JsonSerializer.Serialize with the element's type info lets that
                // metadata choose how each ExpressionDiagnostic is written, including any
                // converter it carries, while the output still lands inside the array opened
                // above.
                global::System.Text.Json.JsonSerializer.Serialize(writer, element, ExpressionDiagnostic);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached type info for IReadOnlyCollection&lt;RoutedEventChainLink&gt;, resolved once
        /// through Options and then reused from the backing field.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>> IReadOnlyCollectionRoutedEventChainLink
        {
            get => _IReadOnlyCollectionRoutedEventChainLink ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>));
        }

        /// <summary>
        /// Same construction as the other factories, with RoutedEventChainLink as the element type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>> Create_IReadOnlyCollectionRoutedEventChainLink(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result bypasses the metadata built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionRoutedEventChainLinkSerializeHandler
                };

                // RoutedEventChainLink is the element type paired with the declared collection
                // type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>,global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            // Recorded on both branches as the resolver that produced this type info.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes links in enumeration order, so the JSON array keeps whatever order the collection
        /// yields; null gives JSON null and empty gives [].
        /// </summary>
        private void IReadOnlyCollectionRoutedEventChainLinkSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink element in value)
            {
                // Each link is written by RoutedEventChainLinkSerializeHandler into the open array
                // on the shared writer.
                RoutedEventChainLinkSerializeHandler(writer, element);
            }
            // Closes the array; the start and end tokens must stay paired for the output to be a
            // complete JSON value.
            writer.WriteEndArray();
        }
    }
}
