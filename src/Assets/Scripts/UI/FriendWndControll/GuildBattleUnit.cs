/*
 * Builds the two entries of a guild battle list and handles their clicks. Create destroys entries
 * left from an earlier call, loads the element prefab, and makes two copies under the battle
 * window's list grid. It names the copies, gives them ListType values 2 and 3 by index, and
 * repositions the grid. Init sets each entry's title and click handler from its type. One handler
 * leaves the battle window with its type's name, and the other opens a common ask dialog.
 */
using System.Collections.Generic;
using TELRELIN.GameData;
using UnityEngine;

public class GuildBattleUnit : UIListElementBase<GuildBattleUnit>
{
    #region Data

    public UILabel m_Title;

    /// <summary>
    /// Set by Init; GetTitle and SetListener both read it.
    /// </summary>
    private GuildBattleWnd.ListType m_CurrentType;
        
    #endregion
    #region Method
    private void Start()
    {

    }

    /// <summary>
    /// The type is stored first because GetTitle and SetListener read it.
    /// </summary>
    private void Init(GuildBattleWnd.ListType type)
    {
        m_CurrentType = type;
        m_Title.text = GetTitle();
        SetListener();
    }

    /// <summary>
    /// Any other type yields an empty title.
    /// </summary>
    private string GetTitle()
    {
        switch (m_CurrentType)
        {
            case GuildBattleWnd.ListType.GuildOpenBattle:
                return _GAMEDATA_<uint, _STRINGDATA_>.GetData(3052).pString;

            case GuildBattleWnd.ListType.GuildWorldBattle:
                return _GAMEDATA_<uint, _STRINGDATA_>.GetData(3053).pString;

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Assignment replaces any earlier onClick on this object; any other type leaves the handler
    /// unchanged.
    /// </summary>
    private void SetListener()
    {
        switch (m_CurrentType)
        {
            case GuildBattleWnd.ListType.GuildOpenBattle:
                UIEventListener.Get(gameObject).onClick = OnGuildOpenBattlBtnClick;
                break;

            case GuildBattleWnd.ListType.GuildWorldBattle:
                UIEventListener.Get(gameObject).onClick = OnGuildWorldBattleBtnClick;
                break;

            default:
                break;
        }
    }

    private void OnGuildOpenBattlBtnClick(GameObject receivedActive)
    {
        // Passes the enum name as the target string to Leave.
        UIBaseAnime<GuildBattleWnd>.Self.Leave(GuildBattleWnd.ListType.GuildOpenBattle.ToString());
    }

    private void OnGuildWorldBattleBtnClick(GameObject receivedActive)
    {
        // Opens the dialog with an empty title and null for both remaining arguments.
        CommonAskWnd.CreateCommonAskWnd(string.Empty,
                                        _GAMEDATA_<uint, _STRINGDATA_>.GetData(3025).pString,
                                        null,
                                        null);
    }

    #endregion
    #region Operation
    /// <summary>
    /// Returns the shared m_SelfList, which is created empty when it is null; this method adds
    /// nothing to it.
    /// </summary>
    public static List<GuildBattleUnit> Create()
    {
        CleanUpList();

        if (UIListElementBase<GuildBattleUnit>.m_SelfList == null)
        {
            UIListElementBase<GuildBattleUnit>.m_SelfList = new List<GuildBattleUnit>();
        }

        GameObject pResource = ElementCreate("THSGUIEx/FriendWnd/",
                                             typeof(GuildBattleUnit).Name);

        if (pResource != null)
        {
            // Makes exactly two copies. A copy without a GuildBattleUnit component is destroyed
            // and skipped.
            for (int i = 0; i < 2; i++)
            {
                GameObject pObject = GameObject.Instantiate(pResource) as GameObject;
                if (pObject != null)
                {
                    var handle = pObject.GetComponent<GuildBattleUnit>();
                    if (handle == null)
                    {
                        GameObject.Destroy(pObject);
                    }
                    else
                    {
                        pObject.SetActive(true);

                        // Parented to the grid with its local position zeroed; the Reposition call
                        // below then lays the copies out.
                        pObject.transform.parent = UIBaseAnime<GuildBattleWnd>.Self.m_ListGrid.transform;
                        pObject.transform.localPosition = Vector3.zero;

                        pObject.name = i == 0 ? "Battle_Guild" : "Battle_WorldGuild";

                        // Index 0 gets the value 2 and index 1 gets 3.
                        var type = (GuildBattleWnd.ListType)(i == 0 ? 2 : 3);

                        handle.Init(type);
                    }
                }
            }

            UIGrid pGrid = UIBaseAnime<GuildBattleWnd>.Self.m_ListGrid.GetComponent<UIGrid>();
            if (pGrid != null)
            {
                pGrid.Reposition();
            }

            // The object from ElementCreate is destroyed once both copies exist.
            GameObject.Destroy(pResource);
        }

        return UIListElementBase<GuildBattleUnit>.m_SelfList;
    }

    /// <summary>
    /// Hides the base member of the same name. It destroys each element's object immediately, so
    /// the old objects no longer exist when new ones are added, and then empties the list.
    /// </summary>
    private new static void CleanUpList()
    {
        if (UIListElementBase<GuildBattleUnit>.m_SelfList != null)
        {
            foreach (var listElement in UIListElementBase<GuildBattleUnit>.m_SelfList)
            {
                if (listElement.gameObject != null)
                {
                    GameObject.DestroyImmediate(listElement.gameObject);
                }
            }
            UIListElementBase<GuildBattleUnit>.m_SelfList.Clear();
        }
    }
    #endregion
}
