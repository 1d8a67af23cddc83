/*
 * Builds a grid of selectable guild icons. Create clears the previous list, copies a loaded
 * template once per icon id, parents each copy under the icon window's list and places it at the
 * next slot, then Init sets its sprite and highlights the current one. Clicking an icon grays the
 * previously selected unit, whitens itself and records its id as a number, so m_CurrentSelect
 * carries the selection across units.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildIconUnit : UIListElementBase<GuildIconUnit>
{
    public UISprite m_Icon;
    public UISprite m_IconBG;

    private uint m_CurrentGuildPic;
    public uint CurrentGuildPic { get { return m_CurrentGuildPic; } }

    /// <summary>
    /// Slot positions, two rows of three spaced 150 apart; the nth kept icon takes entry n.
    /// </summary>
    static Vector3[] m_PositionList = new Vector3[]
    {
        new Vector3(-150f, 135f, 0),
        new Vector3(0, 135f, 0),
        new Vector3(150f, 135f, 0),
        new Vector3(-150f, -10f, 0),
        new Vector3(0, -10f, 0),
        new Vector3(150f, -10f, 0)
    };

    void Start()
    {
        
    }

    void Init(uint uIcon, string pCurrent)
    {
        // Icon ids are zero-padded to four digits to form sprite names, e.g. 7 becomes "0007", so
        // pCurrent must use the same form to match.
        m_Icon.spriteName = uIcon.ToString("D4");
        m_IconBG.color = (uIcon.ToString("D4") == pCurrent) ? Color.white : Color.gray;

        SetListener();
    }

    void SetListener()
    {
        UIEventListener.Get(gameObject).onClick = OnIconClick;
    }

    void OnIconClick(GameObject receivedActive)
    {
        if (m_CurrentSelect != null)
        {
            m_CurrentSelect.m_IconBG.color = Color.gray;
        }
        m_IconBG.color = Color.white;

        m_CurrentSelect = this;
        // Parses the padded sprite name back, so "0007" gives 7.
        m_CurrentGuildPic = System.Convert.ToUInt32(m_Icon.spriteName);
    }

    public static List<GuildIconUnit> Create(uint[] uIconList, string pCurrent)
    {
        CleanUpSelfList();            //先删原来的
        m_SelfList = new List<GuildIconUnit>();

        if (uIconList.Length <= 0)        //如果为0，则直接返回
        {
            return m_SelfList;
        }

        GameObject l_PreObj = ElementCreate("THSGUIEx/FriendWnd/", typeof(GuildIconUnit).Name);

        int l_Index = 0;
        foreach (uint l_uIconData in uIconList)
        {
            GameObject l_NewObj = Instantiate(l_PreObj) as GameObject;

            if (l_NewObj != null)
            {
                GuildIconUnit l_NewGuildIconUnit = l_NewObj.GetComponent<GuildIconUnit>();
                // A copy without the component is destroyed and skipped without taking a slot,
                // since l_Index only advances for kept icons.
                if (l_NewGuildIconUnit == null)
                {
                    Destroy(l_NewObj);
                    continue;
                }
                m_SelfList.Add(l_NewGuildIconUnit);

                l_NewGuildIconUnit.transform.parent = UIBase<GuildIconWnd>.Self.m_UIIconList.transform;
                l_NewGuildIconUnit.transform.localPosition = m_PositionList[l_Index];
                l_NewObj.SetActive(true);

                l_NewGuildIconUnit.Init(l_uIconData, pCurrent);

                ++l_Index;
            }
        }

        // The template is only a source for copies and is destroyed once all are made.
        Destroy(l_PreObj);
        return m_SelfList;
    }
    static void CleanUpSelfList()
    {
        if (m_SelfList == null)
        {
            return;
        }
        m_SelfList.Clear();
    }
}
