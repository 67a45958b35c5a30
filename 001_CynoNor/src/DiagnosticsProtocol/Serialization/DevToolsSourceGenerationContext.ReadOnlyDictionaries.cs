#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value
#pragma warning disable IDE0060 // Remove unused parameter

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #nullable disable // Unannotated for compat with .NET 7 and lower: https://github.com/dotnet/runtime/pull/84185
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>> IReadOnlyDictionaryMemberIdPropertyValue
        {
            // Lazily fills the backing field on first read: while it is null, the ?? branch asks
            // Options for the metadata of this exact dictionary type, casts it to the typed
            // JsonTypeInfo and stores it, so every later read returns the cached object without
            // calling GetTypeInfo again.
            get => _IReadOnlyDictionaryMemberIdPropertyValue ?? (_IReadOnlyDictionaryMemberIdPropertyValue = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>)));
        }

        /// <summary>
        /// Returns metadata equivalent to that provided by <see cref="System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo{TCollection, TKey, TValue}(JsonSerializerOptions, JsonCollectionInfoValues{TCollection})"/>.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>> Create_IReadOnlyDictionaryMemberIdPropertyValue(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When this call succeeds, its out metadata is used unchanged and the dictionary
            // contract below is skipped entirely; only the OriginatingResolver assignment after
            // the if block still applies to it.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>> jsonTypeInfo))
            {
                // IReadOnlyDictionary is an interface and cannot be created, so the ObjectCreator
                // hands the deserializer a new mutable Dictionary to fill, which callers then see
                // through the read-only interface.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>> collectionInfo = new()
                {
                    ObjectCreator = static () => { return new global::System.Collections.Generic.Dictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>(); },
                };
                
                // CreateIReadOnlyDictionaryInfo turns the collection description into dictionary
                // metadata with MemberId keys and PropertyValue values, reading and writing the
                // map as a JSON object whose property names come from the keys.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>, global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>(options, collectionInfo);
                // Keyed JSON collections cannot be further customized but provide no default number handling.
                // We can thus return the collection directly as a custom converter.
                jsonTypeInfo.NumberHandling = null;
            }

            // Runs on both paths, so metadata from the runtime converter check and metadata built
            // here alike record this context as the resolver that produced them.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        #nullable restore

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #nullable disable // Unannotated for compat with .NET 7 and lower: https://github.com/dotnet/runtime/pull/84185
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>> IReadOnlyDictionaryMemberIdValueStoreDiagnosticSetter
        {
            // Same caching getter as the MemberId-to-PropertyValue property, but for dictionaries
            // whose values are ValueStoreDiagnosticSetter; the backing field stays null until the
            // first read triggers the Options lookup.
            get => _IReadOnlyDictionaryMemberIdValueStoreDiagnosticSetter ?? (_IReadOnlyDictionaryMemberIdValueStoreDiagnosticSetter = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>)));
        }

        /// <summary>
        /// Returns metadata equivalent to that provided by <see cref="System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo{TCollection, TKey, TValue}(JsonSerializerOptions, JsonCollectionInfoValues{TCollection})"/>.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>> Create_IReadOnlyDictionaryMemberIdValueStoreDiagnosticSetter(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result short-circuits the construction below, and the out metadata is then
            // only tagged with this resolver and returned.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>> jsonTypeInfo))
            {
                // Only an ObjectCreator is given here and no serialize handler, so writing this
                // dictionary goes through the metadata-driven path rather than a direct
                // Utf8JsonWriter routine.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>> collectionInfo = new()
                {
                    ObjectCreator = static () => { return new global::System.Collections.Generic.Dictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>(); },
                };
                
                // Produces the keyed-collection metadata for MemberId keys and
                // ValueStoreDiagnosticSetter values from the options passed in, not from the
                // context's own Options property, so the result reflects whichever options asked
                // for it.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>, global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>(options, collectionInfo);
                // Keyed JSON collections cannot be further customized but provide no default number handling.
                // We can thus return the collection directly as a custom converter.
                jsonTypeInfo.NumberHandling = null;
            }

            // Tags the returned metadata with this context on either branch before handing it
            // back.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        #nullable restore

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #nullable disable // Unannotated for compat with .NET 7 and lower: https://github.com/dotnet/runtime/pull/84185
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>> IReadOnlyDictionaryInt32SearchItem
        {
            // Caches the metadata for int-keyed search item maps on first access; reads after that
            // return the stored JsonTypeInfo directly.
            get => _IReadOnlyDictionaryInt32SearchItem ?? (_IReadOnlyDictionaryInt32SearchItem = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>)));
        }

        /// <summary>
        /// Returns metadata equivalent to that provided by <see cref="System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo{TCollection, TKey, TValue}(JsonSerializerOptions, JsonCollectionInfoValues{TCollection})"/>.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>> Create_IReadOnlyDictionaryInt32SearchItem(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If a runtime converter supplies the metadata, the int-keyed dictionary contract
            // below is never built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>> jsonTypeInfo))
            {
                // Deserialized search item maps start as an empty Dictionary of int to SearchItem;
                // an empty JSON object therefore yields an empty dictionary rather than null.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>> collectionInfo = new()
                {
                    ObjectCreator = static () => { return new global::System.Collections.Generic.Dictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>(); },
                };
                
                // JSON object property names are always strings, so the int keys travel as their
                // decimal text, for example key 42 is written as the property name "42" and parsed
                // back to 42 on read.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>, int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>(options, collectionInfo);
                // Keyed JSON collections cannot be further customized but provide no default number handling.
                // We can thus return the collection directly as a custom converter.
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks this context as the origin on both the converter and the constructed path.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        #nullable restore

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #nullable disable // Unannotated for compat with .NET 7 and lower: https://github.com/dotnet/runtime/pull/84185
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>> IReadOnlyDictionaryStringLogEntryVerbosity
        {
            // First read stores the metadata for string-to-LogEntryVerbosity dictionaries in the
            // backing field; subsequent reads reuse it.
            get => _IReadOnlyDictionaryStringLogEntryVerbosity ?? (_IReadOnlyDictionaryStringLogEntryVerbosity = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>)));
        }

        /// <summary>
        /// Returns metadata equivalent to that provided by <see cref="System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo{TCollection, TKey, TValue}(JsonSerializerOptions, JsonCollectionInfoValues{TCollection})"/>.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>> Create_IReadOnlyDictionaryStringLogEntryVerbosity(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A successful runtime converter lookup bypasses the collection description, including
            // the serialize handler set below, so the handler is only attached on the fallback
            // path.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>> jsonTypeInfo))
            {
                // Besides the Dictionary-producing ObjectCreator, this description also supplies a
                // SerializeHandler, which the library may call to write the value directly instead
                // of going through the general dictionary metadata.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>> collectionInfo = new()
                {
                    ObjectCreator = static () => { return new global::System.Collections.Generic.Dictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>(); },
                    SerializeHandler = IReadOnlyDictionaryStringLogEntryVerbositySerializeHandler
                };
                
                // Builds the dictionary metadata with string keys and LogEntryVerbosity values,
                // carrying the serialize handler along inside collectionInfo.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIReadOnlyDictionaryInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>, string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>(options, collectionInfo);
                // Keyed JSON collections cannot be further customized but provide no default number handling.
                // We can thus return the collection directly as a custom converter.
                jsonTypeInfo.NumberHandling = null;
            }

            // Tags the metadata with this context whichever branch produced it, then returns it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes a string-to-LogEntryVerbosity dictionary as a JSON object straight to the writer,
        /// handling null itself and delegating each value to the LogEntryVerbosity metadata.
        /// </summary>
        private void IReadOnlyDictionaryStringLogEntryVerbositySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity> value)
        {
            // A null dictionary becomes the JSON literal null and nothing else is written, so no
            // start or end object token appears.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Opens the object before any entry; an empty dictionary therefore produces just {}
            // once the end token is written after the loop.
            writer.WriteStartObject();
            foreach (global::System.Collections.Generic.KeyValuePair<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity> entry in value)
            {
                // Keys are written as property names in the order the dictionary enumerates them,
                // with no renaming or deduplication applied here.
                writer.WritePropertyName(entry.Key);
                // Each value is written through the LogEntryVerbosity metadata on this context, so
                // an entry keyed "Network" produces "Network" followed by whatever JSON that
                // metadata emits for the verbosity value.
                global::System.Text.Json.JsonSerializer.Serialize(writer, entry.Value, LogEntryVerbosity);
            }

            // Closes the object opened before the loop, leaving the writer balanced for whatever
            // is written after this dictionary.
            writer.WriteEndObject();
        }
        #nullable restore

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        #nullable disable // Unannotated for compat with .NET 7 and lower: https://github.com/dotnet/runtime/pull/84185
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>> IReadOnlyDictionaryStringResourceProviderMetadata
        {
            // Lazily resolves and caches the metadata for string-to-ResourceProviderMetadata
            // dictionaries through Options.GetTypeInfo on first read, in the same way as the other
            // dictionary properties.
            get => _IReadOnlyDictionaryStringResourceProviderMetadata ?? (_IReadOnlyDictionaryStringResourceProviderMetadata = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>)));
        }
        #nullable restore
    }
}
