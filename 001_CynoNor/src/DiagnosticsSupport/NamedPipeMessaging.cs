/*
 * Passes argument lists between processes over a named pipe. A sender connects as a client and
 * writes a 4-byte argument count, then a 4-byte UTF-8 byte length and the bytes for each argument,
 * all in host byte order. A receiver subscribes to an observable whose first subscriber starts a
 * background loop. That loop serves one client at a time on a fresh server stream, decodes the
 * same framing and pushes each array to every current subscriber. The loop stops when the last
 * subscription is disposed.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CynoNor.DiagnosticsSupport.Messaging;

internal sealed class NamedPipeMessaging
{
	private readonly string _pipeId;

	public NamedPipeMessaging(string appId)
	{
		_pipeId = "Global." + appId;
	}

	/// <summary>
	/// The sender and the listener loop both return early, doing nothing, when this is false.
	/// </summary>
	public static bool IsAvailable => System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
		System.Runtime.InteropServices.OSPlatform.Windows) ||
		System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
			System.Runtime.InteropServices.OSPlatform.Linux) ||
		System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
			System.Runtime.InteropServices.OSPlatform.OSX);

	public Task<bool> SendArguments(
		IReadOnlyCollection<string> arguments,
		CancellationToken cancellationToken) => SendArguments(arguments, null, cancellationToken);

	public async Task<bool> SendArguments(
		IReadOnlyCollection<string> arguments,
		TimeSpan? timeout,
		CancellationToken cancellationToken)
	{
		if (!IsAvailable)
			return false;

		try
		{
			CancellationTokenSource? timeoutCts = null;
			CancellationTokenSource? linkedCts = null;
			var effectiveToken = cancellationToken;

			// Without a timeout only the caller's token can end the connect wait; with one, both
			// tokens are linked, so whichever fires first cancels the connect and the writes.
			if (timeout.HasValue)
			{
				timeoutCts = new CancellationTokenSource(timeout.Value);
				linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);
				effectiveToken = linkedCts.Token;
			}

			try
			{
				await using var client = new NamedPipeClientStream(_pipeId);

				// Waits until a listener has a server instance waiting; true is returned only
				// after every byte is written and flushed.
				await client.ConnectAsync(effectiveToken).ConfigureAwait(false);
				await WriteArgsAsync(client, arguments, effectiveToken).ConfigureAwait(false);
				await client.FlushAsync(effectiveToken).ConfigureAwait(false);
				return true;
			}
			finally
			{
				// Both sources are null when no timeout was given.
				timeoutCts?.Dispose();
				linkedCts?.Dispose();
			}
		}
		catch (Exception e) when (e is TimeoutException or OperationCanceledException or IOException)
		{
			// ignore
		}

		// Timeouts, cancellation and I/O failures end as false; any other exception reaches the
		// caller.
		return false;
	}

	/// <summary>
	/// Allows one server instance for the pipe name; the multi-instance variant passes -1, the
	/// unlimited value.
	/// </summary>
	public IObservable<string[]> ListenForArguments() => new ArgsListener(_pipeId, 1);

	public IObservable<string[]> ListenForArgumentsMultiInstance() => new ArgsListener(_pipeId, -1);

	private static async Task WriteArgsAsync(
		NamedPipeClientStream stream,
		IReadOnlyCollection<string> arguments,
		CancellationToken cancellationToken)
	{
		// For ["ab"] the stream gets 1 as four bytes, 2 as four bytes, then the two UTF-8 bytes,
		// ten bytes in all; lengths count bytes, not characters.
		await stream.WriteAsync(BitConverter.GetBytes(arguments.Count), 0, 4, cancellationToken).ConfigureAwait(false);
		foreach (var arg in arguments)
		{
			var bytes = Encoding.UTF8.GetBytes(arg);
			await stream.WriteAsync(BitConverter.GetBytes(bytes.Length), 0, 4, cancellationToken).ConfigureAwait(false);
			await stream.WriteAsync(bytes, 0, bytes.Length, cancellationToken).ConfigureAwait(false);
		}
	}

	public static async ValueTask ReadExactlyAsync(
		Stream stream,
		byte[] buffer,
		int offset,
		int count,
		CancellationToken cancellationToken = default)
	{
		// Throws EndOfStreamException when the stream ends before count bytes arrive.
		await stream.ReadExactlyAsync(buffer, offset, count, cancellationToken);
	}

	private static async Task<string> ReadStringAsync(Stream stream, int length, CancellationToken cancellationToken)
	{
		using var content = new MemoryStream();
		// The buffer is capped at 4096 bytes, so long strings are read in chunks: with a 4096-byte
		// buffer, length 10000 reads 4096, 4096, then 1808; length 0 skips the loop and yields an
		// empty string.
		var buf = ArrayPool<byte>.Shared.Rent(Math.Min(length, 4096));
		try
		{
			var remaining = length;
			while (remaining > 0)
			{
				var chunk = Math.Min(remaining, buf.Length);
				await ReadExactlyAsync(stream, buf, 0, chunk, cancellationToken);
				content.Write(buf, 0, chunk);
				remaining -= chunk;
			}
		}
		finally
		{
			ArrayPool<byte>.Shared.Return(buf);
		}

		// GetBuffer can be longer than the data, so only the first Length bytes are decoded.
		return Encoding.UTF8.GetString(content.GetBuffer(), 0, (int)content.Length);
	}

	private sealed class ArgsListener : IObservable<string[]>
	{
		/// <summary>
		/// Add and Remove happen only under _subLock.
		/// </summary>
		private readonly List<IObserver<string[]>> _observers;
		private readonly string _pipeId;
		private readonly object _subLock;
		private readonly int _maxServerInstances;
		private CancellationTokenSource? _cts;

		public ArgsListener(string pipeId, int maxServerInstances)
		{
			_pipeId = pipeId;
			_maxServerInstances = maxServerInstances;
			_observers = new List<IObserver<string[]>>();
			_subLock = new object();
		}

		public IDisposable Subscribe(IObserver<string[]> observer)
		{
			CancellationToken token;
			lock (_subLock)
			{
				// Only the first subscriber starts a loop, after cancelling any earlier loop's
				// source.
				if (_observers.Count == 0)
				{
					_cts?.Cancel();
					_cts = new CancellationTokenSource();
					token = _cts.Token;
					_ = Task.Run(() => Run(token), token); // fire-and-forget
				}

				_observers.Add(observer);
			}

			return new Subscription(this, observer);
		}

		private async Task Run(CancellationToken token)
		{
			if (!IsAvailable)
				return;

			try
			{
				var intBuffer = new byte[4];

				while (!token.IsCancellationRequested)
				{
					// A new server is created for each client and disposed at the end of the
					// iteration.
					await using var server = new NamedPipeServerStream(
						_pipeId,
						PipeDirection.InOut,
						_maxServerInstances,
						PipeTransmissionMode.Byte,
						PipeOptions.Asynchronous);

					await server.WaitForConnectionAsync(token);

					try
					{
						try
						{
							await ReadExactlyAsync(server, intBuffer, 0, 4, token);
							var count = BitConverter.ToInt32(intBuffer, 0);
							if (count < 0)
								throw new InvalidDataException();
							var argList = new List<string>();
							for (var i = 0; i < count; i++)
							{
								await ReadExactlyAsync(server, intBuffer, 0, 4, token);
								var len = BitConverter.ToInt32(intBuffer, 0);
								if (len < 0)
									throw new InvalidDataException();
								argList.Add(await ReadStringAsync(server, len, token));
							}
							var args = argList.ToArray();

							// Copied under the lock so that subscriptions can change while the
							// OnNext calls run.
							IObserver<string[]>[] observers;
							lock (_subLock)
							{
								observers = _observers.ToArray();
							}

							foreach (var observer in observers)
							{
								observer.OnNext(args);
							}
						}
						catch (Exception) when (!token.IsCancellationRequested)
						{
							// move on to the next iteration to wait for a new client
						}
					}
					finally
					{
						// Disconnect failures are ignored so the loop can go on to the next
						// server.
						try
						{
							server.Disconnect();
						}
						catch
						{
							// ignore
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				// stopping
			}
			catch (Exception e)
			{
				// A failure outside per-client handling, such as creating the server, ends the
				// loop and goes to each observer.
				foreach (var observer in _observers)
				{
					observer.OnError(e);
				}
			}
		}

		private sealed class Subscription : IDisposable
		{
			private readonly ArgsListener _listener;
			private readonly IObserver<string[]> _observer;

			public Subscription(ArgsListener listener, IObserver<string[]> observer)
			{
				_listener = listener;
				_observer = observer;
			}

			public void Dispose()
			{
				bool isEmpty;
				lock (_listener._subLock)
				{
					_listener._observers.Remove(_observer);
					isEmpty = _listener._observers.Count == 0;
				}

				// Removing the last observer cancels the loop's wait for a connection.
				if (isEmpty)
				{
					_listener._cts?.Cancel();
				}
			}
		}
	}
}
