// Game server stand-in: dispatch of each request class to its On(Session, request) handler.
using System;
using System.Collections.Generic;
using System.Reflection;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	/// <summary>
	/// The handlers, one method On(Session, C2X_Name) per request class, spread over the Handlers*.cs files by job.
	/// A request with no handler is logged and left unanswered.
	/// </summary>
	public partial class Handlers
	{
		readonly Server m_Server;
		readonly World m_World;
		readonly Dictionary<Type, MethodInfo> m_Methods = new Dictionary<Type, MethodInfo>();

		public Handlers(Server server)
		{
			m_Server = server;
			m_World = server.m_World;
			foreach (MethodInfo m in typeof(Handlers).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name == "On" && ps.Length == 2 && ps[0].ParameterType == typeof(Session) && typeof(ProtocolBase).IsAssignableFrom(ps[1].ParameterType))
					m_Methods[ps[1].ParameterType] = m;
			}
		}

		public void Handle(Session s, ProtocolBase req)
		{
			MethodInfo m;
			if (!m_Methods.TryGetValue(req.GetType(), out m))
			{
				Server.Log("#" + s.m_nID + " (no handler for " + req.GetType().Name + ")");
				return;
			}
			try
			{
				m.Invoke(this, new object[] { s, req });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>The account of a map session, or null (then the request is refused with a note).</summary>
		Account Me(Session s)
		{
			if (s.m_Account == null)
				Server.Log("#" + s.m_nID + " request before map login");
			return s.m_Account;
		}
	}
}
