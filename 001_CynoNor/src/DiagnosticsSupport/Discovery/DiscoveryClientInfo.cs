using System.IO;

namespace CynoNor.DiagnosticsSupport.Discovery;

/// <summary>
/// What a discovering tool is told about this app: the names it shows and the process to connect to.
/// </summary>
internal record DiscoveryClientInfo(string AppName, string ProcessName, int ProcessId)
{
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(AppName);
        writer.Write(ProcessName);
        writer.Write(ProcessId);
        writer.Flush();
    }
}

/// <summary>
/// A tool asked this process to connect, on the given HTTP port or, without one, the usual way.
/// </summary>
internal record DiscoveryConnectionRequest(int ProcessId, int? HttpPort);
