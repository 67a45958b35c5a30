using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Provides internal utilities for converting runtime objects and exceptions into serializable
/// representations suitable for transport or inspection in the diagnostics protocol.
/// </summary>
/// <param name="variantConverter">The converter used to transform runtime values into protocol-compatible variants.</param>
internal class RuntimeObjectConverter(VariantConverter variantConverter)
{
    private VariantConverter _variantConverter = variantConverter;
    private readonly Dictionary<Type, PropertyInfoRuntimeState> _editorInfoCache = [];

    /// <summary>
    /// Gets the converter used to transform values between runtime and protocol-compatible representations.
    /// </summary>
    /// <value>
    /// A <see cref="VariantConverter"/> used to convert values between runtime and protocol variant formats.
    /// </value>
    protected VariantConverter VariantConverter => _variantConverter;

    /// <summary>
    /// Gets the editor information associated with the specified type.
    /// </summary>
    /// <param name="propertyType">The type for which to retrieve editor information. This type is typically a property or field type used in an editor context.</param>
    /// <returns>A <see cref="PropertyEditorInfo"/> instance containing editor information for the specified type.</returns>
    public PropertyEditorInfo? GetEditorInfo(Type propertyType)
    {
        // Results are cached per type even when EditorInfo is null, so each type is inspected only
        // once. The cached choices are reused by every later enum conversion.
        if (!_editorInfoCache.TryGetValue(propertyType, out var runtimeState))
            _editorInfoCache.Add(propertyType, runtimeState = GetEditorInfoCore(propertyType));

        return runtimeState.EditorInfo;
    }

    /// <summary>
    /// Retrieves editor information for a specified type.
    /// </summary>
    /// <param name="propertyType">The type for which to retrieve editor information.</param>
    /// <returns>A <see cref="PropertyEditorInfo"/> instance containing editor metadata for the specified type.</returns>
    protected virtual PropertyInfoRuntimeState GetEditorInfoCore(Type propertyType)
    {
        PropertyEditorInfo? editorInfo = null;

        if (propertyType.IsEnum)
        {
            var edChoices = new Dictionary<long, ObjectValueVariant>();
            var isMultiChoices = propertyType.IsDefined(typeof(FlagsAttribute), false);

            // Values come boxed as the underlying type and are widened to long so every enum
            // shares one key type.
            foreach (var val in Enum.GetValuesAsUnderlyingType(propertyType))
            {
                var iVal = Convert.ToInt64(val, CultureInfo.InvariantCulture);
                // Aliased enum values keep only the first name returned. For a flags enum, zero is
                // left out because (x & 0) == 0 holds for every x, so a zero choice would always
                // appear selected.
                if (edChoices.ContainsKey(iVal) || (iVal == 0 && isMultiChoices))
                    continue;

                // Enum.GetName accepts a value of the underlying type as well as the enum itself.
                var name = Enum.GetName(propertyType, val);

                edChoices.Add(iVal, _variantConverter.AsVariant(iVal) with
                {
                    DisplayPreview = name
                });
            }

            editorInfo = new PropertyEditorInfo
            {
                Choices = edChoices.Values,
                IsMultiChoice = isMultiChoices
            };
        }
        return new PropertyInfoRuntimeState(propertyType) { EditorInfo = editorInfo };
    }

    /// <summary>
    /// Converts the specified runtime object to a <see cref="ValueVariant"/> representation.
    /// </summary>
    /// <remarks>This method supports conversion of primitive types, strings, collections, references, and
    /// exceptions to their corresponding <see cref="ValueVariant"/> forms. If the object type is not directly supported,
    /// framework-specific conversion is attempted. This conversion is typically used for serialization or inter-process
    /// communication scenarios where runtime objects need to be represented in a uniform format.</remarks>
    /// <param name="value">The runtime object to convert. Can be <c>null</c>.</param>
    /// <returns>A <see cref="ValueVariant"/> that encapsulates the converted value. Returns <see
    /// cref="NullValueVariant.Instance"/> if <paramref name="value"/> is <c>null</c>.</returns>
    public virtual ValueVariant AsRuntimeVariant(object? value)
    {
        // Null maps to typeof(object), which is never an enum, so the call returns
        // NullValueVariant.
        return AsRuntimeVariant(value, value?.GetType() ?? typeof(object));
    }

    /// <summary>
    /// Converts the specified runtime object to a <see cref="ValueVariant"/> representation.
    /// </summary>
    /// <remarks>This method supports conversion of primitive types, strings, collections, references, and
    /// exceptions to their corresponding <see cref="ValueVariant"/> forms. If the object type is not directly supported,
    /// framework-specific conversion is attempted. This conversion is typically used for serialization or inter-process
    /// communication scenarios where runtime objects need to be represented in a uniform format.</remarks>
    /// <param name="value">The runtime object to convert. Can be <c>null</c>.</param>
    /// <param name="propertyType">
    /// The expected property type of <paramref name="value"/>, used to guide the conversion process.</param>
    /// <returns>A <see cref="ValueVariant"/> that encapsulates the converted value. Returns <see
    /// cref="NullValueVariant.Instance"/> if <paramref name="value"/> is <c>null</c>.</returns>
    public virtual ValueVariant AsRuntimeVariant(object? value, Type propertyType)
    {
        ValueVariant variant;
        // Null is handled before the enum branch, so a null enum value gives NullValueVariant
        // rather than a choice.
        if (value == null)
        {
            return NullValueVariant.Instance;
        }

        if (propertyType.IsEnum)
        {
            var einfo = GetEditorInfo(propertyType);

            // A flags value is sent as the list of choices whose bits are all set. For A=1, B=2,
            // C=4 and a value of 5, this gives [1, 4]. A combined member such as AB=3 shows only
            // when both its bits are set. Bits with no named choice are left out of the list but
            // stay in the preview.
            if (einfo?.IsMultiChoice == true)
            {
                var enumValue = Convert.ToInt64(value);

                // Choices are built from AsVariant(long), so AsObject is expected to give back
                // longs. Cast<long> throws InvalidCastException on anything else.
                return _variantConverter.AsVariant(
                    (einfo.Choices ?? throw new InvalidOperationException("PropertyEditorInfo.Choices cannot be null."))
                        .Select(_variantConverter.AsObject).Cast<long>().Where(choice => (enumValue & choice) == choice).Select(choice => choice),
                    value.ToDisplayPreview());
            }

            // Non-flags enums are always sent as a 64-bit number, whatever the underlying type,
            // and values with no name pass through unchanged.
            var iValue = Convert.ToInt64(value);
            return _variantConverter.AsVariant(iValue) with
            {
                DisplayPreview = value.ToDisplayPreview()
            };
        }

        // Order matters: a type matching several cases takes the first. String is tested before
        // the collection cases, built-in primitives before the framework hook, and ValueType
        // before IEnumerable.
        switch (value)
        {
            case string serializableString:
                variant = _variantConverter.AsVariant(serializableString);
                break;
            case bool serializableBool:
                variant = _variantConverter.AsVariant(serializableBool);
                break;
            case char serializableChar:
                variant = _variantConverter.AsVariant(serializableChar);
                break;
            case sbyte serializableSByte:
                variant = _variantConverter.AsVariant(serializableSByte);
                break;
            case byte serializableByte:
                variant = _variantConverter.AsVariant(serializableByte);
                break;
            case short serializableShort:
                variant = _variantConverter.AsVariant(serializableShort);
                break;
            case ushort serializableUShort:
                variant = _variantConverter.AsVariant(serializableUShort);
                break;
            case int serializableInt:
                variant = _variantConverter.AsVariant(serializableInt);
                break;
            case uint serializableUInt:
                variant = _variantConverter.AsVariant(serializableUInt);
                break;
            case long serializableLong:
                variant = _variantConverter.AsVariant(serializableLong);
                break;
            case ulong serializableULong:
                variant = _variantConverter.AsVariant(serializableULong);
                break;
            case float serializableFloat:
                variant = _variantConverter.AsVariant(serializableFloat);
                break;
            case double serializableDouble:
                variant = _variantConverter.AsVariant(serializableDouble);
                break;
            case decimal serializableDecimal:
                variant = _variantConverter.AsVariant(serializableDecimal);
                break;
            case Half serializableHalf:
                variant = _variantConverter.AsVariant((float)serializableHalf);
                break;
            case NFloat serializableNFloat:
                variant = _variantConverter.AsVariant((double)serializableNFloat);
                break;
            case Uri uri:
                variant = _variantConverter.AsVariant(uri);
                break;
            case Guid guid:
                variant = _variantConverter.AsVariant(guid);
                break;
            case TimeSpan timeSpan:
                variant = _variantConverter.AsVariant(timeSpan);
                break;
            case DateTime dateTime:
                variant = _variantConverter.AsVariant(dateTime);
                break;
            // Any value not caught by the cases above is offered to the framework converter first.
            // Exceptions, collections, types and plain objects only reach their own cases when the
            // converter returns null.
            case not null when _variantConverter.TryAsFrameworkVariant(value) is { } frameworkVariant:
                variant = frameworkVariant;
                break;

            case Exception exception:
                variant = _variantConverter.AsVariant(exception);
                break;

            // Choice lists coming back from the editor are unwrapped to their long values, and
            // anything else is dropped. The recursive call receives an IEnumerable<long>, so it
            // lands in the long collection case rather than here again.
            case IEnumerable<ObjectValueVariant> hetObjectCollection:
                variant = AsRuntimeVariant(hetObjectCollection.Select(_variantConverter.AsObject).OfType<long>(), propertyType);
                break;
            case IEnumerable<string> strCollection:
                variant = _variantConverter.AsVariant(strCollection);
                break;
            case IEnumerable<long> longCollection:
                variant = _variantConverter.AsVariant(longCollection);
                break;
            case IEnumerable<int> intCollection:
                variant = _variantConverter.AsVariant(intCollection);
                break;
            case IEnumerable<double> doubleCollection:
                variant = _variantConverter.AsVariant(doubleCollection);
                break;
            case Type runtimeTypeReference:
                variant = _variantConverter.AsVariant(runtimeTypeReference.AsTypeReference());
                break;
            // Placed before the IEnumerable case, so structs that are enumerable also take this
            // path.
            case ValueType valueType:
                variant = _variantConverter.AsVariant(valueType.AsNullReference(valueType.ToDisplayPreview()));
                break;
            case IEnumerable enumerable:
                variant = _variantConverter.AsVariant(enumerable.AsObjectReference(enumerable.ToDisplayPreview()));
                break;
            default:
                variant = _variantConverter.AsVariant(value.AsObjectReference(value.ToDisplayPreview()));
                break;
        }

        return variant;
    }

    /// <summary>
    /// Converts the specified <see cref="ValueVariant"/> to its corresponding runtime object representation.
    /// </summary>
    /// <remarks>If the variant contains a reference to a runtime object, that object is resolved and
    /// returned. This method can be used to materialize objects previously transmitted as part of a diagnostics
    /// protocol.</remarks>
    /// <param name="value">The value variant to convert. Can represent a type reference, a runtime object reference, or a transportable value.
    /// Cannot be <see langword="null"/>.</param>
    /// <returns>An object representing the runtime value of the specified <paramref name="value"/>. Returns the resolved runtime
    /// object if the variant references one, or the underlying value if it is transportable. Returns <see
    /// langword="null"/> if the variant does not represent a valid runtime value.</returns>
    public object? AsObjectValue(ValueVariant value)
    {
        return AsObjectValue(value, typeof(object));
    }

    /// <summary>
    /// Converts the specified <see cref="ValueVariant"/> to its corresponding runtime object representation based on
    /// the provided property type.
    /// </summary>
    /// <remarks>If the variant contains a reference to a runtime object, that object is resolved and
    /// returned. This method can be used to materialize objects previously transmitted as part of a diagnostics
    /// protocol.</remarks>
    /// <param name="value">The value variant to convert. Can represent a type reference, a runtime object reference, or a transportable value.
    /// Cannot be <see langword="null"/>.</param>
    /// <param name="propertyType">
    /// The expected property type of <paramref name="value"/>, used to guide the conversion process.</param>
    /// <returns>An object representing the runtime value of the specified <paramref name="value"/>. Returns the resolved runtime
    /// object if the variant references one, or the underlying value if it is transportable. Returns <see
    /// langword="null"/> if the variant does not represent a valid runtime value.</returns>
    public virtual object? AsObjectValue(ValueVariant value, Type propertyType)
    {
        // Type references resolve to registered types and object references or raw ids to
        // registered objects. The enum handling below then works on the resolved value.
        var nodeData = _variantConverter.AsObject(value);
        if (nodeData is TypeReference typeReference)
            nodeData = ClrRegistry.GetType(typeReference.Id);

        if (nodeData is RuntimeObjectReference rootedObject)
            nodeData = ClrRegistry.GetObject(rootedObject.Id);

        if (nodeData is RuntimeObjectId targetId)
            nodeData = ClrRegistry.GetObject(targetId);

        if (nodeData != null)
        {
            if (propertyType.IsEnum && Enum.GetUnderlyingType(propertyType) is { } underlyingType)
            {
                // Flag lists are ORed back into one number, so [1, 4] gives 5 and an empty list
                // gives 0. Convert.ChangeType throws OverflowException if the result does not fit
                // the underlying type.
                if (nodeData is IEnumerable<long> values)
                {
                    nodeData = Convert.ChangeType(
                        values.Aggregate(0L, (current, flag) => current | flag),
                        underlyingType, CultureInfo.InvariantCulture);
                    return Enum.ToObject(propertyType, nodeData);
                }
                if (nodeData is long longValue)
                {
                    nodeData = Convert.ChangeType(longValue, underlyingType, CultureInfo.InvariantCulture);
                    return Enum.ToObject(propertyType, nodeData);
                }
                // For an enum property, any payload other than a long or a list of longs gives
                // null.
                return null;
            }

            return nodeData;
        }
        else if (nodeData == null && propertyType.IsEnum)
        {
            // A null variant for an enum property yields the zero value of that enum rather than
            // null, so a non-nullable enum target still receives a value.
            nodeData = Convert.ChangeType(0, Enum.GetUnderlyingType(propertyType), CultureInfo.InvariantCulture);
            return Enum.ToObject(propertyType, nodeData);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Retrieves a read-only collection of value choices and their associated metadata from a static class's public properties.
    /// </summary>
    /// <remarks>This method only considers public static properties with a single parameterless getter and no
    /// setter. If a property's type does not match the specified generic type, the property is ignored.</remarks>
    /// <typeparam name="TType">The type of the values to retrieve from the static properties. Must be a class type backed by public properties.</typeparam>
    /// <returns>A tuple containing a read-only collection of <see cref="ObjectValueVariant"/> and a list of values that match
    /// the specified type.</returns>
    protected (IReadOnlyCollection<ObjectValueVariant> ObjectValues, object BackingData) GetChoicesFromClassEnum<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] TType>()
    {
        // The owner type doubles as the value type, so only static properties typed exactly as
        // TType are offered.
        return GetChoicesFromClassEnum<TType>(typeof(TType));
    }

    /// <summary>
    /// Retrieves a read-only collection of value choices and their associated metadata from a static class's public properties.
    /// </summary>
    /// <remarks>This method only considers public static properties with a single parameterless getter and no
    /// setter. If a property's type does not match the specified generic type, the property is ignored.</remarks>
    /// <param name="ownerType">The type owning the static properties to retrieve values from. Must be a class type backed by public properties.</param>
    /// <typeparam name="TReturnType">The type of the values to retrieve from the static properties.</typeparam>
    /// <returns>A tuple containing a read-only collection of <see cref="ObjectValueVariant"/> and a list of values that match
    /// the specified type.</returns>
    protected (IReadOnlyCollection<ObjectValueVariant> ObjectValues, object BackingData) GetChoicesFromClassEnum<TReturnType>([DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] Type ownerType)
    {
        // Value-type owners are rejected before any reflection runs.
        if (ownerType.IsValueType)
            throw new InvalidOperationException("If you don't want to make your life harder, handle multi-value structures manually.");

        var result = new List<ObjectValueVariant>();
        var backingData = new List<object>();

        // Each value is added to both lists in the same step, so BackingData[i] always belongs to
        // ObjectValues[i]. The property name becomes the display label.
        foreach (var (name, value) in GetValuesFromClassEnum<TReturnType>(ownerType))
        {
            backingData.Add(value);
            result.Add(_variantConverter.AsVariant(value.AsObjectReference(name)));
        }

        return (result, backingData);
    }

    /// <summary>
    /// Retrieves values by name from the specified class's public static properties via reflection.
    /// </summary>
    /// <remarks>This method only considers public static properties that have a matching type and are
    /// non-nullable.  All properties without setters are eligible, provided their type matches the specified generic
    /// type. This method only yields non-null values.</remarks>
    /// <param name="ownerType">The type owning the static properties being iterated over.</param>
    /// <typeparam name="TReturnType">The type of the values inside the reference.</typeparam>
    /// <returns>A sequence enumerating the properties name and non-null value.</returns>
    protected IEnumerable<(string Label, TReturnType Value)> GetValuesFromClassEnum<TReturnType>([DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] Type ownerType)
    {
        var properties = ownerType.GetProperties(BindingFlags.Static | BindingFlags.Public);

        foreach (var propertyInfo in properties)
        {
            // The property type must equal TReturnType exactly, so derived or base typed
            // properties are skipped. Any setter, even a non-public one, also excludes the
            // property.
            if (propertyInfo is { SetMethod: null, GetMethod: { } getMethod } && propertyInfo.PropertyType == typeof(TReturnType))
            {
                // Getters run lazily as the sequence is enumerated. An exception from a getter
                // surfaces as TargetInvocationException and ends the enumeration.
                var value = getMethod.Invoke(null, null);
                {
                    // Null results fail the type pattern and are never yielded.
                    if (value is TReturnType instance)
                        yield return (propertyInfo.Name, instance);
                }
            }
        }
    }
}
