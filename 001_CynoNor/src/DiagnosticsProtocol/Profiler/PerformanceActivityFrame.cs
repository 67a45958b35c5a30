namespace CynoNor.DiagnosticsProtocol.Profiler;

/// <summary>
/// Activity information sent from Host to Consumer.
/// Single instance is expected per creation <see cref="PerformanceActivityRequest.FrameInterval"/>.
/// </summary>
/// <param name="Source"> Determines which request this frame belongs to. </param>
/// <param name="Timestamp"> Time when frame was created. Should be used to match same time-based frames. </param>
internal record PerformanceActivityFrame(string Source, DateTimeOffset Timestamp)
{
    /// <summary>
    /// Collection of activities that represents actual state of activities occurred since last creation of request.
    /// </summary>
    public IReadOnlyCollection<PerformanceActivityFrameItem> Items { get; init; } = Array.Empty<PerformanceActivityFrameItem>();
}
