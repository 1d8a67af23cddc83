/*
 * Fills one relation row: it looks up relation data by ID, shows a hero icon for each listed hero
 * from a shared atlas, then sets the name and description from peculiarity data and toggles the
 * open markers by whether the given heroes meet the relation.
 */
using UnityEngine;
using TELRELIN;
using System.Linq;
using TELRELIN.GameData;

public class RelationSet : MonoBehaviour
{
    public UILabel m_RelationName;
    public UILabel m_RelationExplain;
    public GameObject m_NoOpenMark;
    public GameObject m_OpenIcon;

    public UISprite[] m_Heros = new UISprite[4];

    /// <summary>
    /// Static, so the atlas loads on the first SetData call and every instance shares it.
    /// </summary>
    public static UIAtlas m_HeroAtlas = null;
    public void SetData(uint RelationID, uint[] Heros)
    {
        var data = _GAMEDATA_<uint, _RELATIONDATA_>.GetData(RelationID);
        if (data == null)
            return;

        if (m_HeroAtlas == null)
            m_HeroAtlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();

        for (int i = 0; i < m_Heros.Length; i++)
        {
            _HERODATA_ hero_data = null;
            if (i < data.Heros.Length)
                hero_data = _GAMEDATA_<uint, _HERODATA_>.GetData(data.Heros[i]);
            // Slots past the relation's hero count, or whose hero data is missing, are hidden; for
            // example, a relation with two heroes shows only slots 0 and 1.
            m_Heros[i].gameObject.SetActive(i < data.Heros.Length && hero_data != null);
            if (i < data.Heros.Length && hero_data != null)
            {
                m_Heros[i].atlas = m_HeroAtlas;
                m_Heros[i].spriteName = hero_data.pSprite;
                m_Heros[i].MakePixelPerfect();
               
            }
        }

        //关系名字和描述
        var prData = _GAMEDATA_<uint, _PECULIARITYDATA_>.GetData(RelationID);
        // Returning here keeps the new icons but leaves the earlier labels and markers in place.
        if (prData == null)
            return;

        this.m_RelationName.text = prData.pName;
        this.m_RelationExplain.text = prData.pCommon;

        var isOpen = _RELATIONDATA_.IsOpenRelation(data, Heros.ToList());
        this.m_NoOpenMark.SetActive(!isOpen);
        m_OpenIcon.SetActive(isOpen);
    }

}
