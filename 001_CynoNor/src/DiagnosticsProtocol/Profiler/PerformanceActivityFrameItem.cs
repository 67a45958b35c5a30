using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Profiler;

/// <summary>
/// Represents performance activity from <see cref="PerformanceActivityFrame.Source"/> for <see cref="PerformanceActivityFrame.Timestamp"/> frame.
/// <para/>
/// Contains activities (like method invokes in event, or pipeline invokes) and it's duration.
/// Consumer is free to draw them any possible way they would like to.
/// </summary>
/// <param name="OperationName"> Any short operation description provided by some instrumentation. For debugging purposes only. </param>
internal record PerformanceActivityFrameItem(string OperationName, PerformanceActivityType Type)
{
    /// <summary>
    /// Unique string identifier to connect parent <see cref="PerformanceActivityFrameItem"/> link.
    /// </summary>
    public required string Id { get; init; }
    
    /// <summary>
    /// Another activity reference to build a tree out of all items.
    /// </summary>
    public string? ParentId { get; init; }
    
    /// <summary>
    /// Any time synchronized via UTC.
    /// </summary>
    public required DateTime StartTimeUtc { get; init; }
    
    /// <summary>
    /// Precise activity duration.
    /// </summary>
    public required TimeSpan Duration { get; init; }
    
    /// <summary>
    /// Custom key-value pairs that might be added to show essential drawing information.
    /// </summary>
    public required IReadOnlyDictionary<string, ValueVariant> Tags { get; init; }
}
