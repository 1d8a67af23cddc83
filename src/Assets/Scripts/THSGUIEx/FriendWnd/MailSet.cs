/*
 * Fills one mail list row and reports clicks on it. SetData handles two kinds of mail. With a
 * non-empty SenderID it shows the leader icon and the sender type sprite. With an empty SenderID
 * it hides the type sprite, hides the icon when Leader is set, and moves the title and sender name
 * to x -300. Both kinds show a relative send time through TimeCal, plus the lock marker and the
 * unread marker. OnClick passes the stored mail and this row to m_ClickFunc.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;


public class MailSet : MonoBehaviour {
	public delegate void Click(M2C_DB_MAIL_DATA Mail, MailSet NowMail);

	public HeroSet		m_HeroIcon;
	public UILabel		m_MailTitle;
	public UILabel		m_SenderName;
	public UILabel		m_SendTime;
	public UISprite		m_SenderType;
	public GameObject	m_MailLock;
    public UISprite     m_New;

	public Click		m_ClickFunc;
	public M2C_DB_MAIL_DATA	m_Mail;

	/// <summary>
	/// Shared by all rows and loaded on the first SetData that finds it null.
	/// </summary>
	private static UIAtlas m_TypeAtlas = null;
	public void SetData(M2C_DB_MAIL_DATA Mail)
	{
		if (Mail != null)
		{
			if (Mail.SenderID != string.Empty)
			{
				m_Mail = Mail;
				if (Mail.Leader != null)
				{
					m_HeroIcon.SetData(Mail.Leader);
				}
				m_MailTitle.text = Mail.Title;
				m_SenderName.text = Mail.Sender;
				if (m_TypeAtlas == null)
				{
					m_TypeAtlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
				}
				m_SenderType.atlas = m_TypeAtlas;
				m_SenderType.spriteName = _HERODATA_.GetHeroType(Mail.SenderType);
				m_SenderType.MakePixelPerfect();
				if (Mail.SendTime != 0)
				{
					// SendTime is read as DateTime ticks; the elapsed span runs from then to the
					// current server time.
					var span = GData.ServerTime - new System.DateTime(Mail.SendTime);
					m_SendTime.text = TimeCal(span.TotalSeconds);
				}
				else
				{
					// A SendTime of zero is shown as 0 seconds, using string 2.
					m_SendTime.text = TimeCal(0);
				}
				if (m_MailLock != null)
				{
					if (Mail.IsLock())
					{
						m_MailLock.SetActive(true);
					}
					else
					{
						m_MailLock.SetActive(false);
					}
				}

                if (m_New != null)
                {
                    // The unread marker shows exactly when the mail has not been read.
                    m_New.gameObject.SetActive(!Mail.IsRead());
                }
			}
			else
			{
				m_Mail = Mail;
				if (Mail.Leader != null)
				{
					m_HeroIcon.gameObject.SetActive(false);
				}
				m_MailTitle.text = Mail.Title;
				m_SenderName.text = Mail.Sender;
				m_MailTitle.transform.localPosition = new Vector3(-300, m_MailTitle.transform.localPosition.y, m_MailTitle.transform.localPosition.z);
				m_SenderName.transform.localPosition = new Vector3(-300, m_SenderName.transform.localPosition.y, m_SenderName.transform.localPosition.z);
				if (m_SenderType != null)
				{
					m_SenderType.gameObject.SetActive(false);
				}
				if (Mail.SendTime != 0)
				{
					var span = GData.ServerTime - new System.DateTime(Mail.SendTime);
					m_SendTime.text = TimeCal(span.TotalSeconds);
				}
				else
				{
					m_SendTime.text = TimeCal(0);
				}
				if (m_MailLock != null)
				{
					if (Mail.IsLock())
					{
						m_MailLock.SetActive(true);
					}
					else
					{
						m_MailLock.SetActive(false);
					}
				}

                if (m_New != null)
                {
                    m_New.gameObject.SetActive(!Mail.IsRead());
                }
			}
		}
	}

	/// <summary>
	/// Thresholds are strict and results are truncated. For example, 90000 s is above 86400, so it
	/// shows 1 with string 5, while exactly 3600 s is not above 3600, so it shows 60 with string 3.
	/// </summary>
	private string TimeCal(double time)
	{
		if (time > 60 * 60 * 24)
		{
			return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(5).pString, ((int)(time / (60 * 60 * 24))).ToString());
		}
		else if (time > 60 * 60)
		{
			return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(4).pString, ((int)(time / (60 * 60))).ToString());
		}
		else if (time > 60)
		{
			return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3).pString, ((int)(time / 60)).ToString());
		}
		else
		{
			return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2).pString, ((int)time).ToString());
		}
	}

	private void OnClick()
	{
		// Nothing happens until both a callback and mail data are set.
		if (m_ClickFunc != null && m_Mail != null)
		{
			m_ClickFunc(m_Mail, this);
		}
	}
}
