/*
 * Shows a countdown to the time m_Till derived from the daily diary award entries and the player's
 * award records. Awake computes m_Till, Start shows the label only if a time was found, and Update
 * redraws the countdown each frame and reruns both when the server date changes.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;

public class DiaryGift : MonoBehaviour {

	public UILabel m_Text;

	protected System.DateTime m_Today = System.DateTime.MinValue;
	protected System.DateTime m_Till = System.DateTime.MinValue;

	protected void Awake()
	{
		{
			int loop = 0;
			// Walks the award table by index until GetByIndex returns null; if several entries
			// qualify, the last one scanned sets m_Till.
			for(;;loop++)
			{
				_AWARDDATA_ data = _AWARDDATA_.GetByIndex(loop);
				if(data == null)
					break;
				if(data.FinType != _AWARDDATA_.AwardFinType.DiaryAward)
					continue;
				M2C_DB_AWARD_DATA check;
				if(GData.PlayerParams.m_Awards.TryGetValue(data.id,out check))
				{
					// An award already finished on the server's current date is skipped.
					if(new System.DateTime(check.lFinishTime).Date == GData.ServerTime.Date)
						continue;
				}
				M2C_DB_AWARD_DATA before = null;
				// An entry with a prerequisite counts only if that prerequisite has a record
				// finished today, so before is set when read below.
				if(data.Before != 0 && !GData.PlayerParams.m_Awards.TryGetValue(data.Before,out before))
					continue;
				if(data.Before != 0)
				{
					if(new System.DateTime(before.lFinishTime).Date != GData.ServerTime.Date)
						continue;
				}
				if(data.Before == 0)
					m_Till = GData.PlayerParams.m_LoginToday.AddMinutes(data.Finterm);
				else
					m_Till = new System.DateTime(before.lFinishTime).AddMinutes(data.Finterm);
			}
		}

		m_Today = GData.ServerTime.Date;
	}
	// Use this for initialization
	protected void Start () {
		m_Text.gameObject.SetActive(m_Till != System.DateTime.MinValue);
	}
	
	// Update is called once per frame
	protected void Update () {
		if(GData.ServerTime.Date != m_Today)
		{
			GData.PlayerParams.m_LoginToday = GData.ServerTime.Date;
			GData.PlayerParams.CalAward();
			// Clearing m_Till first means a new day with no qualifying entry hides the label.
			m_Till = System.DateTime.MinValue;
			Awake();
			Start();
		}
		int seconds = (int)(m_Till - GData.ServerTime).TotalSeconds;
		if(seconds < 0)
			m_Text.text = _GAMEDATA_<uint,_STRINGDATA_>.GetData(1570).pString;
		else
			m_Text.text = string.Format("{0:00}:{1:00}",(seconds + 1) / 60,(seconds + 1) % 60);
	}
}
