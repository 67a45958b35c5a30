using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Debugger;

/// <summary>
/// As a record, two breakpoints with identical settings compare equal, so equality alone cannot
/// tell separate breakpoints apart.
/// </summary>
internal record Breakpoint
{
    public bool LogMessage { get; init; }

    public bool SuspendExecution { get; init; }

    /// <summary>
    /// If <c>true</c>, the breakpoint will be removed after it is triggered once.
    /// </summary>
    public bool RemoveOnceHit { get; init; }

    /// <summary>
    /// The required hit count to match the criteria.
    /// </summary>
    public int CriteriaHitCount { get; init; }

    /// <summary>
    /// Used when an initializer omits it, while CriteriaHitCount has no initializer and stays zero.
    /// </summary>
    public BreakpointCriteriaKind CriteriaKind { get; init; } = BreakpointCriteriaKind.GreaterThanOrEqualTo;
}

internal record PropertyBreakpointPlacement(RuntimeObjectId? ObjectId, MemberId PropertyId)
    : BreakpointPlacement;

internal record EventBreakpointPlacement(RuntimeObjectId? ObjectId, int EventId)
    : BreakpointPlacement;

internal record BreakpointHit(int BreakpointId, int HitCount, bool Remove);
