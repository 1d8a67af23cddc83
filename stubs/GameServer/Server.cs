// Game server stand-in: the settings over HTTP and the game over TCP on 127.0.0.1, one in-memory world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	/// <summary>One TCP connection: the account it logged in as and its writer.</summary>
	public class Session
	{
		public int m_nID;
		public TcpClient m_Client;
		public NetworkStream m_Stream;
		public Account m_Account;
		readonly object m_Lock = new object();

		public void Send(ProtocolBase reply)
		{
			Server.Fill(reply, 0);
			reply.Pack();
			lock (m_Lock)
			{
				try
				{
					TcpEndPoint.WriteFrame(m_Stream, reply.Data);
				}
				catch (Exception e)
				{
					Server.Log("#" + m_nID + " send failed: " + e.Message);
					return;
				}
			}
			Server.Log("#" + m_nID + " <- " + reply.GetType().Name + " (" + reply.ID + ") " + Server.Describe(reply));
		}

		public void Close()
		{
			try { m_Client.Close(); } catch (Exception) { }
		}
	}

	/// <summary>
	/// The stand-in: Start(httpPort, tcpPort, settingDir) returns when both listen; Stop() closes them.
	/// Requests are unpacked with ProtocolBase.Create(ID) and answered by the Handlers from the World.
	/// </summary>
	public class Server
	{
		public const int DefaultHttpPort = 5357;
		public const int DefaultTcpPort = 7000;

		public World m_World;
		public Handlers m_Handlers;
		public string m_SettingDir;
		public int m_nHttpPort;
		public int m_nTcpPort;

		HttpListener m_Http;
		TcpListener m_Tcp;
		volatile bool m_Running;
		int m_nNextSession;
		readonly List<Session> m_Sessions = new List<Session>();

		public static bool g_Quiet = false;
		static readonly object s_LogLock = new object();

		public static void Log(string line)
		{
			if (g_Quiet)
				return;
			lock (s_LogLock)
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
		}

		/// <summary>The folder src/Resources/setting found upwards from the program, or null.</summary>
		public static string FindSettingDir()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string p = Path.Combine(d.FullName, "src", "Resources", "setting");
				if (Directory.Exists(p))
					return p;
			}
			// the copy the build puts beside the program
			string copy = Path.Combine(AppContext.BaseDirectory, "Resources", "setting");
			return Directory.Exists(copy) ? copy : null;
		}

		/// <summary>The port the first _CONNECTION_ row of setting.xml names, or 0.</summary>
		public static int ConnectionPort(string settingDir)
		{
			Settings settings = new Settings(settingDir, false);
			return (int)Settings.Get(settings.Rows("_CONNECTION_").FirstOrDefault(), "wPort");
		}

		public void Start(int httpPort, int tcpPort, string settingDir)
		{
			m_SettingDir = settingDir ?? FindSettingDir();
			m_nHttpPort = httpPort;
			m_World = new World(m_SettingDir);
			m_Handlers = new Handlers(this);
			m_Running = true;

			if (httpPort > 0)
			{
				m_Http = new HttpListener();
				m_Http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
				m_Http.Start();
				Thread h = new Thread(HttpLoop);
				h.IsBackground = true;
				h.Name = "GameServer http";
				h.Start();
			}

			m_Tcp = new TcpListener(IPAddress.Loopback, tcpPort);
			m_Tcp.Start();
			m_nTcpPort = ((IPEndPoint)m_Tcp.LocalEndpoint).Port;
			m_World.m_nPort = m_nTcpPort;
			Thread t = new Thread(AcceptLoop);
			t.IsBackground = true;
			t.Name = "GameServer tcp";
			t.Start();
			Log("game server stand-in: settings http://127.0.0.1:" + httpPort + "/fts_setting/ from " + m_SettingDir + ", game tcp 127.0.0.1:" + m_nTcpPort);
		}

		public void Stop()
		{
			m_Running = false;
			try { if (m_Http != null) m_Http.Close(); } catch (Exception) { }
			try { if (m_Tcp != null) m_Tcp.Stop(); } catch (Exception) { }
			lock (m_Sessions)
			{
				foreach (Session s in m_Sessions)
					s.Close();
				m_Sessions.Clear();
			}
		}

		// ---- HTTP: /fts_setting/<file> from the setting folder
		void HttpLoop()
		{
			while (m_Running)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = m_Http.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		/// <summary>The file under the setting folder that an HTTP path names (with or without .xml), or null.</summary>
		public string SettingFile(string path)
		{
			const string prefix = "/fts_setting/";
			if (m_SettingDir == null || !path.StartsWith(prefix))
				return null;
			string name = Uri.UnescapeDataString(path.Substring(prefix.Length));
			if (name.Length == 0 || name.Contains("..") || name.Contains("\\") || name.StartsWith("/"))
				return null;
			string full = Path.Combine(m_SettingDir, name);
			if (File.Exists(full))
				return full;
			if (File.Exists(full + ".xml"))
				return full + ".xml";
			return null;
		}

		void Serve(HttpListenerContext ctx)
		{
			try
			{
				string path = ctx.Request.Url.AbsolutePath;
				string file = SettingFile(path);
				if (file == null)
				{
					ctx.Response.StatusCode = 404;
					Log("http GET " + path + " -> 404");
				}
				else
				{
					byte[] body = File.ReadAllBytes(file);
					ctx.Response.StatusCode = 200;
					ctx.Response.ContentType = file.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/octet-stream";
					ctx.Response.ContentLength64 = body.Length;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					Log("http GET " + path + " -> 200 (" + body.Length + " bytes)");
				}
			}
			catch (Exception e)
			{
				Log("http error: " + e.Message);
			}
			finally
			{
				try { ctx.Response.Close(); } catch (Exception) { }
			}
		}

		// ---- TCP: frames of int32 length + ProtocolBase.Data
		void AcceptLoop()
		{
			while (m_Running)
			{
				TcpClient client;
				try
				{
					client = m_Tcp.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				client.NoDelay = true;
				Session s = new Session();
				s.m_nID = Interlocked.Increment(ref m_nNextSession);
				s.m_Client = client;
				s.m_Stream = client.GetStream();
				lock (m_Sessions)
					m_Sessions.Add(s);
				Thread t = new Thread(() => SessionLoop(s));
				t.IsBackground = true;
				t.Name = "GameServer session " + s.m_nID;
				t.Start();
			}
		}

		void SessionLoop(Session s)
		{
			Log("#" + s.m_nID + " connected");
			try
			{
				while (m_Running)
				{
					byte[] payload = TcpEndPoint.ReadFrame(s.m_Stream);
					if (payload == null)
						break;
					ProtocolID id = ProtocolBase.UnpackProtocolID(payload);
					ProtocolBase req = ProtocolBase.Create(id);
					if (req == null)
					{
						Log("#" + s.m_nID + " -> unknown protocol " + id);
						continue;
					}
					try
					{
						req.Unpack(payload);
					}
					catch (Exception e)
					{
						Log("#" + s.m_nID + " -> " + req.GetType().Name + " unreadable: " + e.Message);
						continue;
					}
					Log("#" + s.m_nID + " -> " + req.GetType().Name + " (" + id + ") " + Describe(req));
					try
					{
						lock (m_World)
							m_Handlers.Handle(s, req);
					}
					catch (Exception e)
					{
						Log("#" + s.m_nID + " handler of " + req.GetType().Name + " failed: " + e);
					}
				}
			}
			catch (Exception e)
			{
				if (m_Running)
					Log("#" + s.m_nID + " closed: " + e.Message);
			}
			lock (m_Sessions)
				m_Sessions.Remove(s);
			s.Close();
			Log("#" + s.m_nID + " disconnected");
		}

		/// <summary>Sessions logged in as the account (for replies that reach another player).</summary>
		public List<Session> SessionsOf(Account a)
		{
			List<Session> list = new List<Session>();
			lock (m_Sessions)
				foreach (Session s in m_Sessions)
					if (s.m_Account == a)
						list.Add(s);
			return list;
		}

		// ---- helpers for replies

		/// <summary>
		/// Gives every null string, array, list and record field of a reply an empty value, so that the
		/// client, which walks every array it gets, reads empty ones instead of null.
		/// </summary>
		public static void Fill(object obj, int depth)
		{
			if (obj == null || depth > 6)
				return;
			foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsInitOnly || f.IsNotSerialized)
					continue;
				Type t = f.FieldType;
				object v = f.GetValue(obj);
				if (t == typeof(string))
				{
					if (v == null)
						f.SetValue(obj, string.Empty);
				}
				else if (t.IsArray)
				{
					if (v == null)
						f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
					else
						foreach (object o in (Array)v)
							if (o != null && !o.GetType().IsPrimitive && !(o is string))
								Fill(o, depth + 1);
				}
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					if (v == null)
						f.SetValue(obj, Activator.CreateInstance(t));
				}
				else if (t.IsClass && t != typeof(object) && !typeof(Delegate).IsAssignableFrom(t))
				{
					if (v == null && t.GetConstructor(Type.EmptyTypes) != null && t != obj.GetType())
					{
						v = Activator.CreateInstance(t);
						f.SetValue(obj, v);
					}
					if (v != null)
						Fill(v, depth + 1);
				}
			}
		}

		/// <summary>A short text of a message's simple fields for the console log.</summary>
		public static string Describe(object obj)
		{
			StringBuilder sb = new StringBuilder();
			foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object v = f.GetValue(obj);
				string text;
				if (v == null)
					continue;
				if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
					text = v.ToString();
				else if (v is ICollection)
					text = "[" + ((ICollection)v).Count + "]";
				else
					continue;
				if (sb.Length > 0)
					sb.Append(' ');
				sb.Append(f.Name).Append('=').Append(text.Length > 40 ? text.Substring(0, 40) + "..." : text);
				if (sb.Length > 200)
					break;
			}
			return sb.ToString();
		}
	}
}
