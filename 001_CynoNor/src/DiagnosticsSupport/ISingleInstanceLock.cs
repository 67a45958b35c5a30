namespace CynoNor.DiagnosticsSupport;

internal interface ISingleInstanceLock
{
    /// <summary>
    /// Reports the lock state without taking the lock.
    /// </summary>
    bool PeekIsLocked();
    /// <summary>Tries to lock. Releases lock on dispose.</summary>
    IDisposable? TryTakeLock();
}
