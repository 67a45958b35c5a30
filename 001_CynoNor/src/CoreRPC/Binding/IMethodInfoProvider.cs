/*
 * Maps a method signature byte array back to its MethodInfo, or null.
 */
using System.Reflection;

namespace CoreRPC.Binding;

internal interface IMethodInfoProvider
{
    MethodInfo? GetMethod(byte[] signature);
}
