// Game server stand-in: account login, name check, character creation, continue code, entry world and map login.
using System;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Handlers
	{
		// A2C_Note / M2C_Note string IDs (the text is sent as the first parameter too, shown when the row is missing)
		public const uint NOTE_VERSION = 208;			// the client's version is not the server's (TitleTask offers the update)
		public const uint NOTE_NO_ACCOUNT = 209;		// no character on that account
		public const uint NOTE_CONTINUE_WRONG = 210;	// continue code ID or password wrong, or expired
		public const uint NOTE_NOT_ENOUGH_MONEY = 220;
		public const uint NOTE_NOT_ENOUGH_POINT = 221;
		public const uint NOTE_NOT_ENOUGH_ENERGY = 222;
		public const uint NOTE_NOT_FOUND = 223;
		public const uint NOTE_FULL = 224;
		public const uint NOTE_ALREADY = 225;
		public const uint NOTE_REFUSED = 227;
		public const uint NOTE_INVITE_TAKEN = 1040;		// an invite code was taken: {0} crystals added
		public const int INVITE_AWARD = 50;
		public const uint ENERGY_RESUME_LIMIT = 100;	// refills a day, as PlayerParams.GetEnergyResumeTimesLimit says

		void AccountNote(Session s, uint id, string text)
		{
			s.Send(new A2C_Note() { uNoteID = id, Params = new string[] { text } });
		}

		void Note(Session s, uint id, string text)
		{
			s.Send(new M2C_Note() { uNoteID = id, Params = new string[] { text }, bShowTitle = true });
		}

		/// <summary>Sends the entry to the map server (this same process and port) for the account.</summary>
		void EntryWorld(Session s, Account a)
		{
			a.m_lLoginID = m_World.NewLoginID();
			a.m_pVerify = TELRELIN.Utility.MD5(System.Text.Encoding.UTF8.GetBytes(a.m_pAccount + ":" + a.m_lLoginID));
			s.Send(new A2C_EntryWorld()
			{
				server_time = m_World.Now,
				pIP = "127.0.0.1",
				wPort = (ushort)m_Server.m_nTcpPort,
				login_id = a.m_lLoginID,
				pInviteID = a.InviteId,
				pVerify = a.m_pVerify,
			});
		}

		void On(Session s, C2A_Login req)
		{
			if (req.uVersion != World.CLIENT_VERSION)
			{
				AccountNote(s, NOTE_VERSION, "Please update the game.");
				return;
			}
			Account a = m_World.ByAccount(req.pAccount);
			if (a == null)
			{
				AccountNote(s, NOTE_NO_ACCOUNT, "This account has no character.");
				return;
			}
			EntryWorld(s, a);
		}

		void On(Session s, C2A_NameRepeat req)
		{
			s.Send(new A2C_NameRepeat() { bIsRepeat = NameTaken(req.pName) });
		}

		bool NameTaken(string name)
		{
			return string.IsNullOrEmpty(name) || m_World.ByName(name) != null;
		}

		void On(Session s, C2A_CreateCharacter req)
		{
			if (req.uVersion != World.CLIENT_VERSION)
			{
				AccountNote(s, NOTE_VERSION, "Please update the game.");
				return;
			}
			if (NameTaken(req.pName))
			{
				s.Send(new A2C_NameRepeat() { bIsRepeat = true });
				return;
			}
			if (req.cType < 1 || req.cType > 3 || req.cServant < 1 || req.cServant > 2)
			{
				s.Send(new A2C_CreateCharacter() { pAccount = string.Empty });
				return;
			}
			// an account that logged in before keeps its name (a continue code account without character)
			Account a = m_World.ByAccount(req.pAccount);
			if (a != null)
			{
				s.Send(new A2C_CreateCharacter() { pAccount = string.Empty });
				return;
			}
			a = m_World.CreateAccount(req.pName, req.cType, req.cServant);
			Server.Log("new account " + a.m_pAccount + " name " + a.m_pName + " invite " + a.InviteId);
			s.Send(new A2C_CreateCharacter() { pAccount = a.m_pAccount });
			EntryWorld(s, a);
		}

		string Digits(string text)
		{
			return text == null ? string.Empty : new string(text.Where(char.IsLetterOrDigit).ToArray());
		}

		Account ContinueAccount(string continueID)
		{
			string id = Digits(continueID);
			return m_World.m_Accounts.Values.FirstOrDefault(x => x.m_pContinueID != string.Empty && Digits(x.m_pContinueID) == id
				&& x.m_lContinueDeadLine > m_World.Now);
		}

		void On(Session s, C2A_InputContinueCode req)
		{
			Account a = ContinueAccount(req.ContinueID);
			if (a == null || !string.Equals(a.m_pContinuePassword, req.Password, StringComparison.OrdinalIgnoreCase))
			{
				AccountNote(s, NOTE_CONTINUE_WRONG, "The continue code is wrong.");
				return;
			}
			s.Send(new A2C_InputContinueCode() { Account = a.m_pAccount, ContinueID = a.m_pContinueID });
		}

		void On(Session s, C2A_CheckContinueCode req)
		{
			Account a = m_World.ByAccount(req.Account);
			if (a == null || ContinueAccount(req.ContinueID) != a)
			{
				AccountNote(s, NOTE_CONTINUE_WRONG, "The continue code is wrong.");
				return;
			}
			// the code is used up: a new one must be issued for the next move
			a.m_pContinueID = string.Empty;
			a.m_pContinuePassword = string.Empty;
			a.m_lContinueDeadLine = 0;
			EntryWorld(s, a);
		}

		void On(Session s, C2A_NotifyToken req)
		{
		}

		void On(Session s, CMD_Disconnect req)
		{
			s.Close();
		}

		void On(Session s, C2M_MapLogin req)
		{
			Account a = m_World.ByLogin(req.login_id);
			bool ok = a != null && (string.IsNullOrEmpty(req.account) || req.account == a.m_pAccount)
				&& (string.IsNullOrEmpty(req.verify) || req.verify == a.m_pVerify);
			if (ok)
			{
				s.m_Account = a;
				a.m_LastLogin = DateTime.Now;
			}
			s.Send(new M2C_MapLogin() { is_succeeded = ok });
		}

		void On(Session s, C2M_Reconnect req)
		{
			Account a = m_World.ByLogin(req.login_id);
			M2C_Reconnect r = new M2C_Reconnect();
			r.success = a != null;
			r.setting_md5 = m_World.m_Settings.m_MD5;
			r.crc = 0;
			r.server_time = m_World.Now;
			if (a != null)
				s.m_Account = a;
			ReloadBase(r, a);
			s.Send(r);
		}

		/// <summary>News since the login: none are pushed by this stand-in, so the lists are empty but present.</summary>
		void ReloadBase(M2C_ReloadBase r, Account a)
		{
			r.new_friends = new M2C_DB_FRIEND_DATA[0];
			r.new_check_friends = new M2C_DB_CHECKFRIEND_DATA[0];
			r.new_mails = new M2C_DB_MAIL_DATA[0];
			r.new_governments = new M2C_DB_GOVERNMENT_DATA[0];
			r.new_activities = new DB_ACTIVITY_DATA[0];
		}

		void On(Session s, C2M_ProduceContinueCode req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			a.m_pContinueID = a.InviteId;
			a.m_pContinuePassword = req.Password ?? string.Empty;
			a.m_lContinueDeadLine = DateTime.Now.AddDays(30).Ticks;
			s.Send(new M2C_ProduceContinueCode() { DeadLine = a.m_lContinueDeadLine });
		}
	}
}
