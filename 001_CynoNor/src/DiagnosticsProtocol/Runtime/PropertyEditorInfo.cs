using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Contains metadata used to edit a property value.
/// </summary>
record PropertyEditorInfo
{
    /// <summary>
    /// Gets the available predefined choices.
    /// </summary>
    public IReadOnlyCollection<ObjectValueVariant> Choices { get; init; }

    /// <summary>
    /// Gets whether multiple choices may be selected.
    /// </summary>
    public bool IsMultiChoice { get; init; }

    /// <summary>
    /// Gets whether the predefined choices are mutual-exclusive to arbitrary input.
    /// </summary>
    public bool ExclusiveValues { get; init; }

    /// <summary>
    /// Gets whether the property value represents an image that can be previewed.
    /// </summary>
    public bool IsPreviewableImage { get; init; }
}
