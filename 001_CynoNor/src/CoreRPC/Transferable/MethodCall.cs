using System.Reflection;

namespace CoreRPC.Transferable;

/// <summary>
/// One call: the target object on the receiving side, the method, its arguments and, for a stream,
/// which stream command it is.
/// </summary>
internal class MethodCall
{
    public object? Target { get; set; }
    public MethodInfo Method { get; set; } = null!;
    public object?[]? Arguments { get; set; }
    public StreamingMethodCallInfo? StreamingInfo { get; set; }
}

/// <summary>
/// CallId ties every command of one stream together; the client picks it.
/// </summary>
internal struct StreamingMethodCallInfo
{
    public int CallId { get; set; }
    public StreamingMethodCallCommand CallCommand { get; set; }
}
