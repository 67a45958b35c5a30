using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Application;

/// <summary>
/// This is a local filter for log entries.
/// </summary>
internal record LogEntryFilter()
{
	/// <summary>
	/// The minimum verbosity of the log entries to obtain.
	/// </summary>
	public LogEntryVerbosity MinVerbosity { get; set; } = LogEntryVerbosity.Information;

	/// <summary>
	/// The additional verbosity for the specified logging area.
	/// </summary>
	public IReadOnlyDictionary<string, LogEntryVerbosity> AreaVerbosity { get; init; }
}

/// <summary>
/// Represents a log entry.
/// </summary>
/// <param name="Verbosity">The verbosity of the entry.</param>
/// <param name="Timestamp">The timestamp when the entry was captured in the remote process.</param>
internal record LogEntry(LogEntryVerbosity Verbosity, DateTime Timestamp)
{
	/// <summary>
	/// Unformatted message.
	/// </summary>
	public required string Template { get; init; }

	/// <summary>
	/// The logging area name.
	/// </summary>
	public required string Area { get; init; }

	/// <summary>
	/// The associated source object.
	/// </summary>
	public RuntimeObjectReference? Source { get; init; }

	/// <summary>
	/// Whether the associated source object is a visual that's attached to a visual tree.
	/// </summary>
	public bool IsSourceAttachedTreeNode { get; init; }

	/// <summary>
	/// The associated exception.
	/// </summary>
	public RemoteException? Exception { get; init; }

	/// <summary>
	/// The template arguments.
	/// </summary>
	public IReadOnlyList<ValueVariant> Args { get; init; } = [];
}
