/*
 * Supplies System.Text.Json source-generation metadata for read-only collections of asset
 * metadata, resource entries, composition visual snapshots, performance activity frame items and
 * performance activity types, as part of a partial serializer context. Each public property caches
 * the JsonTypeInfo that Options.GetTypeInfo returns for its collection type. Each Create_ method
 * first asks TryGetTypeInfoForRuntimeCustomConverter for a JsonTypeInfo; only if that returns
 * false does it build enumerable metadata whose serialize handler is the matching method here.
 * These handlers write a JSON array and hand each element to that element type's own serialize
 * handler, so the per-element JSON shape is decided there and not here.
 */
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#nullable disable annotations // Nullable annotations have been disabled as the types use them inconsistently.
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the metadata for IReadOnlyCollection&lt;AssetMetadata&gt;. Whichever branch runs,
        /// the returned info is stamped with this context as its originating resolver.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>> Create_IReadOnlyCollectionAssetMetadata(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If this returns true, the info it supplies is used as-is and none of the collection
            // metadata below is built; only OriginatingResolver is still assigned afterwards.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>> jsonTypeInfo))
            {
                // No ObjectCreator delegate is supplied, so this metadata gives no way to
                // construct the collection itself; the SerializeHandler is the fast path used for
                // writing.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionAssetMetadataSerializeHandler
                };

                // The second type argument tells the library the element type, so it can pair this
                // collection type with AssetMetadata's own metadata.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>, global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>(
                    options,
                    objectInfo);
                // A null NumberHandling sets no type-level override, so the number handling
                // configured on the options applies to this collection.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set after both branches so that info coming from the converter path is also tied to
            // this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes the collection straight to the Utf8JsonWriter. A collection holding two items
        /// produces a start-array token, two values written by AssetMetadataSerializeHandler, then
        /// an end-array token; an empty collection produces [].
        /// </summary>
        private void IReadOnlyCollectionAssetMetadataSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>? value)
        {
            // A null collection becomes a JSON null literal rather than an empty array, and
            // nothing else is written for it.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            // Elements are written in the order the collection enumerates them; a null element is
            // passed on unchanged, so the element handler decides how it is written.
            foreach (global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata item in value)
            {
                AssetMetadataSerializeHandler(writer, item);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// The JsonTypeInfo for global::System.Collections.Generic.IReadOnlyCollection&lt;global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>> IReadOnlyCollectionResourceEntry
            => _IReadOnlyCollectionResourceEntry ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>));

        /// <summary>
        /// Same construction as the asset metadata case, here for
        /// IReadOnlyCollection&lt;ResourceEntry&gt;, with
        /// IReadOnlyCollectionResourceEntrySerializeHandler wired in as the writer.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>> Create_IReadOnlyCollectionResourceEntry(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result skips the collection metadata below and keeps whatever info came back
            // through the out parameter.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>> jsonTypeInfo))
            {
                // ObjectCreator stays null here too, so no factory for the collection is given;
                // only the write path is described.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionResourceEntrySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>, global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>(
                    options,
                    objectInfo);
                // Leaving this null defers number handling to the options instead of fixing it for
                // this type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks this context as the source of the info on both the converter and the built-in
            // path.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Emits ResourceEntry items as a JSON array; with three entries the output is an array
        /// holding the three values written by ResourceEntrySerializeHandler.
        /// </summary>
        private void IReadOnlyCollectionResourceEntrySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>? value)
        {
            // Null input yields JSON null and returns before any array token is written, so start
            // and end tokens always appear in pairs.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry item in value)
            {
                // Each element's shape comes from ResourceEntrySerializeHandler, so changing how
                // an entry looks means changing that handler, not this loop.
                ResourceEntrySerializeHandler(writer, item);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// The JsonTypeInfo for global::System.Collections.Generic.IReadOnlyCollection&lt;global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>> IReadOnlyCollectionCompositionVisualSnapshot
            => _IReadOnlyCollectionCompositionVisualSnapshot ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>));

        /// <summary>
        /// Metadata for IReadOnlyCollection&lt;CompositionVisualSnapshot&gt;, built the same way as
        /// the collections above.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>> Create_IReadOnlyCollectionCompositionVisualSnapshot(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When this succeeds, the built-in metadata is not created and the supplied info is
            // returned after OriginatingResolver is set.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionCompositionVisualSnapshotSerializeHandler
                };

                // Element type CompositionVisualSnapshot is passed so the library links this
                // collection to that type's metadata.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>, global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>(
                    options,
                    objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Ties the returned info to this context whichever branch produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes snapshots as one flat JSON array; nested structure inside a snapshot is left to
        /// CompositionVisualSnapshotSerializeHandler.
        /// </summary>
        private void IReadOnlyCollectionCompositionVisualSnapshotSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>? value)
        {
            // A missing collection is written as null, which a reader can tell apart from an empty
            // snapshot list [].
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot item in value)
            {
                // Reuses the snapshot element handler for each item in enumeration order, between
                // the array start and end tokens.
                CompositionVisualSnapshotSerializeHandler(writer, item);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// The JsonTypeInfo for global::System.Collections.Generic.IReadOnlyCollection&lt;global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>> IReadOnlyCollectionPerformanceActivityFrameItem
            => _IReadOnlyCollectionPerformanceActivityFrameItem ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>));

        /// <summary>
        /// Metadata for IReadOnlyCollection&lt;PerformanceActivityFrameItem&gt;; apart from the
        /// element type it follows the pattern used above.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>> Create_IReadOnlyCollectionPerformanceActivityFrameItem(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result means the converter path supplied the info, and the serialize handler
            // below is not registered by this method.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionPerformanceActivityFrameItemSerializeHandler
                };

                // CreateIEnumerableInfo receives both the collection type and
                // PerformanceActivityFrameItem as its element type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>, global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>(
                    options,
                    objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Assigned outside the if so the converter branch is covered too.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes frame items as a JSON array; with zero items the output is [], and with a null
        /// collection it is null.
        /// </summary>
        private void IReadOnlyCollectionPerformanceActivityFrameItemSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // The start-array token is written only after the null check, so a null collection
            // never leaves an array open on the writer.
            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem item in value)
            {
                // Each frame item is written by PerformanceActivityFrameItemSerializeHandler.
                PerformanceActivityFrameItemSerializeHandler(writer, item);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// The JsonTypeInfo for global::System.Collections.Generic.IReadOnlyCollection&lt;global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType&gt;.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>> IReadOnlyCollectionPerformanceActivityType
            => _IReadOnlyCollectionPerformanceActivityType ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>));

        /// <summary>
        /// Metadata for IReadOnlyCollection&lt;PerformanceActivityType&gt;, registering
        /// IReadOnlyCollectionPerformanceActivityTypeSerializeHandler as its writer when no
        /// converter info is returned.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>> Create_IReadOnlyCollectionPerformanceActivityType(global::System.Text.Json.JsonSerializerOptions options)
        {
            // As in the other Create_ methods, a true result here bypasses the metadata built in
            // this block.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>> jsonTypeInfo))
            {
                // Only the serialize handler is set; with ObjectCreator null, no collection
                // factory is provided by this metadata.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyCollectionPerformanceActivityTypeSerializeHandler
                };

                // Passes PerformanceActivityType as the element type alongside the read-only
                // collection type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>, global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>(
                    options,
                    objectInfo);
                // No number handling override is set for this collection type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Every info returned by this method, whichever branch produced it, records this
            // context as its originating resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore CS0162 // Unreachable code detected
#pragma warning restore CS0219 // Variable is assigned but its value is never used
