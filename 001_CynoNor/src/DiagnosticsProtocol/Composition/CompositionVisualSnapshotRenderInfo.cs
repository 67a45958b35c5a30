/*
 * Holds a visual's optional bitmap bytes, its float width and height, and its 4x4 transform.
 */
using System.Numerics;

namespace CynoNor.DiagnosticsProtocol.Composition
{
    internal record CompositionVisualSnapshotRenderInfo
    {
        public byte[]? Bitmap { get; init; }
        public float Width { get; init; }
        public float Height { get; init; }
        /// <summary>
        /// Matrix4x4 is a struct, so an unset Transform is all zeros, not the identity matrix.
        /// </summary>
        public Matrix4x4 Transform { get; init; }
    }
}
