/*
 * Wraps a method call; the implementation chooses whether and when to await invoke.
 */
using CoreRPC.Transferable;

namespace CoreRPC;

internal interface IMethodCallInterceptor
{
    Task<object?> Intercept(MethodCall call, object? context, Func<Task<object?>> invoke);
}
