namespace CynoNor.DiagnosticsProtocol.Profiler;

/// <summary>
/// Every property is required. Record equality compares Metrics by reference, so two frames holding
/// equal values in separate lists are not equal.
/// </summary>
internal record PerformanceMetricsFrame
{
    /// <summary>
    /// Framework-specified instrument name.
    /// </summary>
    public required string InstrumentName { get; init; }
    
    /// <summary>
    /// Frame timestamp.
    /// </summary>
    public required DateTime MeasuredFrom { get; init; }
    
    /// <summary>
    /// Another timestamp in case observed frames can appear. Useful if you want to display timeline of aggregations. 
    /// </summary>
    public required DateTime TimeStamp { get; init; }

    /// <summary>
    /// Collection of actual aggregation values for specific <see cref="InstrumentName"/>.
    /// </summary>
    public required IReadOnlyList<PerformanceMetricValue> Metrics { get; init; }
}
