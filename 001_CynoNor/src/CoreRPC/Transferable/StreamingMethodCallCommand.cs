/*
 * Enumerator and observer lifecycle commands; implicit values run 0 to 4 in order.
 */
namespace CoreRPC.Transferable;

internal enum StreamingMethodCallCommand
{
    EnumeratorCreateOrMoveNext,
    EnumeratorCancel,
    EnumeratorDispose,
    ObserverSubscribe,
    ObserverDispose,
}
