/*
 * External tool contract for connecting and disconnecting, listing connected targets, pushing XAML
 * and asset updates, pinging, and observing events.
 */
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Target;

namespace CynoNor.DiagnosticsProtocol.IDE;

internal interface IExternalToolService {
    Task<ToolConnectionInfo> ConnectAsync(ToolConnectRequest request);

    Task DisconnectAsync();

    Task<TargetInfo[]> GetConnectedTargetsAsync();

    Task<XamlUpdateResponse> UpdateXamlAsync(XamlUpdateRequest request);

    Task<AssetUpdateResponse> UpdateResourceAsync(AssetUpdateRequest request);

    Task<PingPongMessage> PingAsync();

    /// <summary>
    /// Events arrive as a push stream, so callers do not need to poll for them.
    /// </summary>
    IObservable<ExternalToolEvent> SubscribeToEvents();
}
