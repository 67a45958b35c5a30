using CoreRPC.Binding;
using CoreRPC.Routing;
using CoreRPC.Transferable;

namespace CoreRPC.Serialization;

/// <summary>
/// The call and result formats must match on both ends, since binder signatures and expected types
/// decide how bytes are read back.
/// </summary>
internal interface IMethodCallSerializer
{
    /// <summary>
    /// Serializes a single method call to a specified stream
    /// </summary>
    Task SerializeCallAsync(Stream stream, IMethodBinder binder, string target, MethodCall call);

    /// <summary>
    /// Deserializes a single method call from a specified stream
    /// </summary>
    Task<MethodCall?> DeserializeCallAsync(Stream stream, IMethodBinder binder, ITargetSelector selector, object? callContext);

    /// <summary>
    /// Serializes a single result of a method call to a specified stream
    /// </summary>
    Task SerializeResultAsync(Stream stream, object? result, Type resultType);

    /// <summary>
    /// Serializes a single exception that resulted in failing a method call
    /// </summary>
    Task SerializeExceptionAsync(Stream stream, RemoteException exception);

    /// <summary>
    /// Deserializes a single method result from a specified stream
    /// </summary>
    Task<MethodCallResult> DeserializeResultAsync(Stream stream, Type expectedType);
}
