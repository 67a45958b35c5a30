using CoreRPC.Binding;
using CoreRPC.CodeGen;
using CoreRPC.Routing;
using CoreRPC.Serialization;
using CoreRPC.Transport;

namespace CoreRPC;

/// <summary>
/// Joins a serializer and a binder: request handlers for the serving side, proxies for the calling
/// side. The binder also makes the proxies when it is a proxy factory too, as a context of kind
/// ProxyFactory | MethodBinder is.
/// </summary>
internal class Engine
{
    private readonly IMethodCallSerializer _serializer;
    private readonly IMethodBinder _binder;

    public Engine(IMethodCallSerializer serializer, IMethodBinder binder)
    {
        _serializer = serializer;
        _binder = binder;
    }

    /// <summary>
    /// The handler serves one connection; disposing it ends the streams it still serves.
    /// </summary>
    public IRequestHandler CreateRequestHandler(ITargetSelector selector, IMethodCallInterceptor? interceptor = null,
        SynchronizationContext? syncContext = null, IRequestErrorHandler? errorHandler = null) =>
        new RequestHandler(_serializer, _binder, selector, interceptor, syncContext, errorHandler);

    /// <summary>
    /// Calls on the proxy go through the transport to the target named by the extractor, or by the
    /// interface's own name.
    /// </summary>
    public TInterface CreateProxy<TInterface>(IClientTransport transport, ITargetNameExtractor? nameExtractor = null,
        IClientMethodCallObserver? observer = null) where TInterface : class
    {
        var factory = _binder as IProxyFactory
            ?? throw new InvalidOperationException("This engine's binder makes no proxies.");
        var target = nameExtractor?.GetTargetName(typeof(TInterface)) ?? typeof(TInterface).Name;
        return factory.CreateInstance<TInterface>(new CallProxy(transport, _serializer, _binder, target, observer));
    }
}

/// <summary>
/// Content written on demand by the serializer.
/// </summary>
internal sealed class SerializedContent(Func<Stream, Task> write) : IContent
{
    public Task SerializeToStreamAsync(Stream stream) => write(stream);

    public bool TryComputeLength(out long length)
    {
        length = 0;
        return false;
    }
}
