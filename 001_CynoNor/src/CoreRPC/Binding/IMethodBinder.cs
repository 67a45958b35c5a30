using System.Reflection;

namespace CoreRPC.Binding;

internal interface IMethodBinder
{
    /// <summary>
    /// Returns a provider for one target object, which then finds methods by signature.
    /// </summary>
    IMethodInfoProvider GetInfoProviderFor(object obj);

    /// <summary>
    /// Gets method signature that is never longer than 64 bytes in hex representation (128 bytes)
    /// </summary>
    byte[] GetMethodSignature(MethodInfo nfo);
}
