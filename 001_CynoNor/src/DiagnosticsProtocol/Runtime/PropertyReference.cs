using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Represents a property or bindable member
/// </summary>
internal record PropertyReference(MemberId Id, string Name) : MemberDefinition(Id, Name)
{
    /// <summary>
    /// Gets the property type
    /// </summary>
    public required TypeReference PropertyType { get; init; }
    
    /// <inheritdoc />
    public override string ToString() => FullName;
    
    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base always returns true, so a comma separates its members from PropertyType.
        // EventDefinition and PropertyDefinition chain the same way.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }
        builder.Append("PropertyType = ");
        builder.Append(PropertyType);
        return true;
    }
}
