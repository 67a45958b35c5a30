/*
 * Selects a composition subtree by its root object id, with flags for including, compressing and
 * merging children's render info and an optional depth limit.
 */
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Composition
{
    internal record CompositionSnapshotParameters(RuntimeObjectId SubTreeRoot)
    {
        public bool IncludeRenderInfo { get; init; }

        public bool CompressRenderInfo { get; init; }

        public int? MaxDepth { get; init; }

        public bool MergeChildrenRenderInfo { get; init; }
    }
}
