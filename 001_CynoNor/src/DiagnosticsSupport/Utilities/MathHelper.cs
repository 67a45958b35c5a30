/*
 * Computes a size that keeps the aspect ratio within optional minimum and maximum width and height
 * bounds, and returns whether any scaling was applied.
 */
using System;

namespace CynoNor.DiagnosticsSupport.Utilities;

internal static class MathHelper
{
    public static bool CalculateProportionalSize(
        int actualWidth,
        int actualHeight,
        int? minWidth,
        int? minHeight,
        int? maxWidth,
        int? maxHeight,
        out int width,
        out int height)
    {
        if (minWidth == null && minHeight == null && maxWidth == null && maxHeight == null)
        {
            width = actualWidth;
            height = actualHeight;
            return false;
        }

        if ((minWidth == null || actualWidth >= minWidth)
            && (minHeight == null || actualHeight >= minHeight)
            && (maxWidth == null || actualWidth <= maxWidth)
            && (maxHeight == null || actualHeight <= maxHeight))

        {
            width = actualWidth;
            height = actualHeight;
            return false;
        }

        var minWidthScale = minWidth != null ?
            (float)minWidth.Value / actualWidth : float.MinValue;
        var minHeightScale = minHeight != null ?
            (float)minHeight.Value / actualHeight : float.MinValue;
        var maxWidthScale = maxWidth != null ?
            (float)maxWidth.Value / actualWidth : float.MaxValue;
        var maxHeightScale = maxHeight != null ?
            (float)maxHeight.Value / actualHeight : float.MaxValue;

        // Unset bounds use sentinels that never win: float.MinValue for minima and float.MaxValue
        // for maxima.
        var minScale = Math.Max(minWidthScale, minHeightScale);
        var maxScale = Math.Min(maxWidthScale, maxHeightScale);
        // Clamping to at least 1 stops the size from shrinking unless a maximum demands it, and
        // the maximum is applied last, so it wins over a conflicting minimum. Example: 100x50 with
        // maxWidth 80 gives maxScale 0.8 and finalScale min(max(MinValue, 1), 0.8) = 0.8, so the
        // result is 80x40.
        var finalScale = Math.Min(Math.Max(minScale, 1), maxScale);
        
        // The cast truncates, so a result can fall up to one pixel short of the exact scaled
        // value.
        width = (int)(actualWidth * finalScale);
        height = (int)(actualHeight * finalScale);
        return true;
    }
}
