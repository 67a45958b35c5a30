/*
 * Declares an exception that pairs a message with the exception that caused it, and an enum of
 * three developer tools protocol kinds in a second namespace.
 */
using System;
using Avalonia.Controls;
using CynoNor.DiagnosticsSupport.Protocol;
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using CynoNor.DiagnosticsProtocol.Protocol;

#pragma warning disable CS1591

namespace CynoNor.DiagnosticsSupport.Protocol
{
    public class DevToolsActivationException : Exception
    {
        /// <summary>
        /// Both arguments go straight to the base Exception, so the cause stays available through
        /// InnerException.
        /// </summary>
        public DevToolsActivationException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace CynoNor.DiagnosticsProtocol.Protocol
{
    /// <summary>
    /// Types of available developer tools protocol implementation (HTTP/Named Pipes).
    /// </summary>
    public enum DeveloperToolsProtocolKind
    {
        Http,
        NamedPipes,
        /// <summary>
        /// A third kind alongside the two transports.
        /// </summary>
        InProcess
    }
}
