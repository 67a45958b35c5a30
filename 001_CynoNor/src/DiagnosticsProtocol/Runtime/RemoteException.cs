/*
 * Turns a .NET exception into a record of its short type name, message, stack trace and nested
 * inner exceptions, and turns that record back into a native exception. The constructor that takes
 * an exception walks the inner exception tree recursively. ToException reverses that walk,
 * building the innermost exceptions first. A type name found in its fixed list comes back as that
 * same exception type. Any other name becomes a plain Exception whose message starts with the
 * original type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CynoNor.DiagnosticsProtocol.Runtime;

/// <summary>
/// Contains diagnostic data for an exception that occurred on a remote peer.
/// </summary>
record RemoteException
{
    /// <summary>
    /// Starts empty, so InnerExceptions is never null when nothing sets it, as with the
    /// parameterless constructor.
    /// </summary>
    readonly IReadOnlyCollection<RemoteException> innerExceptions = [];

    public RemoteException()
    {
        // Matches the first switch branch in ToException, so a default instance rebuilds as a
        // plain Exception.
        Type = nameof(Exception);
        Message = string.Empty;
    }

    public RemoteException(System.Exception exception)
    {
        // Only the short name is kept, because ToException compares it against nameof values,
        // which carry no namespace.
        Type = exception.GetType().Name;
        Message = exception.Message;
        StackTrace = exception.StackTrace;
        // The AggregateException test comes first so that all of its inner exceptions are kept,
        // not just one. Otherwise the single InnerException is used, or none at all.
        IEnumerable<System.Exception>? inners = (exception is AggregateException aex) ? aex.InnerExceptions :
                     (exception.InnerException != null) ? [exception.InnerException] : null;
        InnerExceptions = inners?.Select(e => new RemoteException(e)).ToArray() ?? [];
    }

    /// <summary>
    /// Gets the original exception type name.
    /// </summary>
    public string Type { get; init; }

    /// <summary>
    /// Gets the original exception message.
    /// </summary>
    public string Message { get; init; }

    /// <summary>
    /// Gets the original exception stack trace.
    /// </summary>
    public string? StackTrace { get; init; }

    /// <summary>
    /// Gets inner exceptions of the original one.
    /// </summary>
    public IReadOnlyCollection<RemoteException> InnerExceptions
    {
        get => innerExceptions;
        init => innerExceptions = value;
    }

    /// <summary>
    /// Converts the remote exception to a native exception.
    /// </summary>
    public System.Exception ToException()
    {
        System.Exception exception;
        // With two or more inners the result is always an AggregateException, whatever Type says.
        // A remote AggregateException with only one inner takes the else path instead. It is not
        // in the list, so it comes back as Exception("AggregateException: msg", inner).
        if (InnerExceptions.Count > 1)
            exception = new AggregateException(Message, InnerExceptions.Select(e => e.ToException()));
        else
        {
            // With no inner exceptions, FirstOrDefault yields null, so the exception is built with
            // a null inner.
            var innerException = InnerExceptions.FirstOrDefault()?.ToException();
            exception = Type switch
            {
                nameof(Exception) => new(Message, innerException),
                nameof(InvalidOperationException) => new InvalidOperationException(Message, innerException),
                nameof(NullReferenceException) => new NullReferenceException(Message, innerException),
                nameof(ArgumentException) => new ArgumentException(Message, innerException),
                nameof(ArgumentNullException) => new ArgumentNullException(Message, innerException),
                nameof(ArgumentOutOfRangeException) => new ArgumentOutOfRangeException(Message, innerException),
                nameof(PlatformNotSupportedException) => new PlatformNotSupportedException(Message, innerException),
                nameof(NotImplementedException) => new NotImplementedException(Message, innerException),
                nameof(NotSupportedException) => new NotSupportedException(Message, innerException),
                nameof(FormatException) => new FormatException(Message, innerException),
                nameof(IndexOutOfRangeException) => new IndexOutOfRangeException(Message, innerException),
                nameof(KeyNotFoundException) => new KeyNotFoundException(Message, innerException),
                nameof(TimeoutException) => new TimeoutException(Message, innerException),
                nameof(UnauthorizedAccessException) => new UnauthorizedAccessException(Message, innerException),
                nameof(InvalidProgramException) => new InvalidProgramException(Message, innerException),
                nameof(InvalidCastException) => new InvalidCastException(Message, innerException),
                nameof(ObjectDisposedException) => new ObjectDisposedException(Message, innerException),
                nameof(DivideByZeroException) => new DivideByZeroException(Message, innerException),
                nameof(OperationCanceledException) => new OperationCanceledException(Message, innerException),
                nameof(MemberAccessException) => new MemberAccessException(Message, innerException),
                nameof(MissingFieldException) => new MissingFieldException(Message, innerException),
                nameof(MissingMethodException) => new MissingMethodException(Message, innerException),
                nameof(MissingMemberException) => new MissingMemberException(Message, innerException),
                nameof(TypeLoadException) => new TypeLoadException(Message, innerException),
                nameof(System.ComponentModel.Win32Exception) => new System.ComponentModel.Win32Exception(Message, innerException),
                _ => new Exception($"{Type}: {Message}", innerException)
            };    
        }
        
        // Flags the rebuilt exception so a handler can tell, through Data, that it came from the
        // peer.
        exception.Data["IsRemoteException"] = true;
        // SetRemoteStackTrace is given a new exception that has never been thrown, and it returns
        // that same exception with the remote trace attached.
        return StackTrace == null ? exception :
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.SetRemoteStackTrace(exception, StackTrace);
    }

    /// <summary>
    /// Uses the same "Type: Message" form as the message of the fallback branch in ToException.
    /// </summary>
    public override string ToString() => $"{Type}: {Message}";
}
