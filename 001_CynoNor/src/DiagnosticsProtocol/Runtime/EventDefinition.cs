/*
 * Describes an event member, whose record printout adds its argument type and routing flag to the
 * base member fields, while ToString gives only the full name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CynoNor.DiagnosticsProtocol.Runtime;

internal record EventDefinition(MemberId Id, string Name) : MemberDefinition(Id, Name)
{
    public required TypeReference EventArgsType { get; init; }

    public bool IsRouted { get; init; }

    public override string ToString() => FullName;
    
    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // A true result means the base has written fields, so a separator comes first.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("EventArgsType = ");
        builder.Append(EventArgsType);
        builder.Append(", IsRouted = ");
        builder.Append(IsRouted);

        return true;
    }
}
