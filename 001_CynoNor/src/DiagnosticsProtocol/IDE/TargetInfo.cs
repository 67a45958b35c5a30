using CynoNor.DiagnosticsProtocol.Target;
using System;

namespace CynoNor.DiagnosticsProtocol.IDE
{
    /// <summary>
    /// Represents information about a connected target.
    /// </summary>
    /// <param name="TargetId">Unique identifier for the target.</param>
    /// <param name="ConnectionTime">Time when the target connected.</param>
    /// <param name="Product">Information about the target application.</param>
    /// <param name="Capabilities">Target capabilities.</param>
    internal record TargetInfo(
        string TargetId,
        DateTimeOffset ConnectionTime,
        ProductInformation Product,
        TargetCapabilities? Capabilities = null);
}
