/*
 * Forms a recursive tree of visual snapshots, in which each node holds its child snapshots and
 * optional render info.
 */
using System;
using System.Collections.Generic;

namespace CynoNor.DiagnosticsProtocol.Composition
{
    internal record CompositionVisualSnapshot
    {
        /// <summary>
        /// Defaults to an empty array, so a leaf built without setting Children has an empty list
        /// rather than null.
        /// </summary>
        public IReadOnlyCollection<CompositionVisualSnapshot> Children { get; init; } = Array.Empty<CompositionVisualSnapshot>();

        public CompositionVisualSnapshotRenderInfo? RenderInfo { get; init; }
    }
}
