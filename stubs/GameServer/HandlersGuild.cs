// Game server stand-in: the guild, its members, messages, contribution, shop and bosses.
using System;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Handlers
	{
		// DB_GUILDMEMBER_DATA.cType as the client reads it (EnumGuildUserRole): 4 leader, 3 advisor, 2 manager, 1 member; 0 applied, 5 in no guild.
		const byte GUILD_MASTER = 4, GUILD_VICE = 3, GUILD_MANAGER = 2, GUILD_MEMBER = 1, GUILD_APPLIED = 0, GUILD_NONE = 5;
		const int MAX_MANAGERS = 3;
		// Per account: the last money contribution (ticks), its count that day, the last point contribution, its count.
		readonly Dictionary<uint, long[]> m_Contributions = new Dictionary<uint, long[]>();

		/// <summary>The member with the day's contribution counts (DB_GUILD_SHOP_DATA.GetLeftTime reads them).</summary>
		DB_GUILDMEMBER_DATA Self(Account a, long guildID)
		{
			DB_GUILDMEMBER_DATA m = MemberData(a, guildID);
			long[] c;
			if (m_Contributions.TryGetValue(a.m_uInviteID, out c))
			{
				m.lContributionDateTime = c[0]; m.cContributionTimes = (byte)c[1];
				m.lContributionPointTime = c[2]; m.cPointContributionTimes = (byte)c[3];
			}
			return m;
		}

		Guild MyGuild(Account a)
		{
			Guild g;
			return a != null && a.m_lGuildID != 0 && m_World.m_Guilds.TryGetValue(a.m_lGuildID, out g) ? g : null;
		}

		DB_GUILDMEMBER_DATA[] Members(Guild g)
		{
			return g == null ? new DB_GUILDMEMBER_DATA[0] : g.m_Members.Select(i => m_World.ByInvite(i)).Where(x => x != null).Select(x => MemberData(x, g.m_lID)).ToArray();
		}

		DB_GUILDMEMBER_DATA[] Applicants(Guild g)
		{
			return g == null ? new DB_GUILDMEMBER_DATA[0] : g.m_Applicants.Select(i => m_World.ByInvite(i)).Where(x => x != null).Select(x => MemberData(x, g.m_lID)).ToArray();
		}

		void Join(Guild g, Account x, byte type)
		{
			g.m_Applicants.Remove(x.m_uInviteID);
			foreach (Guild o in m_World.m_Guilds.Values)
				o.m_Applicants.Remove(x.m_uInviteID);
			x.m_GuildApplies.Clear();
			if (!g.m_Members.Contains(x.m_uInviteID))
				g.m_Members.Add(x.m_uInviteID);
			x.m_lGuildID = g.m_lID;
			x.m_cGuildType = type;
			x.m_lGuildJoinTime = DateTime.Now.Ticks;
			x.m_lContribution = 0;
		}

		void Leave(Guild g, Account x)
		{
			g.m_Members.Remove(x.m_uInviteID);
			x.m_lGuildID = 0;
			x.m_cGuildType = 0;
			x.m_pGuildTitle = string.Empty;
		}

		void On(Session s, C2M_IsGuildMember req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			Guild g = MyGuild(a);
			DB_GUILD_DATA[] list = g != null ? new DB_GUILD_DATA[] { GuildData(g) } : m_World.m_Guilds.Values.Select(GuildData).ToArray();
			DB_GUILDMEMBER_DATA me = Self(a, g != null ? g.m_lID : a.m_GuildApplies.FirstOrDefault());
			if (g == null)
				me.cType = a.m_GuildApplies.Count > 0 ? GUILD_APPLIED : GUILD_NONE;
			s.Send(new M2C_IsGuildMember() { Member = me, guildList = list });
		}

		void On(Session s, C2M_FindGuild req)
		{
			Guild g = m_World.m_Guilds.Values.FirstOrDefault(x => !string.IsNullOrEmpty(req.pName) && x.m_pName.IndexOf(req.pName, StringComparison.OrdinalIgnoreCase) >= 0);
			s.Send(new M2C_FindGuild() { bIsFind = g != null, Guild = GuildData(g) });
		}

		void On(Session s, C2M_CreateGuild req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			long cost = Price((uint)TELRELIN.GameData.PriceEnum.FreeCoin, "Money", 10000);	// what GuildNewControll takes off
			if (string.IsNullOrEmpty(req.pGuildName) || MyGuild(a) != null || m_World.m_Guilds.Values.Any(x => x.m_pName == req.pGuildName))
			{
				s.Send(new M2C_CreateGuild() { cResult = 1, Guild = new DB_GUILD_DATA() });
				return;
			}
			if (a.m_lMoney < cost)
			{
				s.Send(new M2C_CreateGuild() { cResult = 2, Guild = new DB_GUILD_DATA() });
				return;
			}
			a.m_lMoney -= cost;
			Guild g = new Guild() { m_lID = m_World.NewUniq(), m_pName = req.pGuildName, m_pIntroduction = req.pGuildIntroduction ?? string.Empty, m_uPic = req.uGuildPic };
			m_World.m_Guilds.Add(g.m_lID, g);
			Join(g, a, GUILD_MASTER);
			s.Send(new M2C_CreateGuild() { cResult = 0, Guild = GuildData(g) });
			s.Send(Resources(a));
		}

		void On(Session s, C2M_GuildApply req)
		{
			Account a = Me(s);
			Guild g;
			if (a == null)
				return;
			if (!m_World.m_Guilds.TryGetValue(req.lGuildID, out g))
				s.Send(new M2C_GuildApply() { cResult = 1, member = MemberData(a, 0) });
			else if (MyGuild(a) != null)
				s.Send(new M2C_GuildApply() { cResult = 2, member = MemberData(a, 0) });
			else if (g.m_Applicants.Contains(a.m_uInviteID))
				s.Send(new M2C_GuildApply() { cResult = 3, member = MemberData(a, g.m_lID) });
			else
			{
				g.m_Applicants.Add(a.m_uInviteID);
				a.m_GuildApplies.Add(g.m_lID);
				s.Send(new M2C_GuildApply() { cResult = 0, member = MemberData(a, g.m_lID) });
			}
		}

		/// <summary>Managers and up adopt and reject applications (ApplySet).</summary>
		bool Leads(Account a)
		{
			return a.m_lGuildID != 0 && a.m_cGuildType >= GUILD_MANAGER && a.m_cGuildType <= GUILD_MASTER;
		}

		void On(Session s, C2M_AdoptGuildApply req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			Account x = m_World.ByInvite((uint)req.lMemberID);
			if (g == null || !Leads(a) || x == null || !g.m_Applicants.Contains(x.m_uInviteID) || MyGuild(x) != null)
			{
				s.Send(new M2C_AdoptGuildApply() { cResult = 1, memberList = Applicants(g), guild = GuildData(g) });
				return;
			}
			Join(g, x, GUILD_MEMBER);
			s.Send(new M2C_AdoptGuildApply() { cResult = 0, memberList = Applicants(g), guild = GuildData(g) });
		}

		void On(Session s, C2M_RejectGuildApply req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			Account x = m_World.ByInvite((uint)req.lMemberID);
			if (g == null || !Leads(a) || x == null || !g.m_Applicants.Remove(x.m_uInviteID))
			{
				s.Send(new M2C_RejectGuildApply() { cResult = 1, waitApplyList = Applicants(g), guild = GuildData(g) });
				return;
			}
			x.m_GuildApplies.Remove(g.m_lID);
			s.Send(new M2C_RejectGuildApply() { cResult = 0, waitApplyList = Applicants(g), guild = GuildData(g) });
		}

		void On(Session s, C2M_GetMember req)
		{
			Account a = Me(s);
			Guild g;
			if (a == null || !m_World.m_Guilds.TryGetValue(req.lGuildID != 0 ? req.lGuildID : a.m_lGuildID, out g))
				return;
			s.Send(new M2C_GetMember() { applyList = g.m_lID == a.m_lGuildID && Leads(a) ? Applicants(g) : new DB_GUILDMEMBER_DATA[0], MemberList = Members(g) });
		}

		void On(Session s, C2M_GetApply req)
		{
			Account a = Me(s);
			Guild g;
			if (a == null || !m_World.m_Guilds.TryGetValue(req.lGuildID != 0 ? req.lGuildID : a.m_lGuildID, out g))
				return;
			s.Send(new M2C_GetApply() { Applys = Applicants(g) });
		}

		void On(Session s, C2M_EditGuild req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null || a.m_cGuildType < GUILD_VICE || req.Guild == null || string.IsNullOrEmpty(req.Guild.pName))
			{
				s.Send(new M2C_EditGuild() { cResult = 1 });
				return;
			}
			if (m_World.m_Guilds.Values.Any(x => x != g && x.m_pName == req.Guild.pName))
			{
				s.Send(new M2C_EditGuild() { cResult = 2 });
				return;
			}
			g.m_pName = req.Guild.pName;
			g.m_pIntroduction = req.Guild.pIntroduction ?? string.Empty;
			g.m_uPic = req.Guild.uPic;
			s.Send(new M2C_EditGuild() { cResult = 0 });
		}

		void On(Session s, C2M_EditGuildMember req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			Account x = req.member == null ? null : m_World.ByInvite((uint)req.member.lUniqueID);
			if (g == null || x == null || x.m_lGuildID != g.m_lID || (x != a && !Leads(a)))
			{
				s.Send(new M2C_EditGuildMember() { cResult = 1, member = req.member ?? new DB_GUILDMEMBER_DATA() });
				return;
			}
			x.m_pGuildTitle = req.member.pTitle ?? string.Empty;
			s.Send(new M2C_EditGuildMember() { cResult = 0, member = MemberData(x, g.m_lID) });
		}

		/// <summary>Only the leader sets competence: cType 4 hands the leadership over (the old leader becomes advisor), 3 advisor, 2 manager (at most 3),
		/// 1 member; asking for the rank the member already has takes it back (member).</summary>
		void On(Session s, C2M_EditGuildCompetence req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			Account x = m_World.ByInvite((uint)req.lTargetID);
			byte result = 0;
			if (g == null || a.m_cGuildType != GUILD_MASTER)
				result = (byte)EnumGuildResult.grNoAccess;
			else if (x == null || x == a || x.m_lGuildID != g.m_lID)
				result = (byte)EnumGuildResult.grNotExist;
			else if (req.cType < GUILD_MEMBER || req.cType > GUILD_MASTER)
				result = (byte)EnumGuildResult.grNotExistRole;
			else if (req.cType == GUILD_MANAGER && x.m_cGuildType != GUILD_MANAGER && g.m_Members.Count(i => m_World.ByInvite(i) != null && m_World.ByInvite(i).m_cGuildType == GUILD_MANAGER) >= MAX_MANAGERS)
				result = (byte)EnumGuildResult.grInvalidTitle;
			if (result == 0)
			{
				if (req.cType == GUILD_MASTER)
					a.m_cGuildType = GUILD_VICE;
				x.m_cGuildType = x.m_cGuildType == req.cType && req.cType != GUILD_MASTER ? GUILD_MEMBER : req.cType;
			}
			s.Send(new M2C_EditGuildCometence() { cResult = result, guild = GuildData(g), memberList = Members(g) });
		}

		void On(Session s, C2M_KickMember req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			Account x = m_World.ByInvite((uint)req.lMemberID);
			byte result = g == null ? (byte)EnumOptResult_Guild_KICKMEMBER.grkNotExistGuild : x == null || x == a || x.m_lGuildID != g.m_lID ? (byte)EnumOptResult_Guild_KICKMEMBER.grkNotExist
				: a.m_cGuildType < GUILD_VICE || x.m_cGuildType >= a.m_cGuildType ? (byte)EnumOptResult_Guild_KICKMEMBER.grkNoAccess : (byte)0;
			if (result != 0)
			{
				s.Send(new M2C_KickMember() { cResult = result, guild = GuildData(g), memberList = Members(g) });
				return;
			}
			Leave(g, x);
			s.Send(new M2C_KickMember() { cResult = 0, guild = GuildData(g), memberList = Members(g) });
		}

		void On(Session s, C2M_LeaveGuild req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null || (a.m_cGuildType == GUILD_MASTER && g.m_Members.Count > 1))
			{
				s.Send(new M2C_LeaveGuild() { cResult = 1 });
				return;
			}
			Leave(g, a);
			if (g.m_Members.Count == 0)
				m_World.m_Guilds.Remove(g.m_lID);
			s.Send(new M2C_LeaveGuild() { cResult = 0 });
		}

		void On(Session s, C2M_DismissGuild req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null || a.m_cGuildType != GUILD_MASTER)
			{
				s.Send(new M2C_DismissGuild() { uDismissGuildCase = 1 });
				return;
			}
			foreach (uint i in g.m_Members.ToList())
			{
				Account x = m_World.ByInvite(i);
				if (x != null)
					Leave(g, x);
			}
			m_World.m_Guilds.Remove(g.m_lID);
			s.Send(new M2C_DismissGuild() { uDismissGuildCase = 0 });
		}

		/// <summary>Worshipping a member of a higher level (MemberWnd's rules): at most 3 a day; the worshipper gets the incense item (price 1012's
		/// first parameter), the member one contribution.</summary>
		void On(Session s, C2M_WorshipMember req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			Account x = m_World.ByInvite((uint)req.lMemberID);
			if (g == null || x == null || x == a || x.m_lGuildID != g.m_lID)
				return;
			int count = new DateTime(a.m_lWorshipTime).Date == DateTime.Today ? a.m_cWorshipCount : 0;
			if (count >= 3 || x.m_cLevel <= a.m_cLevel)
			{
				Note(s, NOTE_REFUSED, count >= 3 ? "No more worships today." : "Only a member of a higher level can be worshipped.");
				return;
			}
			a.m_cWorshipCount = (byte)(count + 1);
			a.m_lWorshipTime = DateTime.Now.Ticks;
			x.m_lContribution += 1;
			DB_ITEM_DATA item = m_World.AddItem(a, (uint)PriceParam(1012, 0, 6), 1);
			s.Send(new M2C_WorshipMember() { itemList = new DB_ITEM_DATA[] { item }, guild = GuildData(g), memberList = Members(g) });
		}

		M2C_DB_GUILDMSG_DATA[] GuildMessages(Guild g, long post)
		{
			return g.m_Messages.Where(m => m.lPostID == post).OrderByDescending(m => m.lPostTime).ToArray();
		}

		void On(Session s, C2M_GetGuildMsg req)
		{
			Account a = Me(s);
			Guild g;
			if (a == null || !m_World.m_Guilds.TryGetValue(req.lGuildID != 0 ? req.lGuildID : a.m_lGuildID, out g))
			{
				s.Send(new M2C_GetGuildMsg() { cResult = 1 });
				return;
			}
			s.Send(new M2C_GetGuildMsg() { cResult = 0, GuildMsgs = GuildMessages(g, 0), memberList = Members(g) });
		}

		void On(Session s, C2M_GetPostGuildMsg req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null)
				return;
			s.Send(new M2C_GetPostGuildMsg() { GuildMsgAll = GuildMessages(g, req.lPostID) });
		}

		/// <summary>A message (lPostID 0) or a reply to message lPostID.</summary>
		void On(Session s, C2M_PostGuildMsg req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null || (req.lGuildID != 0 && req.lGuildID != g.m_lID))
			{
				s.Send(new M2C_PostGuildMsg() { cResult = 1 });
				return;
			}
			if (string.IsNullOrEmpty(req.pContent) && string.IsNullOrEmpty(req.pTitle))
			{
				s.Send(new M2C_PostGuildMsg() { cResult = 2 });
				return;
			}
			g.m_Messages.Add(new M2C_DB_GUILDMSG_DATA() { lUniqueID = m_World.NewUniq(), lGuildID = g.m_lID, lPostID = req.lPostID, pPostName = a.m_pName, pPostTitle = req.pTitle ?? string.Empty, pPostContent = req.pContent ?? string.Empty, lPostTime = DateTime.Now.Ticks });
			s.Send(new M2C_PostGuildMsg() { cResult = 0, GuildMsgAll = GuildMessages(g, req.lPostID), memberList = Members(g) });
		}

		bool DeleteMessage(Account a, Guild g, long uniq)
		{
			M2C_DB_GUILDMSG_DATA m = g.m_Messages.FirstOrDefault(x => x.lUniqueID == uniq);
			if (m == null || (m.pPostName != a.m_pName && a.m_cGuildType < GUILD_VICE))
				return false;
			g.m_Messages.RemoveAll(x => x == m || x.lPostID == m.lUniqueID);
			return true;
		}

		void On(Session s, C2M_DeleteGuildMsg req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null || !DeleteMessage(a, g, req.lUniqID))
			{
				s.Send(new M2C_DeleteGuildMsg() { cResult = 1 });
				return;
			}
			s.Send(new M2C_DeleteGuildMsg() { cResult = 0, memberList = Members(g), GuildMsgAll = GuildMessages(g, 0) });
		}

		void On(Session s, C2M_DeletePostGuildMsg req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null || !DeleteMessage(a, g, req.lUniqID))
			{
				s.Send(new M2C_DeletePostGuildMsg() { cResult = 1 });
				return;
			}
			s.Send(new M2C_DeletePostGuildMsg() { cResult = 0, GuildMsgAll = GuildMessages(g, req.lPostID) });
		}

		/// <summary>Contribution with money (cType 0) or crystals (1): costs and guild points by DB_GUILD_SHOP_DATA's rules, rising with the day's count.</summary>
		void On(Session s, C2M_GuildContribution req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			if (g == null)
			{
				s.Send(new M2C_GuildContribution() { cResult = 1 });
				return;
			}
			long[] c;
			if (!m_Contributions.TryGetValue(a.m_uInviteID, out c))
				m_Contributions[a.m_uInviteID] = c = new long[4];
			int k = req.cType == 0 ? 0 : 2;
			long n = new DateTime(c[k]).Date == DateTime.Today ? c[k + 1] + 1 : 1;	// the day's n-th contribution of this kind
			if (n > DB_GUILD_SHOP_DATA.MAX_CONTRIBUTIONS)
			{
				s.Send(new M2C_GuildContribution() { cResult = 4 });
				return;
			}
			long money = 0, point = 0, add, contribution;
			if (req.cType == 0)
			{
				money = DB_GUILD_SHOP_DATA.GetSpendMoney(n);
				add = DB_GUILD_SHOP_DATA.GetReturnGuildPointByMoney(n);
				contribution = DB_GUILD_SHOP_DATA.GetReturnContributionByMoney(n);
				if (a.m_lMoney < money)
				{
					s.Send(new M2C_GuildContribution() { cResult = 2 });
					return;
				}
				a.m_lMoney -= money;
			}
			else
			{
				point = DB_GUILD_SHOP_DATA.GetSpendPoint(n);
				add = DB_GUILD_SHOP_DATA.GetReturnGuildPointByPoint(n);
				contribution = DB_GUILD_SHOP_DATA.GetReturnContributionByPoint(n);
				if (!SpendPoints(a, point))
				{
					s.Send(new M2C_GuildContribution() { cResult = 3 });
					return;
				}
			}
			c[k] = DateTime.Now.Ticks;
			c[k + 1] = n;
			a.m_lGuildPoint += add;
			a.m_lContribution += contribution;
			g.m_uContribution += (uint)contribution;
			g.m_lExp += contribution;
			g.m_lActivity += contribution;
			s.Send(new M2C_GuildContribution() { cResult = 0, Guild = GuildData(g), Member = Self(a, g.m_lID), lDecPoint = point, lDecMoney = money, lAddGuildPoint = add });
			s.Send(Resources(a));
			s.Send(Points(a));
		}

		void On(Session s, C2M_GetGuildShop req)
		{
			s.Send(new M2C_GetGuildShop() { guildShopList = m_World.m_GuildShop.ToArray(), lNextTime = DateTime.Today.AddDays(1).Ticks });
		}

		void On(Session s, C2M_BuyGuildShop req)
		{
			Account a = Me(s);
			DB_GUILD_SHOP_DATA shop = m_World.m_GuildShop.FirstOrDefault(x => x.lUID == req.lGuildShopID);
			if (a == null || shop == null || MyGuild(a) == null)
				return;
			if (a.m_lGuildPoint < shop.uNeedGuildPoint)
			{
				Note(s, NOTE_NOT_ENOUGH_MONEY, "Not enough guild points.");
				return;
			}
			a.m_lGuildPoint -= shop.uNeedGuildPoint;
			DB_ITEM_DATA it = m_World.AddItem(a, shop.uItemID, 1);
			s.Send(new M2C_BuyGuildShop() { guildShopData = shop, itemList = new DB_ITEM_DATA[] { it }, heroList = new DB_HERO_DATA[0] });
			s.Send(Resources(a));	// after the reply, from which the client takes the cost off itself
		}

		void On(Session s, C2M_RequestGuildBossList req)
		{
			Account a = Me(s);
			Guild g;
			if (a == null || !m_World.m_Guilds.TryGetValue(req.lGUID != 0 ? req.lGUID : a.m_lGuildID, out g))
				return;
			s.Send(new M2C_RequestGuildBossList() { guildBossList = g.m_Bosses.ToArray() });
		}

		/// <summary>The account's record of a guild boss after a fight that did `damage`: the score adds up, the day's fights count,
		/// and the place is among those who fought that boss (its guild's members).</summary>
		DB_GUILDBOSS_RECORD_DATA FightGuildBoss(Account a, long boss, long damage)
		{
			DB_GUILDBOSS_RECORD_DATA r;
			if (!a.m_GuildBossRecords.TryGetValue(boss, out r))
				a.m_GuildBossRecords.Add(boss, r = new DB_GUILDBOSS_RECORD_DATA() { lGuildBossID = boss, lUniqeID = boss });
			if (new DateTime(r.UpdateTime).Date != DateTime.Today)
				r.Times = 0;
			r.Times++;
			r.UpdateTime = DateTime.Now.Ticks;
			r.Score += (int)damage;
			List<DB_GUILDBOSS_RECORD_DATA> all = m_World.m_Accounts.Values.Where(x => x.m_GuildBossRecords.ContainsKey(boss)).Select(x => x.m_GuildBossRecords[boss]).ToList();
			r.Rank = all.Count(o => o.Score > r.Score) + 1;
			r.Percent = (uint)(r.Rank * 100 / all.Count);
			r.LastScore = r.Score;
			r.LastRank = (uint)r.Rank;
			r.LastPercent = (int)r.Percent;
			return r;
		}

		/// <summary>A manager or up opens a boss of the guild boss map (group 6000) that is not open yet, for its nNeedGuildActivity of the guild's activity.</summary>
		void On(Session s, C2M_RequestOpenGuildBoss req)
		{
			Account a = Me(s);
			Guild g = MyGuild(a);
			Dictionary<string, string> point = m_World.m_Settings.Row("_POINTDATA_", req.uXml);
			long cost = point == null ? 0 : Settings.Get(point, "nNeedGuildActivity");
			if (g == null || !Leads(a) || point == null || Settings.Get(point, "uGroup") != 6000 || g.m_Bosses.Any(b => b.uXmlID == req.uXml))
			{
				Note(s, NOTE_REFUSED, "The guild boss cannot be opened.");
				return;
			}
			if (g.m_lActivity < cost)
			{
				Note(s, NOTE_REFUSED, "The guild has not enough activity.");
				return;
			}
			g.m_lActivity -= cost;
			g.m_Bosses.Add(new DB_GUILDBOSS_DATA() { uXmlID = req.uXml, lUniqeID = m_World.NewUniq() });
			s.Send(new M2C_RequestOpenGuildBoss() { guild = GuildData(g), guildBossList = g.m_Bosses.ToArray() });
		}
	}
}
