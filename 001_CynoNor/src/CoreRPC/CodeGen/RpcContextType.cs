/*
 * Bit flags for two contexts; both set together give the value 3.
 */
namespace CoreRPC.CodeGen;

[Flags]
internal enum RpcContextType
{
    ProxyFactory = 1 << 0,
    MethodBinder = 1 << 1,
}
