namespace CoreRPC.Routing;

/// <summary>
/// Responsible for selecting object that will be invoked.
/// </summary>
internal interface ITargetSelector
{
    /// <summary>
    /// Returns null when no target exists for the name in this context.
    /// </summary>
    object? GetTarget(string target, object? callContext);
}
