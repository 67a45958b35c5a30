/*
 * Delivers RPC client messages straight to an in-process request handler instead of over a
 * network. Each message can optionally be posted to a SynchronizationContext, and the serialized
 * response goes back to the caller through a pooled memory stream. The static CurrentTransport
 * points to at most one instance at a time: InstallAsCurrent sets it and returns a disposable that
 * restores the previous one.
 */
using CoreRPC.Transport;
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IO;

namespace CynoNor.DiagnosticsProtocol.Protocol
{
    internal class InProcessClientTransport : IClientTransport
    {
        private readonly IRequestHandler _requestHandler;
        private readonly SynchronizationContext? _synchronizationContext;

        public InProcessClientTransport(IRequestHandler requestHandler, SynchronizationContext? synchronizationContext = null)
        {
            _requestHandler = requestHandler;
            _synchronizationContext = synchronizationContext;
        }
        
        public static InProcessClientTransport? CurrentTransport { get; internal set; } 
        
        /// <summary>
        /// The restore runs only while this instance is still current, so disposing an older
        /// installation after a newer one has been installed leaves the newer one in place.
        /// </summary>
        public IDisposable InstallAsCurrent()
        {
            var previous = CurrentTransport;
            CurrentTransport = this;
            return Disposable.Create(()=> 
            {
                if (CurrentTransport == this)
                {
                    CurrentTransport = previous;
                }
            });
        }
        
        public bool IsLocalNetwork => true;

        public event EventHandler<ClientExceptionArgs>? ClientException;

        /// <summary>
        /// With no context, the handler runs on the caller's thread until its first await;
        /// otherwise the request is queued with Post. The cancellation token is not passed on to
        /// the handler here.
        /// </summary>
        public void SendMessage(IContent message, IResponseHandler handler, CancellationToken cancellationToken)
        {
            var request = new Request(message, handler);
            if (_synchronizationContext == null)
            {
                HandleRequest();
            }
            else
            {
                _synchronizationContext.Post(_ => HandleRequest(), null);
            }
            
            // This is async void, so nothing can observe its exceptions from outside;
            // cancellations are dropped quietly, and any other failure is reported only through
            // the ClientException event.
            async void HandleRequest()
            {
                try
                {
                    await _requestHandler.HandleRequest(request).ConfigureAwait(false);
                }
                catch (OperationCanceledException _)
                {
                }
                catch (Exception e)
                {
                    ClientException?.Invoke(this, new ClientExceptionArgs(e));
                }
            }
        }

        private class Request : IRequest
        {
            private IContent _data;
            private IResponseHandler _responseHandler;

            public Request(IContent data, IResponseHandler responseHandler)
            {
                _data = data;
                _responseHandler = responseHandler;
            }

            public IContent Data => _data;
            /// <summary>
            /// Never assigned, so Context is always null.
            /// </summary>
            public object Context { get; }

            /// <summary>
            /// The content is serialized into a pooled stream, and the stream is rewound to 0 so
            /// the response handler reads it from the start. The stream is disposed as soon as
            /// OnResponse completes, so the handler must not keep it. Cancellation is checked
            /// before serializing and again before responding.
            /// </summary>
            public async Task RespondAsync(IContent content, CancellationToken cancellationToken)
            {
                var ms = new RecyclableMemoryStream(CoreRPC.Utility.StreamPool.Shared);
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await content.SerializeToStreamAsync(ms).ConfigureAwait(false);
                    ms.Position = 0;

                    cancellationToken.ThrowIfCancellationRequested();
                    await _responseHandler.OnResponse(ms).ConfigureAwait(false);
                }
                finally
                {
                    ms.Dispose();
                }
            }

            /// <summary>
            /// Holds nothing that needs releasing.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
