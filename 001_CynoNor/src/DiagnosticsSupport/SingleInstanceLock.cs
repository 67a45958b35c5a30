/*
 * Keeps one running instance per application. On Windows it owns a global named mutex built from
 * the app id; elsewhere it holds the ".lock" file in the app data folder open with no sharing.
 * TryTakeLock returns a handle that releases the lock when disposed, or null if the lock cannot be
 * taken.
 */
using System;
using System.IO;
using System.Threading;

namespace CynoNor.DiagnosticsSupport;

internal sealed class SingleInstanceLock : ISingleInstanceLock
{
	private readonly ApplicationEnvironment _environment;

	public SingleInstanceLock(ApplicationEnvironment environment)
	{
		_environment = environment;
	}

	public IDisposable? TryTakeLock()
	{
		if (!OperatingSystem.IsWindows())
		{
			return TakeFileLock(Path.Combine(_environment.AppDataFolder, ".lock"));
		}

		return TakeMutexLock($"Global\\{_environment.AppId}");
	}

	public bool PeekIsLocked()
	{
		// Takes the lock and releases it at once, so the result is true whenever the lock cannot
		// be taken.
		using var takenLock = TryTakeLock();
		return takenLock is null;
	}

	private static FileStream? TakeFileLock(string fileName)
	{
		try
		{
			var stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

			// On macOS only the share-none exclusivity is used
			if (!OperatingSystem.IsMacOS())
			{
				stream.Lock(0, 0);
			}

			return stream;
		}
		catch
		{
			return null;
		}
	}

	private static IDisposable? TakeMutexLock(string mutexName)
	{
		var m = new Mutex(true, mutexName, out var createdNew);
		if (createdNew)
		{
			return new MutexRelease(m);
		}

		// The mutex already exists, so drop our handle to it
		m.Dispose();
		return null;
	}

	private sealed class MutexRelease : IDisposable
	{
		private readonly Mutex _mutex;
		private bool _disposed;

		public MutexRelease(Mutex m)
		{
			_mutex = m;
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			// ReleaseMutex must run on the thread that took the mutex.
			_mutex.ReleaseMutex();
			_mutex.Dispose();
		}
	}
}
