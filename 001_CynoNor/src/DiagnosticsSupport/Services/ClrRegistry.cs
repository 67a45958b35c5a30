using CynoNor.DiagnosticsSupport.Utilities;
using CynoNor.DiagnosticsProtocol.Runtime;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsSupport.Services;

/// <summary>
/// Global registry of all objects that are accessible in the target process.
/// At any point, the registries should contain entries for all existing
/// objects, types, and members that we might refer to.
/// </summary>
internal static class ClrRegistry
{
    /// <summary>
    /// Objects are held weakly, so an id can stop resolving once its object is collected. Types and
    /// members are kept by the strong registries below.
    /// </summary>
    public static WeakObjectRegistry<RuntimeObjectId, object> Object { get; } = new(i => new RuntimeObjectId(i));

    public static ObjectRegistry<TypeId, Type> Type { get; } = new(i => new TypeId(i));

    public static ObjectRegistry<MemberId, MemberInfo> Member { get; } = new(i => new MemberId(i));

    // Register well-known types.
    static ClrRegistry()
    {
        // The static constructor runs before any member of this class is first used, so these ids
        // are preset before GetOrCreateKey can hand out ids for other types.
        foreach (TypeId id in WellKnownTypes.ClrTypes)
        {
            // The ObjectId slot resolves to RuntimeObjectId rather than to the result of
            // ToWellKnownType.
            if (id == WellKnownTypes.ObjectId)
                Type.Preset(id, typeof(RuntimeObjectId));
            else
                Type.Preset(id, id.ToWellKnownType());
        }
    }

    /// <summary>
    /// Returns a previously registered object for a given id, or throws an exception.
    /// </summary>
    public static object GetObject(RuntimeObjectId objectId)
    {
        if (!Object.TryGet(objectId, out object? obj))
            throw new InvalidOperationException("Unknown object id. Object might have been garbage collected.");

        return obj;
    }

    /// <summary>
    /// Returns a previously registered type for a given id, or throws an exception.
    /// </summary>
    public static Type GetType(TypeId typeId)
    {
        if (!Type.TryGet(typeId, out Type? type))
            throw new InvalidOperationException("Unknown type id.");

        return type;
    }

    [return: NotNullIfNotNull(nameof(type))]
    public static TypeReference? AsTypeReference(this Type? type)
    {
        if (type is null)
            return null;

        // This registers the type as a side effect, so GetType can later resolve the returned id.
        TypeId typeId = Type.GetOrCreateKey(type);

        string? fullName = type.FullName;

        // This strips the namespace and its dot. For example,
        // "System.Collections.Generic.List`1[...]" becomes "List`1[...]".
        if (type.Namespace is not null && fullName is not null)
            fullName = fullName.Substring(type.Namespace.Length + 1);

        return new TypeReference(typeId, type.Namespace, (fullName ?? type.Name).Split('[')[0]); // Full name for generics is "Ns.Type[...]".
    }

    /// <summary>
    /// Converts an object to an object reference. The object must have been previously registered.
    /// </summary>
    [return: NotNullIfNotNull(nameof(obj))]
    public static RuntimeObjectReference? AsObjectReference(this object? obj, string? displayPreview = null)
    {
        if (obj is null)
            return null;

        TypeReference typeRef = AsTypeReference(obj.GetType());

        return new RuntimeObjectReference(Object.GetOrCreateKey(obj), typeRef)
            { DisplayPreview = displayPreview ?? (obj as Exception)?.Message };
    }

    /// <summary>
    /// Converts an object to a null object reference.
    /// </summary>
    [return: NotNullIfNotNull(nameof(obj))]
    public static RuntimeObjectReference? AsNullReference(this object? obj, string? displayPreview = null)
    {
        if (obj is null)
            return null;

        TypeReference typeRef = AsTypeReference(obj.GetType());

        // The default id leaves the object unregistered and carries only its type.
        return new RuntimeObjectReference(default, typeRef)
            { DisplayPreview = displayPreview ?? (obj as Exception)?.Message };
    }

    public static string? ToDisplayPreview(this object? obj)
    {
        if (obj is null)
            return null;

        Type type = obj.GetType();

        // Enums preview as their ToString text. Primitives and all other types get no preview.
        if (type.IsEnum)
            return obj.ToString();
        else if (type.IsPrimitive)
            return null;

        return null;
    }
}
