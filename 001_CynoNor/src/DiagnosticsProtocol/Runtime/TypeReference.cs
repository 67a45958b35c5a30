using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents a reference to a .NET type
/// </summary>
/// <param name="Id">Id of the type</param>
/// <param name="Namespace">Namespace of the type</param>
/// <param name="Name">Name of the type</param>
[JsonPolymorphic]
[JsonDerivedType(typeof(TypeDefinition))]
internal record TypeReference(TypeId Id, string? Namespace, string? Name)
{
    /// <summary>
    /// Full name of the type
    /// </summary>
    public string? FullName => Namespace == null ? Name : Namespace + "." + Name;

    /// <summary>
    /// Creates a <see cref="TypeReference"/> from a .NET <see cref="Type"/>
    /// </summary>
    /// <param name="typeId">Type Id to assign to the type</param>
    /// <param name="type">.NET type to create reference from</param>
    /// <returns>New instance of <see cref="TypeReference"/></returns>
    public static TypeReference FromType(TypeId typeId, Type type) => new(typeId, type.Namespace, type.Name);

    /// <summary>
    /// Assumes Name is set. With both Namespace and Name null, FullName is null.
    /// </summary>
    public override string ToString() => FullName!;
}

/// <summary>
/// Represents the definition of a .NET type
/// </summary>
/// <param name="Id">Id of the type</param>
/// <param name="Name">Type name or friendly name</param>
internal record TypeDefinition(TypeId Id, string? AssemblyName, string? Namespace, string? Name) : TypeReference(Id, Namespace, Name)
{
    /// <summary>
    /// Types belonging to <see cref="TypeReference.Name"/>'s generic type arguments
    /// </summary>
    public IReadOnlyList<TypeId> GenericTypeArguments { get; init; } = Array.Empty<TypeId>();
}
