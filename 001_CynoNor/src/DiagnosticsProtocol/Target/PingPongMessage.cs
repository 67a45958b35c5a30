/*
 * Immutable record holding a tag, a timestamp and an optional uptime.
 */
using System;

namespace CynoNor.DiagnosticsProtocol.Target;

/// <summary>
/// Uptime stays null when omitted, and two instances are equal when all three values match.
/// </summary>
internal record PingPongMessage(string Tag, DateTime Timestamp, TimeSpan? Uptime = null);
