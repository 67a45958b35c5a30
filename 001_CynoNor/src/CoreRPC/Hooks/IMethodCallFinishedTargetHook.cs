/*
 * Callback a call target can implement to be told a method call has finished.
 */
namespace CoreRPC.Hooks;

internal interface IMethodCallFinishedTargetHook
{
    void OnMethodCallFinished();
}
