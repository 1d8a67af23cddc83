// Game server stand-in: friends, energy, mates and mail.
using System;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Handlers
	{
		const int ENERGY_GIFT = 1;		// energy points a friend's gift gives

		void MailState(Account a, M2C_DB_MAIL_DATA m)
		{
			m.SetRead(a.m_ReadMails.Contains(m.UniqID));
			m.SetLock(a.m_LockedMails.Contains(m.UniqID));
			m.SetGetItem(a.m_TakenMails.Contains(m.UniqID) || !a.m_Attachments.ContainsKey(m.UniqID));
		}

		void On(Session s, C2M_GetFriend req)
		{
			Account a = Me(s);
			if (a != null)
				s.Send(new M2C_GetFriend() { FriendList = Friends(a) });
		}

		void On(Session s, C2M_GetCheckFriend req)
		{
			Account a = Me(s);
			if (a != null)
				s.Send(new M2C_GetCheckFriend() { CheckFriends = CheckFriends(a) });
		}

		void On(Session s, C2M_FriendIDSearch req)
		{
			Account a = Me(s);
			Account f = m_World.ByInvite(req.pInviteId);
			if (a == null)
				return;
			if (f == null)
			{
				// an empty ID tells the window that nobody has this ID
				s.Send(new M2C_FriendIDSearch() { name = string.Empty, invite_id = string.Empty, Leader = new DB_HERO_DATA() });
				return;
			}
			s.Send(new M2C_FriendIDSearch() { name = f.m_pName, invite_id = f.InviteId, Leader = Leader(f), login_time = f.m_LastLogin == DateTime.MinValue ? f.m_Created.Ticks : f.m_LastLogin.Ticks, level = f.m_cLevel });
		}

		void On(Session s, C2M_AddFriendApply req)
		{
			Account a = Me(s);
			Account f = m_World.ByInvite(req.invitee_id);
			if (a == null)
				return;
			string msg;
			bool ok = false;
			if (f == null || f == a)
				msg = "No player has this ID.";
			else if (a.m_Friends.Contains(f.m_uInviteID))
				msg = "Already friends.";
			else if (f.m_Applicants.Contains(a.m_uInviteID))
				msg = "Already asked.";
			else if (a.m_Applicants.Contains(f.m_uInviteID))
			{
				// they asked first: asking back makes the friendship
				MakeFriends(a, f);
				ok = true;
				msg = "You are now friends.";
			}
			else
			{
				f.m_Applicants.Add(a.m_uInviteID);
				ok = true;
				msg = "Friend request sent.";
			}
			s.Send(new M2C_AddFriendApply() { IsSucced = ok, pMsg = msg });
		}

		void MakeFriends(Account a, Account f)
		{
			a.m_Applicants.Remove(f.m_uInviteID);
			f.m_Applicants.Remove(a.m_uInviteID);
			if (!a.m_Friends.Contains(f.m_uInviteID))
				a.m_Friends.Add(f.m_uInviteID);
			if (!f.m_Friends.Contains(a.m_uInviteID))
				f.m_Friends.Add(a.m_uInviteID);
		}

		void On(Session s, C2M_CheckAdd req)
		{
			Account a = Me(s);
			Account f = m_World.ByInvite(req.FriendID);
			if (a == null || f == null || !a.m_Applicants.Contains(f.m_uInviteID))
				return;
			// IsAdd: the request was settled (made friends, or refused); false when a friend list is full
			bool add = true;
			if (!req.IsAgree)
				a.m_Applicants.Remove(f.m_uInviteID);
			else if (a.m_Friends.Count >= FriendLimit(a) || f.m_Friends.Count >= FriendLimit(f))
				add = false;
			else
				MakeFriends(a, f);
			s.Send(new M2C_CheckAdd() { Friend = FriendData(a, f), IsAgree = req.IsAgree, IsAdd = add });
		}

		/// <summary>Friends the account may have: the level's row of the friend limit curve, as the client counts.</summary>
		public static long FriendLimit(Account a)
		{
			return TELRELIN.GameData._EXPDATA_.g_FriendLimit.GetExp(a.m_cLevel) + a.m_nFriendLimitEx;
		}

		void On(Session s, C2M_DelFriend req)
		{
			Account a = Me(s);
			Account f = m_World.ByInvite(req.pFriendID);
			if (a == null || f == null || !a.m_Friends.Contains(f.m_uInviteID))
				return;
			if (a.m_LockedFriends.Contains(f.m_uInviteID))
			{
				Note(s, NOTE_REFUSED, "A locked friend cannot be deleted.");
				return;
			}
			a.m_Friends.Remove(f.m_uInviteID);
			f.m_Friends.Remove(a.m_uInviteID);
			s.Send(new M2C_DelFriend() { pFriendID = f.InviteId });
		}

		void On(Session s, C2M_LockFriend req)
		{
			Account a = Me(s);
			Account f = m_World.ByInvite(req.FriendID);
			if (a == null || f == null || !a.m_Friends.Contains(f.m_uInviteID))
				return;
			if (req.IsLock)
				a.m_LockedFriends.Add(f.m_uInviteID);
			else
				a.m_LockedFriends.Remove(f.m_uInviteID);
			s.Send(new M2C_LockFriend() { FriendID = f.InviteId, IsLock = req.IsLock });
		}

		/// <summary>Sends energy to a friend once a day; it waits for the friend to take it.</summary>
		bool SendEnergyTo(Account a, Account f)
		{
			long last;
			if (f == null || !a.m_Friends.Contains(f.m_uInviteID))
				return false;
			if (a.m_SentEnergy.TryGetValue(f.m_uInviteID, out last) && DateTime.Now.Ticks - last < M2C_DB_FRIEND_DATA.EnergyCoolTicks)
				return false;
			a.m_SentEnergy[f.m_uInviteID] = DateTime.Now.Ticks;
			f.m_PendingEnergy[a.m_uInviteID] = DateTime.Now.Ticks;
			return true;
		}

		bool TakeEnergyFrom(Account a, Account f)
		{
			if (f == null || !a.m_PendingEnergy.ContainsKey(f.m_uInviteID))
				return false;
			a.m_PendingEnergy.Remove(f.m_uInviteID);
			a.m_GotEnergy[f.m_uInviteID] = DateTime.Now.Ticks;
			a.m_lExtraEnergy += ENERGY_GIFT;
			return true;
		}

		void On(Session s, C2M_SendEnergy req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			Account f = m_World.ByInvite(req.pReciverID);
			if (!SendEnergyTo(a, f))
			{
				Note(s, NOTE_ALREADY, "Energy was sent today already.");
				return;
			}
			s.Send(new M2C_SendEnergy() { pReciverID = f.InviteId });
		}

		void On(Session s, C2M_SendEnergys req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			List<string> sent = new List<string>();
			foreach (uint i in a.m_Friends.ToList())
			{
				Account f = m_World.ByInvite(i);
				if (SendEnergyTo(a, f))
					sent.Add(f.InviteId);
			}
			s.Send(new M2C_SendEnergys() { pReciverID = sent.ToArray() });
		}

		void On(Session s, C2M_ReciveEnergy req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			Account f = m_World.ByInvite(req.pSenderID);
			if (!TakeEnergyFrom(a, f))
			{
				Note(s, NOTE_NOT_FOUND, "No energy to take.");
				return;
			}
			s.Send(new M2C_ReciveEnergy() { pSenderID = f.InviteId, NewData = Resources(a) });
		}

		void On(Session s, C2M_ReciveEnergys req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			List<string> got = new List<string>();
			foreach (uint i in a.m_PendingEnergy.Keys.ToList())
			{
				Account f = m_World.ByInvite(i);
				if (TakeEnergyFrom(a, f))
					got.Add(f.InviteId);
			}
			s.Send(new M2C_ReciveEnergys() { pSenderID = got.ToArray(), NewData = Resources(a) });
		}

		DB_RANK_DATA RankData(Account x, int rank, int type, int count)
		{
			return new DB_RANK_DATA() { Rank = rank, InviteID = x.InviteId, Leader = Leader(x), Level = x.m_cLevel, Name = x.m_pName, Type = type, Count = count };
		}

		/// <summary>Mates for a battle: the friends, and the players who are not friends as strangers.</summary>
		void On(Session s, C2M_RequestMate req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			List<Account> strangers = m_World.Others(a).Where(x => !a.m_Friends.Contains(x.m_uInviteID)).ToList();
			s.Send(new M2C_RequestMate()
			{
				Mates = strangers.Select(x => RankData(x, 0, x.m_cType, 0)).ToArray(),
				Friends = Friends(a),
				DelFriends = new string[0],
			});
		}

		void On(Session s, C2M_InputInviteCode req)
		{
			Account a = Me(s);
			if (a != null)
				TakeInviteCode(s, a, req.pInvite);
		}

		/// <summary>Another player's invite code (from the settings or the tutorial's last page), taken once: crystals (free points)
		/// and a note saying so. One's own code, an unknown code or a second code is refused with a note. True when taken.</summary>
		bool TakeInviteCode(Session s, Account a, string code)
		{
			Account inviter = m_World.ByInvite(code);
			if (a.m_uInvitedBy != 0)
				Note(s, NOTE_ALREADY, "An invite code was entered already.");
			else if (inviter == a)
				Note(s, NOTE_REFUSED, "That is your own invite code.");
			else if (inviter == null)
				Note(s, NOTE_NOT_FOUND, "No player has that invite code.");
			else
			{
				a.m_uInvitedBy = inviter.m_uInviteID;
				a.Gain(0, 0, INVITE_AWARD);
				s.Send(Points(a));
				Note(s, NOTE_INVITE_TAKEN, INVITE_AWARD.ToString());
				return true;
			}
			return false;
		}

		// ---- mail

		void On(Session s, C2M_PlayerMail req)
		{
			Account a = Me(s);
			if (a != null)
				s.Send(new M2C_PlayerMail() { playerMailDBData = Mails(a) });
		}

		void On(Session s, C2M_ReadMail req)
		{
			Account a = Me(s);
			if (a == null || !a.m_Mails.ContainsKey(req.UniqID))
				return;
			a.m_ReadMails.Add(req.UniqID);
			s.Send(new M2C_ReadMail() { UniqID = req.UniqID });
		}

		void On(Session s, C2M_LockMail req)
		{
			Account a = Me(s);
			if (a == null || !a.m_Mails.ContainsKey(req.UniqID))
				return;
			if (req.IsLock)
				a.m_LockedMails.Add(req.UniqID);
			else
				a.m_LockedMails.Remove(req.UniqID);
			s.Send(new M2C_LockMail() { UniqID = req.UniqID, IsLock = req.IsLock });
		}

		void On(Session s, C2M_DelMail req)
		{
			Account a = Me(s);
			if (a == null || !a.m_Mails.ContainsKey(req.UniqID))
				return;
			if (a.m_LockedMails.Contains(req.UniqID))
			{
				Note(s, NOTE_REFUSED, "A locked mail cannot be deleted.");
				return;
			}
			a.m_Mails.Remove(req.UniqID);
			s.Send(new M2C_DelMail() { UniqID = req.UniqID });
		}

		void On(Session s, C2M_GetMailItem req)
		{
			Account a = Me(s);
			MailAttachment att;
			if (a == null || !a.m_Mails.ContainsKey(req.lMailID) || !a.m_Attachments.TryGetValue(req.lMailID, out att) || a.m_TakenMails.Contains(req.lMailID))
			{
				Note(s, NOTE_ALREADY, "Nothing to take from this mail.");
				return;
			}
			a.m_TakenMails.Add(req.lMailID);
			a.Gain(att.m_lMoney, 0, att.m_lFreePoint);
			List<DB_ITEM_DATA> items = new List<DB_ITEM_DATA>();
			List<DB_HERO_DATA> heroes = new List<DB_HERO_DATA>();
			if (att.m_uItemID != 0)
			{
				// a new stack: the client adds items it does not hold yet
				DB_ITEM_DATA it = new DB_ITEM_DATA() { ItemID = att.m_uItemID, Num = Math.Max(1, att.m_nItemNum), UniqID = m_World.NewUniq() };
				a.m_Items.Add(it.UniqID, it);
				items.Add(it);
			}
			if (att.m_uHeroID != 0)
				heroes.Add(m_World.AddHero(a, att.m_uHeroID, 1));
			s.Send(new M2C_GetMailItem() { Money = (int)att.m_lMoney, FreePoint = att.m_lFreePoint, Item = items.ToArray(), Hero = heroes.ToArray(), lMailID = req.lMailID });
		}

		void SendMailTo(Session s, Account a, Account to, string title, string content)
		{
			if (to == null || to == a)
			{
				s.Send(new M2C_SendMail() { IsSuccess = false, Msg = "No such player." });
				return;
			}
			if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(content))
			{
				s.Send(new M2C_SendMail() { IsSuccess = false, Msg = "The mail is empty." });
				return;
			}
			M2C_DB_MAIL_DATA m = m_World.NewMail(to, a, title ?? string.Empty, content ?? string.Empty);
			MailState(to, m);
			s.Send(new M2C_SendMail() { IsSuccess = true, Msg = "The mail was sent." });
			foreach (Session o in m_Server.SessionsOf(to))
				o.Send(new M2C_PlayerMail() { playerMailDBData = Mails(to) });
		}

		void On(Session s, C2M_SendMail req)
		{
			Account a = Me(s);
			if (a != null)
				SendMailTo(s, a, m_World.ByInvite(req.ReceiverID), req.Title, req.Content);
		}

		void On(Session s, C2M_SendGuildMemberMail req)
		{
			Account a = Me(s);
			if (a != null)
				SendMailTo(s, a, m_World.ByInvite((uint)req.lMemberID), req.Title, req.Content);
		}
	}
}
