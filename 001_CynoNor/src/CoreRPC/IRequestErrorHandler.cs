namespace CoreRPC;

/// <summary>
/// Converts any exception to a string
/// that will be sent as an error to the target of the call.
/// Exception at this point won't be send unless re-thrown by this handler
/// </summary>
internal interface IRequestErrorHandler
{
    /// <summary>
    /// A null result means no error text.
    /// </summary>
    string? HandleError(Exception exception);
}
