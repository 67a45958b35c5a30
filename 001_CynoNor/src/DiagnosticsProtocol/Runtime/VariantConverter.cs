/*
 * Converts between CLR values and ValueVariant objects, whose payload is a JsonNode tagged with a
 * type reference. UnsafeAsVariant picks a typed AsVariant overload by runtime type, and AsObject
 * and DeserializeValue reverse the mapping by reading the type id. An optional framework converter
 * supplies an unset sentinel, extra serialization and deserialization, and string parsing; without
 * it, those paths return null or throw. TryResolveDisplayPreview builds a display string from a
 * variant, and ParseFromString turns text into a typed value, both reusing the same
 * deserialization.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;

namespace CynoNor.DiagnosticsProtocol.Runtime
{
    internal partial class VariantConverter
    {
        /// <summary>
        /// Optional converter for framework-specific values; when it is null, UnsetValueVariant
        /// cannot be turned back into an object and ParseFromString only handles built-in types.
        /// </summary>
        private IFrameworkVariantConverter? _frameworkVariantConverter;

        public VariantConverter(IFrameworkVariantConverter? frameworkConverter)
        {
            _frameworkVariantConverter = frameworkConverter;
        }

        /// <summary>
        /// Wraps a value in an <see cref="ValueVariant"/> instance.
        /// The <paramref name="value"/> can be a primitive, a framework-specific type,
        /// or any other type, depending on <see cref="IFrameworkVariantConverter"/> configuration.
        /// If you're dealing with unknown types, use <see cref="TryAsFrameworkVariant(object?)"/>.
        /// </summary>
        public ValueVariant? UnsafeAsVariant(object? value)
        {
            // Arm order matters: existing variants pass through unchanged, and an empty
            // ObjectValueVariant sequence becomes NullValueVariant because UnwrapArray returns
            // null for it. Primitives are matched before the framework converter, so they never
            // reach it, while exceptions, references and collections come after it and can be
            // claimed by it. Half and NFloat are widened, so they come back as float and double. A
            // string is not caught by the IEnumerable<string> arm, and unmatched types yield null.
            return value switch
            {
                IEnumerable<ObjectValueVariant> variants => (ValueVariant?)UnwrapArray(variants) ?? NullValueVariant.Instance,
                ValueVariant variant => variant,
                null => NullValueVariant.Instance,
                _ when value == _frameworkVariantConverter?.UnsetValue => UnsetValueVariant.Instance,
                string str => AsVariant(str),
                bool boolean => AsVariant(boolean),
                char character => AsVariant(character),
                sbyte sbyte8 => AsVariant(sbyte8),
                byte byte8 => AsVariant(byte8),
                short int16 => AsVariant(int16),
                ushort uint16 => AsVariant(uint16),
                int int32 => AsVariant(int32),
                uint uint32 => AsVariant(uint32),
                long int64 => AsVariant(int64),
                ulong uint64 => AsVariant(uint64),
                float float32 => AsVariant(float32),
                double float64 => AsVariant(float64),
                decimal dec => AsVariant(dec),
                Half half => AsVariant((float)half),
                NFloat nfloat => AsVariant((double)nfloat),
                Uri uri => AsVariant(uri),
                Guid guid => AsVariant(guid),
                TimeSpan timeSpan => AsVariant(timeSpan),
                DateTime dateTime => AsVariant(dateTime),
                not null when TryAsFrameworkVariant(value) is { } variant => variant,
                Exception ex => AsVariant(ex),
                RemoteException ex => AsVariant(ex),
                TypeReference type => AsVariant(type),
                RuntimeObjectReference reference => AsVariant(reference),
                RuntimeObjectId reference => AsVariant(reference),
                IEnumerable<RuntimeObjectReference> references => AsVariant(references),
                IEnumerable<RuntimeObjectId> references => AsVariant(references),
                IEnumerable<string> enumerable => AsVariant(enumerable),
                IEnumerable<long> enumerable => AsVariant(enumerable),
                IEnumerable<int> enumerable => AsVariant(enumerable),
                IEnumerable<double> enumerable => AsVariant(enumerable),
                _ => null,
            };
        }

        /// <summary>
        /// Returns null when no framework converter is configured, so callers can fall through to
        /// other handling.
        /// </summary>
        public ValueVariant? TryAsFrameworkVariant(object? value)
        {
            if (_frameworkVariantConverter is null)
            {
                return null;
            }

            // The unset sentinel is mapped before delegating so that SerializeValue never receives
            // it.
            if (value == _frameworkVariantConverter.UnsetValue)
            {
                return UnsetValueVariant.Instance;
            }

            // A null result means the framework converter did not handle the value;
            // UnsafeAsVariant then continues with its later arms.
            return _frameworkVariantConverter.SerializeValue(value);
        }

        public ValueVariant AsVariant(TypeReference typeReference)
        {
            return new TypeValueVariant(typeReference);
        }

        public ValueVariant AsVariant(Exception exception)
        {
            // The exception is stored as a RemoteException; AsObject rebuilds a CLR exception from
            // it through ToException.
            return new ExceptionValueVariant(new RemoteException(exception));
        }

        public ValueVariant AsVariant(RemoteException exception)
        {
            return new ExceptionValueVariant(exception);
        }

        /// <summary>
        /// The optional preview is stored on the array variant, and TryResolveDisplayPreview
        /// returns it before any other source.
        /// </summary>
        public ValueVariant AsVariant(IEnumerable<string> enumerable, string? displayPreview = null)
        {
            return AsVariant(enumerable,
                s => JsonValue.Create(s),
                WellKnownTypes.String,
                displayPreview);
        }

        public ValueVariant AsVariant(IEnumerable<long> enumerable, string? displayPreview = null)
        {
            return AsVariant(enumerable,
                s => JsonValue.Create(s),
                WellKnownTypes.Int64,
                displayPreview);
        }

        public ValueVariant AsVariant(IEnumerable<int> enumerable, string? displayPreview = null)
        {
            return AsVariant(enumerable,
                s => JsonValue.Create(s),
                WellKnownTypes.Int32,
                displayPreview);
        }

        public ValueVariant AsVariant(IEnumerable<double> enumerable, string? displayPreview = null)
        {
            return AsVariant(enumerable,
                s => JsonValue.Create(s),
                WellKnownTypes.Double,
                displayPreview);
        }

        public ValueVariant AsVariant(IEnumerable<RuntimeObjectId> enumerable, string? displayPreview = null)
        {
            // Only the numeric id is kept, so AsObject returns a RuntimeObjectIdCollection rather
            // than individual references.
            return AsVariant(enumerable,
                s => JsonValue.Create(s.Value),
                WellKnownTypes.ObjectId,
                displayPreview);
        }

        public ValueVariant AsVariant(IEnumerable<RuntimeObjectReference> enumerable, string? displayPreview = null)
        {
            // Each reference is reduced to its id, and its type reference and preview are dropped,
            // so the result matches the RuntimeObjectId overload.
            return AsVariant(enumerable,
                s => JsonValue.Create(s.Id.Value),
                WellKnownTypes.ObjectId,
                displayPreview);
        }

        /// <summary>
        /// Enumerates the source once and converts each item into a JsonArray element.
        /// </summary>
        private ValueVariant AsVariant<T>(IEnumerable<T> enumerable, Func<T, JsonNode?> convert, TypeId elementType, string? displayPreview)
        {
            var array = new JsonArray();
            foreach (var item in enumerable)
            {
                array.Add(convert(item));
            }

            // The element type reference uses the "System" namespace and the CLR type name from
            // ToWellKnownType, for example "String" for string elements. The null-forgiving
            // operator assumes that each element type passed in maps to a known type.
            return new ArrayValueVariant(array, new TypeReference(elementType, "System", elementType.ToWellKnownType()!.Name), displayPreview);
        }

        /// <summary>
        /// Deserializes the <see cref="ValueVariant"/> object into a CLR object.
        /// </summary>
        public object? AsObject(ValueVariant? variant)
        {
            // Inverse of UnsafeAsVariant. For arrays, each JSON element is rewrapped as an
            // ObjectValueVariant with the array's element type and deserialized on its own. The
            // sequence is then materialised as a typed array chosen by element id, or as a
            // RuntimeObjectIdCollection for object ids. Any other element type throws
            // NotImplementedException.
            return variant switch
            {
                NullValueVariant _ => null,
                UnsetValueVariant _ => _frameworkVariantConverter?.UnsetValue ?? throw new InvalidOperationException("Framework converter is not set."),
                ExceptionValueVariant exceptionVariant => exceptionVariant.Exception.ToException(),
                TypeValueVariant typeVariant => typeVariant.TypeReference,
                ObjectValueVariant objVariant => DeserializeValue(objVariant),
                ArrayValueVariant(var array, var elementTypeReference, _) => array.Select(v => DeserializeValue(v is null ? null : new ObjectValueVariant(v, elementTypeReference))) switch
                {
                    var values when elementTypeReference.Id == WellKnownTypes.String => values.Cast<string>().ToArray(),
                    var values when elementTypeReference.Id == WellKnownTypes.Int64 => values.Cast<long>().ToArray(),
                    var values when elementTypeReference.Id == WellKnownTypes.Int32 => values.Cast<int>().ToArray(),
                    var values when elementTypeReference.Id == WellKnownTypes.Double => values.Cast<double>().ToArray(),
                    var values when elementTypeReference.Id == WellKnownTypes.ObjectId => new RuntimeObjectIdCollection(values.Cast<RuntimeObjectId>().ToArray(), elementTypeReference),
                    _ => throw new NotImplementedException($"Array of type {elementTypeReference.Name} is not implemented."),
                },
                _ => throw new NotImplementedException($"ValueVariant is not supported: {variant.GetType()}"),
            };
        }

        /// <summary>
        /// A null string becomes NullValueVariant, which is why this overload returns ValueVariant
        /// rather than ObjectValueVariant.
        /// </summary>
        public ValueVariant AsVariant(string? value) => value is not null ? new ObjectValueVariant(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(string))) : NullValueVariant.Instance;
        public ObjectValueVariant AsVariant(bool value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(bool)));
        public ObjectValueVariant AsVariant(char value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(char)));
        public ObjectValueVariant AsVariant(sbyte value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(sbyte)));
        public ObjectValueVariant AsVariant(byte value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(byte)));
        public ObjectValueVariant AsVariant(short value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(short)));
        public ObjectValueVariant AsVariant(ushort value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(ushort)));
        public ObjectValueVariant AsVariant(int value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(int)));
        public ObjectValueVariant AsVariant(uint value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(uint)));
        public ObjectValueVariant AsVariant(long value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(long)));
        public ObjectValueVariant AsVariant(ulong value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(ulong)));

        /// <summary>
        /// TryBinaryFloatingPointAsStringJson is tried first, and if it yields null the value is
        /// stored as a JSON number. DeserializeValue reads Single and Double back through
        /// AsBinaryFloatingPoint, which takes either form.
        /// </summary>
        public ObjectValueVariant AsVariant(float value) => new(TryBinaryFloatingPointAsStringJson(value) ?? JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(float)));
        public ObjectValueVariant AsVariant(double value) => new(TryBinaryFloatingPointAsStringJson(value) ?? JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(double)));

        public ObjectValueVariant AsVariant(decimal value) => new(JsonValue.Create(value)!, TypeId.FromWellKnownType(typeof(decimal)));
        /// <summary>
        /// Uri, Guid, TimeSpan and DateTime are stored as strings in fixed formats: Guid "N" has 32
        /// hex digits with no hyphens, TimeSpan "c" looks like "1.02:03:04", and DateTime "o" is
        /// the round-trip form. DeserializeValue parses them back with the same format strings.
        /// </summary>
        public ObjectValueVariant AsVariant(Uri value) => new(JsonValue.Create(value.ToString())!, TypeId.FromWellKnownType(typeof(Uri)));
        public ObjectValueVariant AsVariant(Guid value) => new(JsonValue.Create(value.ToString("N"))!, TypeId.FromWellKnownType(typeof(Guid)));
        public ObjectValueVariant AsVariant(TimeSpan value) => new(JsonValue.Create(value.ToString("c"))!, TypeId.FromWellKnownType(typeof(TimeSpan)));
        public ObjectValueVariant AsVariant(DateTime value) => new(JsonValue.Create(value.ToString("o"))!, TypeId.FromWellKnownType(typeof(DateTime)));

        /// <summary>
        /// A bare id carries only the generic System.Object type, unlike the reference overload
        /// below, which keeps the referenced object's own type reference and preview.
        /// </summary>
        public ObjectValueVariant AsVariant(RuntimeObjectId value) => new(JsonValue.Create(value.Value)!, new TypeReference(WellKnownTypes.ObjectId, "System", "Object"));
        public ObjectValueVariant AsVariant(RuntimeObjectReference value) => new(JsonValue.Create(value.Id.Value)!, value.TypeReference, value.DisplayPreview);

        /// <summary>
        /// Only variants whose JSON payload is a number can yield a reference; any other payload
        /// kind returns null. A numeric variant whose type is a well-known primitive also returns
        /// null, because DeserializeValue gives back the primitive itself: an Int32 variant holding
        /// 5 yields the int 5, which matches no arm.
        /// </summary>
        public RuntimeObjectReference? TryAsObjectReference(ValueVariant? variant)
        {
            if (variant is not ObjectValueVariant objectVariant)
            {
                return null;
            }

            if (objectVariant.ValueAsJson.GetValueKind() == System.Text.Json.JsonValueKind.Number)
            {
                var value = DeserializeValue(objectVariant);
                // A bare id is promoted to a reference that takes the variant's type reference and
                // a preview computed by TryResolveDisplayPreview.
                var objectReference = value switch
                {
                    RuntimeObjectId objId => new RuntimeObjectReference(objId, objectVariant.TypeReference)
                    {
                        DisplayPreview = TryResolveDisplayPreview(objectVariant)
                    },
                    RuntimeObjectReference objReference => objReference,
                    _ => null
                };

                return objectReference;
            }

            return null;
        }

        /// <summary>
        /// Resolution order: well-known types by id, then the framework converter, then ObjectId,
        /// then any numeric payload as an object reference, otherwise an InvalidOperationException.
        /// Because the framework converter runs before the ObjectId check, it can claim object id
        /// variants.
        /// </summary>
        private object? DeserializeValue(ObjectValueVariant? variant)
        {
            if (variant?.ValueAsJson is null)
            {
                return null;
            }

            var json = variant.ValueAsJson;

            var typeId = variant.TypeReference.Id;
            if (typeId == WellKnownTypes.String) return json.GetValue<string>();
            if (typeId == WellKnownTypes.Boolean) return json.GetValue<bool>();
            if (typeId == WellKnownTypes.NullableBoolean) return json.GetValue<bool?>();
            if (typeId == WellKnownTypes.Char) return json.GetValue<char>();
            if (typeId == WellKnownTypes.NullableChar) return json.GetValue<char?>();
            if (typeId == WellKnownTypes.SByte) return json.GetValue<sbyte>();
            if (typeId == WellKnownTypes.NullableSByte) return json.GetValue<sbyte?>();
            if (typeId == WellKnownTypes.Byte) return json.GetValue<byte>();
            if (typeId == WellKnownTypes.NullableByte) return json.GetValue<byte?>();
            if (typeId == WellKnownTypes.Int16) return json.GetValue<short>();
            if (typeId == WellKnownTypes.NullableInt16) return json.GetValue<short?>();
            if (typeId == WellKnownTypes.UInt16) return json.GetValue<ushort>();
            if (typeId == WellKnownTypes.NullableUInt16) return json.GetValue<ushort?>();
            if (typeId == WellKnownTypes.Int32) return json.GetValue<int>();
            if (typeId == WellKnownTypes.NullableInt32) return json.GetValue<int?>();
            if (typeId == WellKnownTypes.UInt32) return json.GetValue<uint>();
            if (typeId == WellKnownTypes.NullableUInt32) return json.GetValue<uint?>();
            if (typeId == WellKnownTypes.Int64) return json.GetValue<long>();
            if (typeId == WellKnownTypes.NullableInt64) return json.GetValue<long?>();
            if (typeId == WellKnownTypes.UInt64) return json.GetValue<ulong>();
            if (typeId == WellKnownTypes.NullableUInt64) return json.GetValue<ulong?>();
            if (typeId == WellKnownTypes.Single) return AsBinaryFloatingPoint<float>(json);
            // For nullable Single and Double the JSON null is checked explicitly before
            // AsBinaryFloatingPoint runs; the other nullable types rely on GetValue with a
            // nullable type argument.
            if (typeId == WellKnownTypes.NullableSingle) return json.GetValueKind() == System.Text.Json.JsonValueKind.Null ? null : AsBinaryFloatingPoint<float>(json);
            if (typeId == WellKnownTypes.Double) return AsBinaryFloatingPoint<double>(json);
            if (typeId == WellKnownTypes.NullableDouble) return json.GetValueKind() == System.Text.Json.JsonValueKind.Null ? null : AsBinaryFloatingPoint<double>(json);
            if (typeId == WellKnownTypes.Decimal) return json.GetValue<decimal>();
            if (typeId == WellKnownTypes.NullableDecimal) return json.GetValue<decimal?>();
            // When parsing fails, these four types return defaults rather than throwing: null for
            // Uri, Guid.Empty, TimeSpan.Zero and DateTime.MinValue. Only absolute URIs are
            // accepted.
            if (typeId == WellKnownTypes.Uri) return Uri.TryCreate(json.GetValue<string>(), UriKind.Absolute, out var value) ? value : null;
            if (typeId == WellKnownTypes.Guid) return Guid.TryParseExact(json.GetValue<string>(), "N", out var value) ? value : Guid.Empty;
            if (typeId == WellKnownTypes.TimeSpan) return TimeSpan.TryParseExact(json.GetValue<string>(), "c", CultureInfo.CurrentCulture, out var value) ? value : TimeSpan.Zero;
            if (typeId == WellKnownTypes.DateTime) return DateTime.TryParseExact(json.GetValue<string>(), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : DateTime.MinValue;

            var frameworkObject = _frameworkVariantConverter?.DeserializeValue(variant);
            if (frameworkObject is not null)
            {
                return frameworkObject;
            }

            if (typeId == WellKnownTypes.ObjectId)
            {
                // The id is read as an int.
                return new RuntimeObjectId(json.GetValue<int>());
            }

            // Any other numeric payload is treated as a reference to a runtime object of the
            // variant's type. For example, a payload of 42 tagged with a non-well-known type
            // becomes a reference with id 42 and that type reference.
            if (json.GetValueKind() == System.Text.Json.JsonValueKind.Number)
            {
                return new RuntimeObjectReference(new RuntimeObjectId(json.GetValue<int>()), variant.TypeReference)
                {
                    DisplayPreview = TryResolveDisplayPreview(variant),
                };
            }

            throw new InvalidOperationException($"Unable to deserialize type {variant.TypeReference.Name}.");
        }

        /// <summary>
        /// Returns the first of these that yields text: "(null)" for missing or null variants, a
        /// stored preview, a matching editor choice name, the ToString of the deserialized value,
        /// and finally a label based on the variant kind.
        /// </summary>
        public string? TryResolveDisplayPreview(ValueVariant? variant, PropertyEditorInfo? editorInfo = null, bool deserializeNonPrimitive = false)
        {
            if (variant is null or NullValueVariant)
            {
                return "(null)";
            }

            if (variant switch
            {
                ObjectValueVariant { DisplayPreview: { } displayPreview } => displayPreview,
                ArrayValueVariant { DisplayPreview: { } displayPreview } => displayPreview,
                _ => null
            } is { } preview)
            {
                return preview;
            }

            // A lookup is built from the editor choices on every call that supplies them.
            if (editorInfo?.Choices is not null && new EditorChoiceLookup(editorInfo.Choices, this).TryGetDisplayName(variant, out var choiceDisplay))
            {
                return choiceDisplay;
            }

            // Only primitive type ids are deserialized unless deserializeNonPrimitive is set. With
            // the flag set, DeserializeValue may throw for a non-numeric payload of an unknown
            // type. Example: an Int32 variant holding 7 with no preview yields "7".
            if (variant is ObjectValueVariant objectVariant
                && (deserializeNonPrimitive || WellKnownTypes.IsPrimitive(objectVariant.TypeReference.Id))
                && DeserializeValue(objectVariant)?.ToString() is { } deserializedPreview)
            {
                return deserializedPreview;
            }

            // Fallback labels: a string array with no preview yields "String[]", and an object
            // variant yields its type name.
            return variant switch
            {
                UnsetValueVariant => "(unset)",
                ExceptionValueVariant exception => exception.Exception.Message,
                TypeValueVariant type => type.TypeReference.Name,
                ObjectValueVariant type => type.TypeReference.Name,
                ArrayValueVariant type => $"{type.ElementTypeReference.Name}[]",
                _ => null,
            };
        }

        /// <summary>
        /// Nullable types are unwrapped first, so "5" parses as an int for int?. A TimeSpan string
        /// that is a whole number is read as ticks, so "600000000" is one minute; otherwise it goes
        /// through TimeSpan.Parse. Primitives go through Convert.ChangeType with the invariant
        /// culture. Decimal is not a CLR primitive, so like any unknown id it reaches the framework
        /// converter, or a NotSupportedException when there is none. Malformed input throws from
        /// the parse calls.
        /// </summary>
        public object? ParseFromString(string value, TypeId typeId)
        {
            var type = typeId.ToWellKnownType();
            if (type is not null)
            {
                var underlyingType = Nullable.GetUnderlyingType(type);
                if (underlyingType is not null)
                {
                    type = underlyingType;
                }

                if (type == typeof(string)) { return value; }
                if (type == typeof(Guid)) { return Guid.Parse(value); }
                if (type == typeof(TimeSpan)) { return long.TryParse(value, out var ticks) ? TimeSpan.FromTicks(ticks) : TimeSpan.Parse(value, CultureInfo.CurrentCulture); }
                if (type == typeof(DateTime)) { return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.None); }
                if (type == typeof(Uri)) { return new Uri(value, UriKind.Absolute); }
                if (type.IsPrimitive) { return Convert.ChangeType(value, type, CultureInfo.InvariantCulture); }
            }

            if (_frameworkVariantConverter is null)
            {
                throw new NotSupportedException($"Parsing from string is not supported for type ID {typeId}.");
            }

            return _frameworkVariantConverter.ParseFromString(value, typeId);
        }

        /// <summary>
        /// Merges separate object variants into one array variant, taking the element type from the
        /// first variant without checking the types of the rest.
        /// </summary>
        private ArrayValueVariant? UnwrapArray(IEnumerable<ObjectValueVariant> variants)
        {
            var array = new JsonArray();
            TypeReference? typeReference = null;
            foreach (var variant in variants)
            {
                // Each node is deep-cloned because a JsonNode can belong to only one parent, and
                // adding the original node would fail while it is still attached to its variant.
                array.Add(variant.ValueAsJson.DeepClone());
                typeReference ??= variant.TypeReference;
            }

            // The type reference is set on the first iteration, so null is returned only for an
            // empty sequence, and UnsafeAsVariant maps that null to NullValueVariant.
            return typeReference is null && array.Count == 0 ? null : new ArrayValueVariant(array, typeReference!);
        }
    }
}
