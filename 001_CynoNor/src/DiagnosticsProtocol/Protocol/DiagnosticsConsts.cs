/*
 * Holds the constants shared by both ends of the diagnostics protocol: the discovery pipe prefix,
 * default ports, request size limits, and the names of environment variables and command-line
 * arguments. The protocol version and build date are read once from assembly metadata when the
 * class is first used.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace CynoNor.DiagnosticsProtocol.Protocol;

internal static class DiagnosticsConsts
{
    public const string DiscoveryPipePrefix = "avdt";
    
    public const ushort DefaultHttpPort = 29414;
    /// <summary>
    /// The HTTPS port is always the HTTP port plus one, so 29415 with the defaults.
    /// </summary>
    public const ushort DefaultHttpsPort = DefaultHttpPort + 1;
    
    public const long MaxBodyLength = 500 * 1024 * 1024; // 500MB
    /// <summary>
    /// The content limit is kept 1 MiB below the body limit: 524,288,000 minus 1,048,576 gives
    /// 523,239,424 bytes.
    /// </summary>
    public const long MaxContentLength = MaxBodyLength - 1024 * 1024; // 499MB
    
    /// <summary>
    /// First throws if the assembly has no "ProtocolVersion" metadata entry, and Version.Parse
    /// throws on a malformed value; either failure surfaces as a type-initialization error on the
    /// first use of any member of this class.
    /// </summary>
    public static readonly Version ProtocolVersion = Version.Parse(typeof(DiagnosticsConsts).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProtocolVersion").Value);
    /// <summary>
    /// The "BuildTime" metadata must be a bare date in yyyy-MM-dd form, read as UTC and independent
    /// of the current culture; any other format throws during type initialization.
    /// </summary>
    public static readonly DateTime BuildTime = DateTime.ParseExact(typeof(DiagnosticsConsts).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "BuildTime").Value,
        "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

    public static string DevToolsAppId = "com.CynoNor.Net.DeveloperTools";

    /// <summary>
    /// Names of the environment variables read to configure auto-connect, the runner, the HTTP port
    /// and timeout, the pipe name and discovery.
    /// </summary>
    public static class Env
    {
        public const string DevToolsAutoConnect = "AVALONIA_DEVTOOLS_AUTO_CONNECT";
        public const string DevToolsRunner = "AVALONIA_DEVTOOLS_RUNNER";

        public const string ProtocolHttpPort = "AVALONIA_DEVTOOLS_HTTP_PORT";
        public const string ProtocolHttpTimeout = "AVALONIA_DEVTOOLS_HTTP_TIMEOUT";
        public const string ProtocolPipeName = "AVALONIA_DEVTOOLS_PIPE";
        public const string EnableDiscovery = "AVALONIA_DEVTOOLS_DISCOVERY";
    }

    /// <summary>
    /// Command-line switch names; the second group is used for the discovery exchange over a
    /// response pipe.
    /// </summary>
    public static class Args
    {
        public const string SessionIdArgumentName = "--session-id";
        public const string NamedPipeArgumentName = "--named-pipe";
        public const string HttpPortArgumentName = "--http-port";
        public const string ConnectArgumentName = "--connect";
        public const string WaitForDebuggerArgumentName = "--wait-for-debugger";
        public const string DisableSelfAttachName = "--disable-self-attach";
        
        public const string DiscoverArgumentName = "--discover";
        public const string ResponsePipeArgumentName = "--response-pipe";
        public const string AppNameArgumentName = "--app-name";
        public const string ProcessNameArgumentName = "--process-name";
        public const string ProcessIdArgumentName = "--process-id";
    }
}
