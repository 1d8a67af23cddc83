/*
 * Shows one island entry: SetData keeps the id and fills the name label and sprite from that id's
 * record, and a later click passes the kept id to the assigned callback.
 */
using FY;
using UnityEngine;

using Oblefen;
using FY.GameData;
public class IslandSet
    : MonoBehaviour {

    public UISprite m_Island;
    public UILabel m_IslandName;
    public HeroSet m_DragObj;

    [HideInInspector]
    public delegate void Click(uint IslandID);
    [HideInInspector]
    public Click m_ClickFunc;
    uint m_IslandID;

    public void SetData(uint IslandID) {
        m_IslandID = IslandID;

        _VESTIGESDATA_ pData = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(IslandID);
        // Without a record, the id stays stored, so clicks still report it, but the label and
        // sprite keep their earlier content.
        if (pData == null) {
            return;
        }

        m_IslandName.text = pData.pVestigesName;
        m_Island.atlas = GData.dataLoadManager.LoadObject(pData.pAtlas).GetComponent<UIAtlas>();
        m_Island.spriteName = pData.pSprite;
        m_Island.MakePixelPerfect();
    }

    void OnClick() {
        if (m_ClickFunc != null) {
            m_ClickFunc(m_IslandID);
        }
    }
}
