/*
 * TypeId wraps a plain integer that names a type, and its static methods translate between a fixed
 * set of .NET types and reserved ids from WellKnownTypes. FromWellKnownType turns a .NET Type into
 * an id and asks Get for the matching TypeReference. Get reverses the id through ToWellKnownType
 * to build the namespace and name. Get also caches each reference it builds in a shared static
 * dictionary. Because of that cache, repeated lookups of the same id return the same TypeReference
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents an identifier for a type
/// </summary>
/// <param name="Value">The id of the type</param>
internal record struct TypeId(int Value)
{
    /// <summary>
    /// Both conversions are explicit, so moving between a raw int and a TypeId always needs a
    /// visible cast; no validation happens in either direction.
    /// </summary>
    public static explicit operator int(TypeId value) => value.Value;

    public static explicit operator TypeId(int value) => new(value);

    /// <summary>
    /// Creates a serializable reference of a well known type
    /// </summary>
    public static TypeReference FromWellKnownType(Type type)
    {
        // GetUnderlyingType returns a value only for Nullable<T>, so for int? this gives int and
        // sets isNullable, while for int or string it gives null.
        var underlyingType = Nullable.GetUnderlyingType(type);
        var isNullable = underlyingType is not null;

        // From here on, type is the non-nullable type, so the TypeCode lookup below sees int for
        // both int and int?.
        type = underlyingType ?? type;

        // For an enum, GetTypeCode reports the underlying integer code, so an enum backed by int
        // maps to the Int32 id. DateTime has its own TypeCode that has no case below, so it
        // reaches the default arm and is matched there by direct type comparison.
        var typeCode = Type.GetTypeCode(type);

        TypeReference? reference;

        if (!isNullable)
        {
            // Types with no TypeCode case are compared one by one against Type, Array, Uri, Guid,
            // TimeSpan and DateTime. Any other type leaves reference null.
            reference = typeCode switch
            {
                TypeCode.Boolean => Get(WellKnownTypes.Boolean),
                TypeCode.Char => Get(WellKnownTypes.Char),
                TypeCode.SByte => Get(WellKnownTypes.SByte),
                TypeCode.Byte => Get(WellKnownTypes.Byte),
                TypeCode.Int16 => Get(WellKnownTypes.Int16),
                TypeCode.UInt16 => Get(WellKnownTypes.UInt16),
                TypeCode.Int32 => Get(WellKnownTypes.Int32),
                TypeCode.UInt32 => Get(WellKnownTypes.UInt32),
                TypeCode.Int64 => Get(WellKnownTypes.Int64),
                TypeCode.UInt64 => Get(WellKnownTypes.UInt64),
                TypeCode.Single => Get(WellKnownTypes.Single),
                TypeCode.Double => Get(WellKnownTypes.Double),
                TypeCode.Decimal => Get(WellKnownTypes.Decimal),
                TypeCode.String => Get(WellKnownTypes.String),
                _ => type == typeof(Type)
                        ? Get(WellKnownTypes.Type)
                        : type == typeof(Array)
                            ? Get(WellKnownTypes.Array)
                            : type == typeof(Uri)
                                ? Get(WellKnownTypes.Uri)
                                : type == typeof(Guid)
                                    ? Get(WellKnownTypes.Guid)
                                    : type == typeof(TimeSpan)
                                        ? Get(WellKnownTypes.TimeSpan)
                                        : type == typeof(DateTime)
                                            ? Get(WellKnownTypes.DateTime)
                                            : null
            };
        }
        else
        {
            // Only the primitive numeric, Boolean and Char cases switch to Nullable ids here. A
            // Guid?, TimeSpan? or DateTime? gets the same id as its non-nullable form, for example
            // Guid? yields WellKnownTypes.Guid.
            reference = typeCode switch
            {
                TypeCode.Boolean => Get(WellKnownTypes.NullableBoolean),
                TypeCode.Char => Get(WellKnownTypes.NullableChar),
                TypeCode.SByte => Get(WellKnownTypes.NullableSByte),
                TypeCode.Byte => Get(WellKnownTypes.NullableByte),
                TypeCode.Int16 => Get(WellKnownTypes.NullableInt16),
                TypeCode.UInt16 => Get(WellKnownTypes.NullableUInt16),
                TypeCode.Int32 => Get(WellKnownTypes.NullableInt32),
                TypeCode.UInt32 => Get(WellKnownTypes.NullableUInt32),
                TypeCode.Int64 => Get(WellKnownTypes.NullableInt64),
                TypeCode.UInt64 => Get(WellKnownTypes.NullableUInt64),
                TypeCode.Single => Get(WellKnownTypes.NullableSingle),
                TypeCode.Double => Get(WellKnownTypes.NullableDouble),
                TypeCode.Decimal => Get(WellKnownTypes.NullableDecimal),
                TypeCode.String => Get(WellKnownTypes.String),
                _ => type == typeof(Type)
                        ? Get(WellKnownTypes.Type)
                        : type == typeof(Array)
                            ? Get(WellKnownTypes.Array)
                            : type == typeof(Uri)
                                ? Get(WellKnownTypes.Uri)
                                : type == typeof(Guid)
                                    ? Get(WellKnownTypes.Guid)
                                    : type == typeof(TimeSpan)
                                        ? Get(WellKnownTypes.TimeSpan)
                                        : type == typeof(DateTime)
                                            ? Get(WellKnownTypes.DateTime)
                                            : null
            };
        }

        return reference;
    }

    /// <summary>
    /// Gets the .NET type of a well-known type
    /// </summary>
    /// <returns>The .NET type or null if <see cref="TypeId"/> is not well-known</returns>
    public Type? ToWellKnownType()
    {
        // Equality here is record-struct equality on Value, so any TypeId with the same integer as
        // a WellKnownTypes member matches.
        if (this == WellKnownTypes.String)
        {
            return typeof(string);
        }

        if (this == WellKnownTypes.Type)
        {
            return typeof(Type);
        }

        if (this == WellKnownTypes.Array)
        {
            return typeof(Array);
        }

        if (this == WellKnownTypes.Boolean)
        {
            return typeof(bool);
        }

        if (this == WellKnownTypes.NullableBoolean)
        {
            return typeof(bool?);
        }

        if (this == WellKnownTypes.Char)
        {
            return typeof(char);
        }

        if (this == WellKnownTypes.NullableChar)
        {
            return typeof(char?);
        }

        if (this == WellKnownTypes.SByte)
        {
            return typeof(sbyte);
        }

        if (this == WellKnownTypes.NullableSByte)
        {
            return typeof(sbyte?);
        }

        if (this == WellKnownTypes.Byte)
        {
            return typeof(byte);
        }

        if (this == WellKnownTypes.NullableByte)
        {
            return typeof(byte?);
        }

        if (this == WellKnownTypes.Int16)
        {
            return typeof(short);
        }

        if (this == WellKnownTypes.NullableInt16)
        {
            return typeof(short?);
        }

        if (this == WellKnownTypes.UInt16)
        {
            return typeof(ushort);
        }

        if (this == WellKnownTypes.NullableUInt16)
        {
            return typeof(ushort?);
        }

        if (this == WellKnownTypes.Int32)
        {
            return typeof(int);
        }

        if (this == WellKnownTypes.NullableInt32)
        {
            return typeof(int?);
        }

        if (this == WellKnownTypes.UInt32)
        {
            return typeof(uint);
        }

        if (this == WellKnownTypes.NullableUInt32)
        {
            return typeof(uint?);
        }

        if (this == WellKnownTypes.Int64)
        {
            return typeof(long);
        }

        if (this == WellKnownTypes.NullableInt64)
        {
            return typeof(long?);
        }

        if (this == WellKnownTypes.UInt64)
        {
            return typeof(ulong);
        }

        if (this == WellKnownTypes.NullableUInt64)
        {
            return typeof(ulong?);
        }

        if (this == WellKnownTypes.Single)
        {
            return typeof(float);
        }

        if (this == WellKnownTypes.NullableSingle)
        {
            return typeof(float?);
        }

        if (this == WellKnownTypes.Double)
        {
            return typeof(double);
        }

        if (this == WellKnownTypes.NullableDouble)
        {
            return typeof(double?);
        }

        if (this == WellKnownTypes.Decimal)
        {
            return typeof(decimal);
        }

        if (this == WellKnownTypes.NullableDecimal)
        {
            return typeof(decimal?);
        }

        if (this == WellKnownTypes.Uri)
        {
            return typeof(Uri);
        }

        if (this == WellKnownTypes.Guid)
        {
            return typeof(Guid);
        }

        if (this == WellKnownTypes.TimeSpan)
        {
            return typeof(TimeSpan);
        }

        if (this == WellKnownTypes.DateTime)
        {
            return typeof(DateTime);
        }

        // Any id not listed above, including ids for types that are not well known, yields null.
        return null;
    }

    /// <summary>
    /// The cache is keyed by id and is shared by all callers. It holds one TypeReference per
    /// well-known id once Get has been asked for it.
    /// </summary>
    private static readonly Dictionary<TypeId, TypeReference> s_wellKnownCache = [];

    /// <summary>
    /// Retrieves a well known type
    /// </summary>
    /// <param name="typeId">Type id of the type</param>
    internal static TypeReference Get(TypeId typeId)
    {
        // A hit returns the stored instance without rebuilding the name.
        if (!s_wellKnownCache.TryGetValue(typeId, out var reference))
        {
            // The null-forgiving operator assumes typeId is one of the ids ToWellKnownType maps.
            // In this file only WellKnownTypes members are passed in.
            var type = typeId.ToWellKnownType()!;
            // The namespace text is removed and the leading dot trimmed, so typeof(int), whose
            // ToString is "System.Int32" with namespace "System", becomes ".Int32" and then
            // "Int32".
            var typeName = type.ToString().Replace(type.Namespace!, string.Empty).TrimStart('.');

            // The chained assignment stores the new reference in the cache and also keeps it in
            // the local that is returned below.
            s_wellKnownCache[typeId] = reference = new TypeReference(typeId, type.Namespace, typeName);
        }

        return reference;
    }
}
