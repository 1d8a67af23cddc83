/*
 * Fills the friend detail panel from one friend record and forwards its button presses to
 * callbacks that the owner assigns. SetData writes the name, id and leader hero. It also switches
 * the delete, send and receive controls between active and grayed, based on the record's lock
 * state and its energy checks against server time. Each button method does nothing when its
 * callback is unassigned, and most also skip when no friend has been set. A single gray material
 * is created lazily, shared by both energy backgrounds and destroyed in OnDestroy.
 */
using UnityEngine;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
public class FriendMessageControll : MonoBehaviour 
{
    #region 好友资料介面物件
    public HeroMsgControl m_HeroMsgControl = null;
    public UILabel m_FriendName = null;
    public UILabel m_FriendID = null;
    public GameObject m_DelectBtn = null;
    public UILabel m_DelectLabel = null;
    public UISprite m_SendBG = null;
    public UISprite m_GetBG = null;
    public BoxCollider m_SendBox = null;
    public BoxCollider m_GetBox = null;
    public UILabel m_SendLabel = null;
    public UILabel m_GetLabel = null;
    #endregion

    /// <summary>
    /// 打开档案
    /// </summary>
    public delegate void MsgDetail(DB_HERO_DATA Hero);
    public MsgDetail m_Detail = null;
    /// <summary>
    /// 锁住好友
    /// </summary>
    public delegate void MsgFriendLock(M2C_DB_FRIEND_DATA Friend, bool IsLock);
    public MsgFriendLock m_Lock = null;
    /// <summary>
    /// 关闭介面
    /// </summary>
    public delegate void MsgClose();
    public MsgClose m_Close = null;
    /// <summary>
    /// 删除好友
    /// </summary>
    public delegate void FriendDelect(M2C_DB_FRIEND_DATA Friend);
    public FriendDelect m_FriendDelect = null;
    /// <summary>
    /// 送出体力
    /// </summary>
    public delegate void Send(string FriendID);
    public Send m_SendEnergy = null;
    /// <summary>
    /// 接收体力
    /// </summary>
    public delegate void Recive(string FriendID);
    public Recive m_ReciveEnergy = null;

    /// <summary>
    /// The last record given to SetData; every button acts on it.
    /// </summary>
    private M2C_DB_FRIEND_DATA m_Friend = null;

    /// <summary>
    /// Copy of the first grayed background's material with the gray shader applied, reused for both
    /// buttons.
    /// </summary>
    private Material m_GrayMat = null;

    public void SetData(M2C_DB_FRIEND_DATA Friend)
    {
        // A null record is ignored, so the panel keeps showing the previous friend.
        if (Friend != null)
        {
            m_Friend = Friend;
            m_FriendName.text = Friend.pFriendName;
            m_FriendID.text = "ID:" + Friend.pFriendID;
            if (Friend.Leader != null)
            {
                m_HeroMsgControl.SetData(Friend.Leader);
            }
            // A locked friend gets the locked label text and a hidden delete button.
            if (m_DelectLabel != null)
            {
                if (Friend.IsLock())
                {
                    m_DelectLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(422).pString;
                    m_DelectBtn.SetActive(false);
                }
                else
                {
                    m_DelectLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(417).pString;
                    m_DelectBtn.SetActive(true);
                }
            }
            if (m_SendBG != null && m_SendBox != null)
            {
                // When the send check is true for the current server ticks, the button is grayed
                // and its collider disabled so it cannot be pressed.
                if (Friend.IsSendEnergy(GData.ServerTime.Ticks))
                {
                    if (m_GrayMat == null)
                    {
                        // Created once, from whichever background grays first, then reused.
                        m_GrayMat = new Material(m_SendBG.material);
                        m_GrayMat.shader = Shader.Find("FY/GuiGray");
                    }
                    m_SendBG.material = m_GrayMat;
                    m_SendBox.enabled = false;
                    m_SendLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(261).pString;
                }
                else
                {
                    // Restores the atlas material to undo an earlier graying.
                    m_SendBG.material = m_SendBG.atlas.spriteMaterial;
                    m_SendBox.enabled = true;
                    m_SendLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(259).pString;
                }
            }
            if (m_GetBG != null && m_GetBox != null)
            {
                // The result is an int. Zero or below grays the button, and 0 and negative values
                // pick different string-table labels; a positive value enables receiving.
                int _FriendRecive = Friend.IsGetEnergy(GData.ServerTime.Ticks);
                if (_FriendRecive <= 0)
                {
                    if (m_GrayMat == null)
                    {
                        m_GrayMat = new Material(m_GetBG.material);
                        m_GrayMat.shader = Shader.Find("FY/GuiGray");
                    }
                    m_GetBG.material = m_GrayMat;
                    m_GetBox.enabled = false;
                    m_GetLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(_FriendRecive == 0 ? 263u : 262u).pString;
                }
                else 
                {
                    m_GetBG.material = m_GetBG.atlas.spriteMaterial;
                    m_GetBox.enabled = true;
                    m_GetLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(260).pString;
                }
            }
        }
    }

    #region 按鈕點擊
    /// <summary>
    /// Button 關閉好友資料介面
    /// </summary>
    private void Close()
    {
        if (m_Close != null)
        {
            m_Close();
        }
    }

    /// <summary>
    /// Button 刪除好友
    /// </summary>
    private void Delect()
    {
        if (m_FriendDelect != null)
        {
            if (m_Friend != null)
            {
                m_FriendDelect(m_Friend);
            }
        }
    }

    /// <summary>
    /// Button 打開檔案
    /// </summary>
    private void Detail()
    {
        if (m_Detail != null)
        {
            if (m_Friend != null)
            {
                if (m_Friend.Leader != null)
                {
                    m_Detail(m_Friend.Leader);
                }
            }
        }
    }

    /// <summary>
    /// Button 鎖住好友
    /// </summary>
    private void Lock()
    {
        // Requests the opposite of the friend's current lock state.
        if (m_Lock != null)
        {
            m_Lock(m_Friend, !m_Friend.IsLock());
        }
    }

    /// <summary>
    /// Button 體力Send
    /// </summary>
    private void SendEnergy()
    {
        if (m_SendEnergy != null)
        {
            if (m_Friend != null)
            {
                m_SendEnergy(m_Friend.pFriendID);
            }
        }
    }

    /// <summary>
    /// Button 體力Get
    /// </summary>
    private void GetEnergy()
    {
        if (m_ReciveEnergy != null)
        {
            if (m_Friend != null)
            {
                m_ReciveEnergy(m_Friend.pFriendID);
            }
        }
    }
    #endregion

    /// <summary>
    /// Destroys the material created at runtime; the atlas materials are not touched.
    /// </summary>
    void OnDestroy()
    {
        if (m_GrayMat != null)
        {
            Destroy(m_GrayMat);
        }
    }
}
