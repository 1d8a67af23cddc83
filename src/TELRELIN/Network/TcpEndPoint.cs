using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TELRELIN.Network
{
	public enum ConnectedResult
	{
		SUCCESS,
		FAILED,		// refused or unreachable
		TIMEOUT,	// no answer within the timeout
	}

	public class ConnectedEventArgs : EventArgs
	{
		public ConnectedResult result;
		public ConnectedEventArgs(ConnectedResult result) { this.result = result; }
	}

	public class DisconnectedEventArgs : EventArgs
	{
	}

	public class BinaryReceivedEventArgs : EventArgs
	{
		public byte[] binary;	// one whole message: ProtocolBase.Data as the peer packed it
		public BinaryReceivedEventArgs(byte[] binary) { this.binary = binary; }
	}

	public class ExceptionEventArgs : EventArgs
	{
		public Exception exception;
		public ExceptionEventArgs(Exception exception) { this.exception = exception; }
	}

	/// <summary>
	/// A TCP connection to a server. Connecting, reading and async sends run on background threads;
	/// what happens there is queued and raised as events on the caller's thread by Think().
	/// Framing: each message is an int32 little-endian payload length followed by the payload (ProtocolBase.Data).
	/// </summary>
	public class TcpEndPoint
	{
		/// <summary>
		/// Caps payloads in both directions at 16 MiB (16,777,216 bytes). A larger length read from
		/// the wire is treated as a corrupt stream and ends the connection.
		/// </summary>
		public const int MaxFrameSize = 16 * 1024 * 1024;

		public event EventHandler<ConnectedEventArgs> Connected;
		public event EventHandler<BinaryReceivedEventArgs> BinaryReceived;
		public event EventHandler<ExceptionEventArgs> Excepted;
		public event EventHandler<DisconnectedEventArgs> Disconnected;

		public string m_RemoteConnectingIP;
		public ushort m_RemoteConnectingPort;

		TcpClient m_Client;
		NetworkStream m_Stream;
		readonly object m_SendLock = new object();
		readonly Queue<Action> m_Events = new Queue<Action>();
		volatile bool m_Closed;
		bool m_DisconnectRaised;

		public bool IsConnected { get { return m_Stream != null && !m_Closed; } }

		/// <summary>Starts connecting on a background thread; Connected is raised from Think.</summary>
		public void StartConnect(string ip, ushort port, int timeoutMilliseconds)
		{
			m_RemoteConnectingIP = ip;
			m_RemoteConnectingPort = port;
			// This is cleared before the thread starts, so a CloseConnect left over from an
			// earlier connection does not make this attempt drop its result.
			m_Closed = false;
			Thread thread = new Thread(() => ConnectThread(ip, port, timeoutMilliseconds));
			thread.IsBackground = true;
			thread.Name = "TcpEndPoint " + ip + ":" + port;
			thread.Start();
		}

		void ConnectThread(string ip, int port, int timeout)
		{
			TcpClient client = new TcpClient();
			client.NoDelay = true;
			ConnectedResult result;
			try
			{
				System.Threading.Tasks.Task task = client.ConnectAsync(ip, port);
				// A timeout of zero or less waits without limit. On timeout the pending connect is
				// abandoned and the client is closed below.
				if (!task.Wait(timeout > 0 ? timeout : Timeout.Infinite))
					result = ConnectedResult.TIMEOUT;
				else
					result = ConnectedResult.SUCCESS;
			}
			catch (Exception e)
			{
				result = ConnectedResult.FAILED;
				Enqueue(() => Raise(Excepted, new ExceptionEventArgs(e)));
			}
			// If CloseConnect ran during the attempt, the new socket is closed and no Connected
			// event is queued, so a closed endpoint never reports an outcome.
			if (result != ConnectedResult.SUCCESS || m_Closed)
			{
				client.Close();
				if (!m_Closed)
					Enqueue(() => Raise(Connected, new ConnectedEventArgs(result)));
				return;
			}
			NetworkStream stream = client.GetStream();
			// Client and stream are published together under the send lock, so Send and
			// CloseConnect never see only one of them.
			lock (m_SendLock)
			{
				m_Client = client;
				m_Stream = stream;
			}
			// The disconnect guard is reset on the pumping thread in queue order, so a
			// Disconnected queued after this success is raised again.
			Enqueue(() => { m_DisconnectRaised = false; Raise(Connected, new ConnectedEventArgs(ConnectedResult.SUCCESS)); });
			ReceiveLoop(stream);
		}

		void ReceiveLoop(NetworkStream stream)
		{
			try
			{
				while (!m_Closed)
				{
					byte[] frame = ReadFrame(stream);
					if (frame == null)
						break;
					Enqueue(() => Raise(BinaryReceived, new BinaryReceivedEventArgs(frame)));
				}
			}
			catch (Exception e)
			{
				if (!m_Closed)
					Enqueue(() => Raise(Excepted, new ExceptionEventArgs(e)));
			}
			// After a clean end or a read error the endpoint marks itself closed and queues
			// Disconnected. If CloseConnect got there first, it stays silent.
			if (!m_Closed)
			{
				m_Closed = true;
				Enqueue(RaiseDisconnected);
			}
		}

		/// <summary>Raises the queued events (connected, received, exception, disconnected) on this thread.</summary>
		public void Think()
		{
			while (true)
			{
				Action a;
				// Only the dequeue holds the lock. Handlers run outside it, so background threads
				// are not blocked while a handler runs.
				lock (m_Events)
				{
					if (m_Events.Count == 0)
						return;
					a = m_Events.Dequeue();
				}
				a();
			}
		}

		/// <summary>Packs the message and writes its frame now.</summary>
		public NetworkError SendProtocol(ProtocolBase protocol)
		{
			protocol.Pack();
			return Send(protocol.Data);
		}

		/// <summary>Packs the message now and writes its frame on a background thread.</summary>
		public void SendProtocolAsync(ProtocolBase protocol)
		{
			// Packing happens on the caller's thread and only the write is deferred. A failed
			// write then surfaces only through Excepted.
			protocol.Pack();
			byte[] data = protocol.Data;
			ThreadPool.QueueUserWorkItem(_ => Send(data));
		}

		NetworkError Send(byte[] data)
		{
			// This is checked before locking, so a header is never written with a length the
			// reader would reject.
			if (data.Length > MaxFrameSize)
				return NetworkError.BUFFER_OVERFLOW;
			lock (m_SendLock)
			{
				if (m_Stream == null || m_Closed)
					return NetworkError.DISCONNECTED;
				try
				{
					WriteFrame(m_Stream, data);
					return NetworkError.SUCCESS;
				}
				catch (Exception e)
				{
					Enqueue(() => Raise(Excepted, new ExceptionEventArgs(e)));
					return NetworkError.FATAL;
				}
			}
		}

		/// <summary>Closes the connection; Disconnected is raised by the next Think if it was connected.</summary>
		public void CloseConnect()
		{
			// This is read before the flag is set, so only a connection that was still open queues
			// Disconnected.
			bool wasOpen = !m_Closed;
			m_Closed = true;
			lock (m_SendLock)
			{
				if (m_Client != null)
				{
					try { m_Client.Close(); } catch (Exception) { }
					m_Stream = null;
					if (wasOpen)
						Enqueue(RaiseDisconnected);
				}
			}
		}

		void RaiseDisconnected()
		{
			if (m_DisconnectRaised)
				return;
			m_DisconnectRaised = true;
			Raise(Disconnected, new DisconnectedEventArgs());
		}

		void Enqueue(Action a)
		{
			lock (m_Events)
				m_Events.Enqueue(a);
		}

		void Raise<T>(EventHandler<T> handler, T e)
		{
			if (handler != null)
				handler(this, e);
		}

		// ---- framing, shared with the server side: int32 little-endian length + payload

		public static void WriteFrame(Stream stream, byte[] payload)
		{
			int n = payload.Length;
			// Header and payload go out in one buffer and one Write. For example, a 5-byte payload
			// becomes 05 00 00 00 followed by those 5 bytes.
			byte[] frame = new byte[4 + n];
			frame[0] = (byte)n;
			frame[1] = (byte)(n >> 8);
			frame[2] = (byte)(n >> 16);
			frame[3] = (byte)(n >> 24);
			Buffer.BlockCopy(payload, 0, frame, 4, n);
			stream.Write(frame, 0, frame.Length);
			stream.Flush();
		}

		/// <summary>Reads one frame's payload; null when the stream ended cleanly before a frame.</summary>
		public static byte[] ReadFrame(Stream stream)
		{
			byte[] head = new byte[4];
			if (!ReadExactly(stream, head, true))
				return null;
			// This is a little-endian decode. A top byte of 0x80 or more makes n negative, which
			// the check below rejects.
			int n = head[0] | head[1] << 8 | head[2] << 16 | head[3] << 24;
			if (n < 0 || n > MaxFrameSize)
				throw new IOException("bad frame length " + n);
			byte[] payload = new byte[n];
			ReadExactly(stream, payload, false);
			return payload;
		}

		static bool ReadExactly(Stream stream, byte[] buffer, bool endAllowed)
		{
			int read = 0;
			while (read < buffer.Length)
			{
				int r = stream.Read(buffer, read, buffer.Length - read);
				if (r <= 0)
				{
					// A clean end is allowed only before the first header byte. An end inside a
					// header or a payload throws.
					if (read == 0 && endAllowed)
						return false;
					throw new EndOfStreamException();
				}
				read += r;
			}
			return true;
		}
	}
}
