/*
 * Wraps a single TopLevel as a group whose snapshot is one fixed entry created at construction, so
 * both snapshots return the same array, and whose Name is the top level's runtime type name.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups;

/// <summary>
/// Single view top level group.
/// </summary>
internal class SingleViewTopLevelGroup(TopLevel topLevel) : AvaloniaTopLevelGroupBase
{
    private readonly TopLevelInfo[] _topLevelInfo =
    [
        new(ClrRegistry.AsObjectReference(topLevel))
    ];

    protected override IReadOnlyList<TopLevelInfo> LastRootSnapshot => _topLevelInfo;

    /// <inheritdoc />
    protected override IReadOnlyList<TopLevelInfo> RefreshRootSnapshot() => _topLevelInfo;

    /// <inheritdoc />
    public override string Name => topLevel.GetType().Name;
}
