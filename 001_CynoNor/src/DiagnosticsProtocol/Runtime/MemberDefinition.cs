using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents basic member entities that can be end-points of 
/// Bindings and triggers.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(PropertyDefinition))]
[JsonDerivedType(typeof(PropertyReference))]
[JsonDerivedType(typeof(EventDefinition))]
internal record MemberDefinition(MemberId Id, string Name)
{
    /// <summary>
    /// Gets the type that owns the member
    /// </summary>
    public required TypeReference DeclaringType { get; init; }
    
    /// <summary>
    /// Combines type name and member name
    /// </summary>
    public string FullName => DeclaringType.Name + '.' + Name;
    
    /// <inheritdoc />
    public override string ToString() => FullName;
    
    /// <inheritdoc />
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Derived records append their members after this text and add a separator only when this
        // returns true, so it must keep returning true.
        builder.Append("Id = ");
        builder.Append(Id);
        builder.Append(", Name = ");
        builder.Append(Name);
        builder.Append(", DeclaringType = ");
        builder.Append(DeclaringType);
        builder.Append(", FullName = ");
        // This is a derived value: a DeclaringType named Button with Name Click prints as
        // Button.Click.
        builder.Append(FullName);
        return true;
    }
}
