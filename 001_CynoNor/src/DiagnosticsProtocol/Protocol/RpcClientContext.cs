using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using CoreRPC.Binding;
using CoreRPC.CodeGen;

namespace CynoNor.DiagnosticsProtocol.Protocol;

/// <summary>
/// The RPC context of the protocol's service interfaces, of kind
/// <see cref="RpcContextType.ProxyFactory"/> | <see cref="RpcContextType.MethodBinder"/>: it names
/// methods by signature on both sides and makes the calling side's proxies.
/// </summary>
internal sealed class RpcClientContext : IMethodBinder, IProxyFactory
{
    public static RpcClientContext Instance { get; } = new();

    private readonly ConcurrentDictionary<MethodInfo, byte[]> _signatures = new();
    private readonly ConcurrentDictionary<Type, MethodsBySignature> _providers = new();

    /// <summary>
    /// The methods a service interface declares, overloads included.
    /// </summary>
    public IEnumerable<MethodInfo> GetDeclaredMethods(Type serviceInterface) =>
        serviceInterface.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(m => !m.IsSpecialName);

    /// <summary>
    /// SHA-256 of the method's name and parameter types: 32 bytes, the same on both sides.
    /// </summary>
    public byte[] GetMethodSignature(MethodInfo nfo) => _signatures.GetOrAdd(nfo, static m =>
        SHA256.HashData(Encoding.UTF8.GetBytes($"{m.Name}({string.Join(",", m.GetParameters().Select(p => p.ParameterType))})")));

    public IMethodInfoProvider GetInfoProviderFor(object obj) =>
        _providers.GetOrAdd((obj ?? throw new InvalidOperationException("No target serves this call.")).GetType(),
            static (type, context) => new MethodsBySignature(type.GetInterfaces()
                .SelectMany(context.GetDeclaredMethods)
                .DistinctBy(m => Convert.ToHexString(context.GetMethodSignature(m)))
                .ToDictionary(m => Convert.ToHexString(context.GetMethodSignature(m)))), this);

    public TInterface CreateInstance<TInterface>(IRealProxy realProxy) where TInterface : class
    {
        var proxy = DispatchProxy.Create<TInterface, ServiceProxy>();
        ((ServiceProxy)(object)proxy).RealProxy = realProxy;
        return proxy;
    }

    private sealed class MethodsBySignature(Dictionary<string, MethodInfo> methods) : IMethodInfoProvider
    {
        public MethodInfo? GetMethod(byte[] signature) => methods.GetValueOrDefault(Convert.ToHexString(signature));
    }

    /// <summary>
    /// Hands each interface call to the real proxy by its return type: Task, Task&lt;T&gt;,
    /// IAsyncEnumerable&lt;T&gt; or IObservable&lt;T&gt;.
    /// </summary>
    public class ServiceProxy : DispatchProxy
    {
        private static readonly MethodInfo s_invoke = GenericOf(nameof(IRealProxy.Invoke));
        private static readonly MethodInfo s_invokeStreaming = GenericOf(nameof(IRealProxy.InvokeStreaming));
        private static readonly MethodInfo s_invokeObservable = GenericOf(nameof(IRealProxy.InvokeObservable));

        internal IRealProxy RealProxy { get; set; } = null!;

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            var method = targetMethod!;
            var type = method.ReturnType;
            if (type == typeof(Task))
                return RealProxy.Invoke(method, args ?? []);

            var definition = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
            var forward = definition == typeof(Task<>) ? s_invoke
                : definition == typeof(IAsyncEnumerable<>) ? s_invokeStreaming
                : definition == typeof(IObservable<>) ? s_invokeObservable
                : throw new NotSupportedException($"{method.Name} returns {type}, which no remote call can.");
            return forward.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(RealProxy, [method, args ?? []]);
        }

        private static MethodInfo GenericOf(string name) =>
            typeof(IRealProxy).GetMethods().Single(m => m.Name == name && m.IsGenericMethodDefinition);
    }
}
