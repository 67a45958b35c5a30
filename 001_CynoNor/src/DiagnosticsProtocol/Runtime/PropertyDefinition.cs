using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Describes a set of properties, which combines a set including all inherited common properties and
///	a subset of properties belonging to a specific static type,
///	either defined in XAML or built using a runtime introspection.
///
///	All properties can be queried either via attached property query or
///	via the specific element API. All to-string conversions can be performed using public Avalonia type
///	converters, when either the value has the primitive type (string, number, e.t.c) or the type has
///	a type converter.
/// </summary>
internal record PropertyDefinition(MemberId Id, string Name) : PropertyReference(Id, Name)
{
    /// <summary>
    /// Determines whether the property is attached or not.
    /// </summary>
    public required bool IsAttached { get; init; }
    
    /// <summary>
    /// Gets the display name of the property
    /// </summary>
    public string DisplayName { [Obsolete("Use Name or FullName property instead")] get; init; }
    
    /// <summary>
    /// Determines whether the property is read-only
    /// </summary>
    public bool IsReadOnly { get; init; }
    
    /// <summary>
    /// Gets the default value of the property
    /// </summary>
    public ValueVariant DefaultValue { get; init; }

    /// <summary>
    /// Determines whether a property has to be shown in the properties editor or not
    /// </summary>
    public bool IsBrowsable { get; init; } = true;

    /// <summary>
    /// Category the property belongs to
    /// </summary>
    public PropertyEditorCategory Category { get; init; } = PropertyEditorCategory.Misc;

    /// <summary>
    /// Additional properties required to edit the property
    /// </summary>
    public PropertyEditorInfo? EditorInfo { get; init; }
    
    /// <inheritdoc />
    public override string ToString() => FullName;
    
    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // Output follows the inheritance chain: MemberDefinition members, then PropertyType, then
        // the fields below. Each group is joined by a comma because every base returns true.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("IsAttached = ");
        builder.Append(IsAttached);
        builder.Append(", DisplayName = ");
        // DisplayName has no initializer and is not required, so it can be null. Append then adds
        // nothing after the label.
        builder.Append(DisplayName);
        builder.Append(", IsReadOnly = ");
        builder.Append(IsReadOnly);
        builder.Append(", DefaultValue = ");
        builder.Append(DefaultValue);
        builder.Append(", IsBrowsable = ");
        // Unless set by an initializer, IsBrowsable prints True and Category prints Misc.
        builder.Append(IsBrowsable);
        builder.Append(", Category = ");
        builder.Append(Category);
        builder.Append(", EditorInfo = ");
        // EditorInfo is optional, and a null value leaves the label with nothing after it.
        builder.Append(EditorInfo);

        return true;
    }
}
