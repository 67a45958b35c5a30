namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Additional options used when rendering XAML namespace icons
/// </summary>
internal record ImageOptions
{
    /// <summary>
    /// The minimum size of a geometry, that will be produced for a XAML type icon.
    /// The size is given in abstract units specified in the XAML type icon file.
    /// </summary>
    public int? GeometryMinSize { get; init; }

    /// <summary>
    /// The maximum size of geometry, that will be produced for a XAML type icon.
    /// The size is given in abstract units specified in the XAML type icon file.
    /// </summary>
    public int? GeometryMaxSize { get; init; }

    /// <summary>
    /// The maximum width of an icon, regardless the icon size specified by XAML icon file
    /// </summary>
    public int? MaxWidth { get; init; }

    /// <summary>
    /// The maximum height of an icon, regardless the icon size specified by XAML icon file
    /// </summary>
    public int? MaxHeight { get; init; }

    /// <summary>
    /// Specifies the fill color of a geometry
    /// </summary>
    public uint GeometryFill { get; init; } = uint.MaxValue;

    /// <summary>
    /// Specifies the stroke color of a geometry
    /// </summary>
    public uint GeometryStroke { get; init; } = 0xFF000000;
}
