/*
 * Captures the composition visual tree under a registered element and returns it as nested
 * snapshots, each with an optional encoded bitmap, a transform and a size. SnapshotTree resolves
 * the element's composition visual and takes one of two paths. With MergeChildrenRenderInfo set,
 * it takes one compositor snapshot of the whole subtree. Otherwise it runs Snapshot as a server
 * job, and Snapshot recurses through the server visuals, reading their internal members by name.
 * Each visual's transform is multiplied into the accumulated matrix passed to its children, and
 * bitmaps are optionally gzip-compressed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Rendering.Composition;
using Avalonia.Rendering.Composition.Server;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsSupport.Services;
using static CynoNor.DiagnosticsSupport.Utilities.ReflectionHelper;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers
{
    internal class CompositionHandler : ICompositionService
    {
        /// <summary>
        /// Shared across all calls and threads: once the snapshot accessor throws
        /// MissingMethodException, it is set to false and no later visual tries a bitmap again.
        /// </summary>
        private static bool s_hasSnapshotMethod = true;

        /// <summary>
        /// Binds to the compositor's internal per-visual snapshot method; if the member is not
        /// found at run time, the call throws MissingMethodException, which
        /// TryCreateCompositionVisualSnapshot catches.
        /// </summary>
        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "CreateCompositionVisualSnapshot")]
        private static extern IBitmapImpl? CreateCompositionVisualSnapshot([UnsafeAccessorType(ServerNamespace + "ServerCompositor, Avalonia.Base")] object @this,
            [UnsafeAccessorType(ServerNamespace + "ServerCompositionVisual, Avalonia.Base")] object visual, double scaling, bool includeChildren);

        // Avalonia keeps its server-side composition classes and the members that reach them
        // internal: they are bound by name here, and the server visuals' members are read by
        // reflection.
        private const string ServerNamespace = "Avalonia.Rendering.Composition.Server.";

        /// <summary>
        /// Runs the job on the compositor's server side; Snapshot depends on this because it reads
        /// server-only visual state.
        /// </summary>
        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "InvokeServerJobAsync")]
        private static extern Task<T> InvokeServerJobAsync<T>(Compositor @this, Func<T> job, bool postTarget);

        /// <summary>
        /// Reads the internal Server property to get the server visual that mirrors a client
        /// CompositionVisual.
        /// </summary>
        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_Server")]
        [return: UnsafeAccessorType(ServerNamespace + "ServerCompositionVisual, Avalonia.Base")]
        private static extern object GetServer(CompositionVisual @this);

        // Avalonia 12 keeps IBitmapImpl.Save out of its reference assemblies: the snapshot is
        // encoded by a Bitmap around it. The snapshot's own using disposes it.
        private sealed class SnapshotBitmap(IBitmapImpl bitmap) : Bitmap(bitmap);

        /// <summary>
        /// Wraps the raw bitmap only to reach Bitmap.Save; the wrapper is never disposed, so
        /// ownership stays with the caller's using.
        /// </summary>
        private static void Save(IBitmapImpl? bitmap, Stream stream) => new SnapshotBitmap(bitmap!).Save(stream);

        private static readonly Type s_containerVisualType = Type.GetType(ServerNamespace + "ServerCompositionContainerVisual, Avalonia.Base")!;

        /// <summary>
        /// Returns null when the id is not registered, the object is not a Visual, or the element
        /// has no composition visual yet.
        /// </summary>
        public async Task<CompositionVisualSnapshot?> SnapshotTree(CompositionSnapshotParameters parameters)
        {
            if (ClrRegistry.Object.TryGet(parameters.SubTreeRoot, out var visualObj) &&
                visualObj is Visual visual &&
                ElementComposition.GetElementVisual(visual) is { } cv)
            {
                // Merged mode produces a single node: one bitmap of the visual with its children
                // drawn in, an identity transform, the visual's own size and no child snapshots.
                if (parameters.MergeChildrenRenderInfo)
                {
                    var bitmap = await cv.Compositor.CreateCompositionVisualSnapshot(cv, 1);
                    var ms = new MemoryStream();
                    // The GZipStream is created with leaveOpen true, so disposing it writes the
                    // gzip trailer without closing ms, which is still read afterwards.
                    if (parameters.CompressRenderInfo)
                        using (var gZipStream = new GZipStream(ms, CompressionLevel.Fastest, true))
                        {
                            bitmap.Save(gZipStream);
                        }
                    else
                    {
                        bitmap.Save(ms);
                    }

                    ms.Seek(0, SeekOrigin.Begin);
                    return new CompositionVisualSnapshot()
                    {
                        RenderInfo = new CompositionVisualSnapshotRenderInfo()
                        {
                            Bitmap = ms.ToArray(),
                            Transform = Matrix4x4.Identity,
                            Height = (float)cv.Size.Y,
                            Width = (float)cv.Size.X
                        },
                        Children = Array.Empty<CompositionVisualSnapshot>()
                    };
                }
                else
                {
                    // postTarget is passed as false; the root has no parent, so its transform is
                    // its own TransformMatrix, and the identity matrix starts the accumulation.
                    return await InvokeServerJobAsync(cv.Compositor, () =>
                        Snapshot(GetServer(cv), null, Matrix4x4.Identity, parameters), false);
                }
            }

            return null;
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicMethods | DynamicallyAccessedMemberTypes.NonPublicMethods, ServerNamespace + "ServerCompositor", "Avalonia.Base")]
        private static CompositionVisualSnapshot Snapshot(
            object visual,
            object? parent,
            Matrix4x4 matrix,
            CompositionSnapshotParameters parameters, int nesting = 0)
        {
            // Only container visuals are unwrapped, through Children.List; any other visual keeps
            // null here and ends with an empty Children array.
            IEnumerable<object>? children = null;
            // Unwrap children
            if (s_containerVisualType.IsInstanceOfType(visual))
                children = Read<IEnumerable<object>>(Read<object>(visual, "Children")!, "List");

            CompositionVisualSnapshotRenderInfo? renderInfo = null;

            if (parameters.IncludeRenderInfo)
            {
                MemoryStream? bitmapStream = null;
                // A visual whose own content bounds are the default (empty) rect gets no bitmap
                // attempt, and its Bitmap stays null.
                if (visual.GetType().GetMethod("ComputeOwnContentBounds")!.Invoke(visual, null) is LtrbRect bounds && !bounds.Equals(default(LtrbRect)))
                {
                    // When the snapshot fails, the copied record turns IncludeRenderInfo off for
                    // the calls below, so descendants skip render info entirely. This node still
                    // gets render info, with an empty byte array as its Bitmap.
                    if (!TryCreateCompositionVisualSnapshot(out bitmapStream))
                        parameters = parameters with { IncludeRenderInfo = false };
                }

                // Extract offset from the actual transform, we're not using Size and Offset directly
                // because parents might have offsets
                Matrix transform;
                // For a child, the transform is taken relative to the parent passed down. If the
                // parent walk never reaches it, the visual's own TransformMatrix is used instead.
                if (parent == null)
                    transform = Read<Matrix>(visual, "TransformMatrix");
                else if (!ComputeTransformFromAncestor(visual, parent, out transform))
                    transform = Read<Matrix>(visual, "TransformMatrix");

                // Expands the 2D affine matrix to 4x4, with translation M31/M32 in the fourth row.
                // Multiplying by the incoming matrix makes it cumulative from the root. For
                // example, a parent translated by (10,0) and a child offset (5,0) gives the child
                // a translation of (15,0).
                matrix = new Matrix4x4((float)transform.M11, (float)transform.M12, (float)transform.M13, 0, (float)transform.M21,
                        (float)transform.M22,
                        (float)transform.M23, 0, 0, 0, (float)transform.M33, 0, (float)transform.M31, (float)transform.M32, 0, 1)
                    * matrix;
                var size = Read<global::Avalonia.Vector>(visual, "Size");
                renderInfo = new CompositionVisualSnapshotRenderInfo()
                {
                    Bitmap = bitmapStream?.ToArray(),
                    Transform = matrix,
                    Height = (float)size.Y,
                    Width = (float)size.X
                };

                // bitmapStream is assigned before the flag check, so the out value is never null,
                // even when this returns false.
                bool TryCreateCompositionVisualSnapshot(out MemoryStream? bitmapStream)
                {
                    bitmapStream = new MemoryStream();
                    if (!s_hasSnapshotMethod)
                        return false;
                    try
                    {
                        // includeChildren is false, so each node's bitmap holds only its own
                        // content; children get their own bitmaps in the recursion.
                        using var bitmap = CreateCompositionVisualSnapshot(Read<object>(visual, "Compositor")!, visual, 1, false);
                        if (parameters.CompressRenderInfo)
                        {
                            // leaveOpen true for the same reason as in SnapshotTree: the trailer
                            // is flushed on dispose, and bitmapStream stays readable.
                            using (var gZipStream = new GZipStream(bitmapStream, CompressionLevel.Fastest, true))
                            {
                                Save(bitmap, gZipStream);
                            }
                        }
                        else
                        {
                            Save(bitmap, bitmapStream);
                        }

                        bitmapStream.Seek(0, SeekOrigin.Begin);
                        return true;
                    }
#pragma warning disable CS0618
                    catch (MissingMethodException) // Compat api is unavailable for the platform
                    {
                        s_hasSnapshotMethod = false;
                        return false;
                    }
                }
            }

            return new CompositionVisualSnapshot()
            {
                RenderInfo = renderInfo,
                Children = (parameters.MaxDepth == null || nesting < parameters.MaxDepth) ?
                    (children?.Where(c => Read<bool>(c, "Visible"))
                        .Select(c => Snapshot(c, visual, matrix, parameters, nesting + 1)).ToArray()
                     ?? Array.Empty<CompositionVisualSnapshot>()) : Array.Empty<CompositionVisualSnapshot>()
            };
        }
#pragma warning restore CS0618

        // Evaluate transform from visual to ancestor
        private static bool ComputeTransformFromAncestor(object visual, object ancestor, out Matrix transform)
        {
            // Starts with the visual's own transform, or identity. It then multiplies in the
            // OwnTransform of each intermediate ancestor, child first, excluding the ancestor
            // itself. It returns false if the walk reaches a visual with no parent without meeting
            // the ancestor.
            transform = Read<Matrix?>(visual, "OwnTransform") ?? Matrix.Identity;
            while (Read<object>(visual, "Parent") is { } parent)
            {
                visual = parent;
                if (visual == ancestor)
                {
                    return true;
                }

                if (Read<Matrix?>(visual, "OwnTransform") is { } m)
                    transform = transform * m;
            }

            return false;
        }
    }
}
