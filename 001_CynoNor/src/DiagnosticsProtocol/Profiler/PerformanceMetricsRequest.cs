namespace CynoNor.DiagnosticsProtocol.Profiler;

/// <summary>
/// Represents caller request for performance metrics of some specific instrument type.
/// </summary>
/// <param name="FrameInterval">
/// Frame emission time duration.
/// On each frame interval, Avalonia collects on-going observations and sends <see cref="PerformanceMetricsFrame"/>.
/// </param>
/// <param name="ObservablePullInterval"> Instruments that implements <see cref="IObservableInstrument"/> are polled for frame creation on each interval. </param>
internal record PerformanceMetricsRequest(TimeSpan FrameInterval, TimeSpan ObservablePullInterval)
{
    /// <summary>
    /// This value can be set after construction and takes part in record equality, so changing it
    /// alters the hash code of an instance already held in a set.
    /// </summary>
    public int? InstrumentId { get; set; }
}
