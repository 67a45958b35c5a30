using System.Diagnostics.CodeAnalysis;
namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Describes capabilities for getting a properties list for a specific element.
/// For now only notion of successive inheritance is supported.
/// </summary>
internal record PropertyFilter(TypeId TypeId)
{
    /// <summary>
    /// Include properties via reflection for properties that have no data in XAML documents.
    /// </summary>
    public bool IncludeClr { get; init; }

    /// <summary>
    /// Deconstructs the filter
    /// </summary>
    /// <param name="TypeId">
    /// The type ID that was specified in the filter
    /// </param>
    public void Deconstruct(out TypeId TypeId)
    {
        // Only the positional TypeId is produced. IncludeClr is never part of deconstruction, so
        // callers that need it must read the property directly.
        TypeId = this.TypeId;
    }
}
