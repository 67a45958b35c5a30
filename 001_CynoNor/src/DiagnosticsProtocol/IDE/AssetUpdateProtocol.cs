using System.Text.Json.Serialization;

namespace CynoNor.DiagnosticsProtocol.IDE;

/// <summary>
/// Request to push an asset update to one or more targets.
/// </summary>
/// <param name="ResourceUri">The Avalonia resource URI (e.g., "avares://MyApp/Assets/logo.png").</param>
/// <param name="Content">The raw bytes of the updated asset content.</param>
/// <param name="TargetId">Optional target ID to update a specific target. If null, updates all connected targets.</param>
/// <param name="ContentType">Optional MIME type hint (e.g., "image/png", "text/plain"). Helps with proper asset handling.</param>
internal record AssetUpdateRequest(
    string ResourceUri,
    byte[] Content,
    string? TargetId = null,
    string? ContentType = null);

/// <summary>
/// Response from an asset update operation.
/// </summary>
/// <param name="Success">Whether the asset update was successful.</param>
/// <param name="TargetResults">Per-target results.</param>
/// <param name="ErrorMessage">Error message if the update failed.</param>
internal record AssetUpdateResponse(
    bool Success,
    AssetTargetResult[]? TargetResults = null,
    string? ErrorMessage = null);

/// <summary>
/// Result of updating an asset on a specific target.
/// </summary>
/// <param name="TargetId">The ID of the target.</param>
/// <param name="Success">Whether the update succeeded on this target.</param>
/// <param name="ErrorMessage">Error message if the update failed.</param>
internal record AssetTargetResult(
    string TargetId,
    bool Success,
    string? ErrorMessage = null);
