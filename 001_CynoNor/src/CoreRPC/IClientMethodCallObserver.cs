/*
 * Receives a target name with a method call, and later with its result.
 */
using CoreRPC.Transferable;

namespace CoreRPC;

internal interface IClientMethodCallObserver
{
    void OnRequest(string target, MethodCall call);
    void OnResponse(string target, MethodCall call, MethodCallResult result);
}
