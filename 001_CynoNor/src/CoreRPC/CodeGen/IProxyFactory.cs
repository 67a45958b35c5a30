/*
 * Builds an object implementing a given interface whose calls are handled by an IRealProxy.
 */
namespace CoreRPC.CodeGen;

internal interface IProxyFactory
{
    TInterface CreateInstance<TInterface>(IRealProxy realProxy)
        where TInterface : class;
}
