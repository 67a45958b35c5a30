using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Microsoft.Build.Framework;

namespace Licensing.Tests;

/// <summary>Records what the task logs, as MSBuild's engine would receive it.</summary>
sealed class RecordingBuildEngine : IBuildEngine
{
    public List<BuildErrorEventArgs> Errors { get; } = new();
    public List<BuildWarningEventArgs> Warnings { get; } = new();
    public List<string> Messages { get; } = new();

    public bool ContinueOnError => false;
    public int LineNumberOfTaskNode => 0;
    public int ColumnNumberOfTaskNode => 0;
    public string ProjectFileOfTaskNode => "check.proj";

    public void LogErrorEvent(BuildErrorEventArgs e) => Errors.Add(e);
    public void LogWarningEvent(BuildWarningEventArgs e) => Warnings.Add(e);
    public void LogMessageEvent(BuildMessageEventArgs e) => Messages.Add(e.Message!);
    public void LogCustomEvent(CustomBuildEventArgs e) { }

    public bool BuildProjectFile(string projectFileName, string[] targetNames, System.Collections.IDictionary globalProperties, System.Collections.IDictionary targetOutputs)
        => throw new NotSupportedException();
}

static class TestSupport
{
    /// <summary>
    /// A license container in LicenseReader's layout whose signature is random bytes, so it never
    /// verifies: no test holds a valid license.
    /// </summary>
    public static string UnsignedLicense(int containerVersion = 1, int payloadVersion = 1)
    {
        var payload = new MemoryStream();
        using (var writer = new BinaryWriter(new GZipStream(payload, CompressionLevel.Fastest, leaveOpen: true)))
        {
            writer.Write(payloadVersion);
            writer.Write(7L);
            writer.Write("Nobody");
            writer.Write(0u);
            writer.Write(0u);
            writer.Write(0);
            writer.Write(0);
            writer.Write(1);
            writer.Write("usage:sdk");
        }

        var container = new MemoryStream();
        using (var writer = new BinaryWriter(container))
        {
            writer.Write(containerVersion);
            writer.Write((int)payload.Length);
            writer.Write(payload.ToArray());
            writer.Write(256);
            writer.Write(RandomNumberGenerator.GetBytes(256));
        }

        return Convert.ToBase64String(container.ToArray());
    }

    public static string TempFolder() => Directory.CreateTempSubdirectory("licensing-tests").FullName;

    /// <summary>Starts the refusing ticket server stand-in on a free loopback port.</summary>
    public static HttpListener StartTicketServer(out string url)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = $"http://127.0.0.1:{port}/";
        return TicketServer.RefusingTicketServer.Start(url);
    }

    /// <summary>A loopback address where nothing listens: any request to it fails.</summary>
    public const string NoServerUrl = "http://127.0.0.1:9";
}
