namespace CynoNor.DiagnosticsProtocol.Profiler;

/// <summary>
/// Object initializers must set AllowedActivityTypes, while AllowedOperations is optional and stays
/// null unless it is initialized.
/// </summary>
internal record PerformanceActivityRequest(TimeSpan FrameInterval, string SourceName)
{
    /// <summary>
    /// Defines which <see cref="PerformanceActivityFrame.Source"/> string allows to request.
    /// </summary>
    public IReadOnlyList<string> AllowedOperations { get; init; }
    
    /// <summary>
    /// Defines which <see cref="PerformanceActivityType"/> allows to measure.
    /// </summary>
    public required IReadOnlyCollection<PerformanceActivityType> AllowedActivityTypes { get; init; }
}
