/*
 * Target contract for product and capability queries, ping-pong exchanges in both directions, and
 * a disconnect notice.
 */
namespace CynoNor.DiagnosticsProtocol.Target;

internal interface ITargetService {
    Task<ProductInformation> GetProduct();

    Task<TargetCapabilities> GetCapabilities();

    Task<PingPongMessage> PingClient(PingPongMessage ping);

    /// <summary>
    /// PingClient returns its reply directly, whereas server pings arrive as a stream.
    /// </summary>
    IObservable<PingPongMessage> PingServer();

    Task PongClient(PingPongMessage pong);

    Task NotifyDisconnect();
}
