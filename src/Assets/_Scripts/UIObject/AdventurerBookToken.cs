/*
 * Shows one hero slot in an adventurer book list and passes its input on. SetData fills the
 * portrait, number label and frame from a hero record, and keeps that record with its matching
 * book entry. A missing entry draws the slot as a black silhouette with a question mark. Drag and
 * release events go to delegates that the owner may assign. A click opens the owning book's detail
 * view, but only for slots that have an entry.
 */
using UnityEngine;

public class AdventurerBookToken : MonoBehaviour
{
    public delegate void Drag(Vector2 Delta);
    [HideInInspector]
    public Drag m_DragFunc;
    public delegate void Release();
    [HideInInspector]
    public Release m_ReleaseFunc;
    public delegate void Press(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Hero, HeroSet NowHero);
    [HideInInspector]
    public Press m_PressFunc;

    public  UISprite m_ADSetHeadPhoto;
    public UISprite m_ADFrame;
    public UISprite m_Question;
    public UILabel m_ADSetNO;
    private TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA m_HeroBookData;
    private TELRELIN.GameData._HERODATA_ m_HeroData;

    public AdventurerBook m_AdventurerBook; 

    /// <summary>
    /// The portrait and frame share the atlas loaded from Data/icon1/icon1; for example, no = 7
    /// gives the label text "No.7".
    /// </summary>
    public void SetData(int no, TELRELIN.GameData._HERODATA_ heroData, TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA book)
    {
        m_ADSetHeadPhoto.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
        m_ADSetHeadPhoto.spriteName = heroData.pSprite;
        m_ADSetNO.text = "No." + no.ToString();
        m_ADFrame.atlas = m_ADSetHeadPhoto.atlas;
        m_ADFrame.gameObject.SetActive(true);
        m_ADSetNO.transform.gameObject.SetActive(true);
        m_HeroData = heroData;
        m_HeroBookData = book;
        // A null book tints the portrait black and shows the question mark; any non-null entry
        // restores white and hides the mark.
        if (book != null)
        {
            m_ADSetHeadPhoto.color = Color.white;
        }
        else
        {
            m_ADSetHeadPhoto.color = Color.black;
        }
        m_Question.gameObject.SetActive(book == null ? true : false); 
    }
    void OnDrag(Vector2 Delta)
    {
        if (m_DragFunc != null)
        {
            m_DragFunc(Delta);
        }
    }
    void OnRelease()
    {
        if (m_ReleaseFunc != null)
        {
            m_ReleaseFunc();
        }
    }
    /// <summary>
    /// Does nothing unless both an owning book and a book entry were set, so silhouette slots never
    /// open a detail view.
    /// </summary>
    void BtnClick()
    {
        if (m_AdventurerBook == null)
            return;

        if (m_HeroBookData != null)
        {
            m_AdventurerBook.DetailOpen(m_HeroData, m_HeroBookData);
        }
     
    }
}
