/*
 * Shows one hero's stats, skill, lock state, portrait animation and a rank-based particle effect.
 * The panel's detail, lock, close and enter actions are forwarded to delegates set by whoever owns
 * the panel. Each forwarded action passes on the hero stored in Hero by the last successful
 * SetData, and any action whose delegate is unset does nothing.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;

public class HeroMsgControl : MonoBehaviour {

  public delegate void MsgDetail(DB_HERO_DATA Data);
  public delegate void MsgHeroLock(DB_HERO_DATA Data, bool IsLock);
  public delegate void MsgEnter(DB_HERO_DATA Data);
  public delegate void MsgClose();

  public UILabel m_MsgName;
  public UILabel m_MsgHP;
  public UILabel m_MsgATK;
  public UILabel m_MsgWIS;
  public UILabel m_MsgRank;
  public UILabel m_MsgLevel;
  public UILabel m_MsgSkillLevel;
  public UILabel m_MsgLock;
  public UILabel m_ExploreMsg;
  public UILabel m_MsgSkillName;
  public GameObject m_Par;
  public UISprite m_MsgSD;
  public UISprite m_MsgType;
  public UISprite m_MsgElement;
  public UISpriteAnimation m_MsgSDAnime;

  //-------------------------------------------------

  public MsgDetail m_Detail;
  public MsgHeroLock m_Lock;
  public MsgClose m_Close;
  public MsgEnter m_Eneter;

  [HideInInspector]
  public DB_HERO_DATA Hero;

  public void SetData(DB_HERO_DATA Data){
    // A record without HeroData is ignored, leaving the previous hero and labels in place.
    if (Data.HeroData == null) {
      return;
    }
    Hero = Data;
    m_MsgName.text = Data.HeroData.pName;
    m_MsgHP.text = Data.Attr.nMaxHP.ToString();
    m_MsgATK.text = Data.Attr.nATK.ToString();
    m_MsgWIS.text = Data.Attr.nResume.ToString();
    m_MsgRank.text = Data.rank.ToString ();
    m_MsgLevel.text = "LV." + Data.level.ToString ();

    if (Data.MagicData != null) {
      m_MsgSkillLevel.text = "LV."+Data.MagicData.cLevel.ToString();
      if(m_MsgSkillName != null){
        m_MsgSkillName.text = Data.MagicData.pName;
      }
    } else {
      m_MsgSkillLevel.text = string.Empty;
      if(m_MsgSkillName != null){
        m_MsgSkillName.text = string.Empty;
      }
    }

    // The lock label and skill name label are optional; null fields are skipped.
    if (m_MsgLock != null) {
      m_MsgLock.text = Data.IsLock () ? _GAMEDATA_<uint, _STRINGDATA_>.GetData(422).pString : 
                                        _GAMEDATA_<uint, _STRINGDATA_>.GetData(417).pString;
    }

    // Scales the portrait's parent in x and y by the hero's scale, keeping z at 1.
    m_MsgSD.transform.parent.localScale = new Vector3(Data.HeroData.fScale,
                                                      Data.HeroData.fScale, 1);

    string Atlas = Data.HeroData.pAtlas;
    string Sprite = Data.HeroData.pSprite;
    // A colour entry for this hero, element and rank, when found, replaces the default atlas and
    // sprite.
    _COLORDATA_ ColorData = _COLORDATA_.Range(Data.heroID, Data.element, Data.rank);
    if(ColorData != null){
      Atlas = ColorData.pAtlas;
      Sprite = ColorData.pSprite;
    }

    m_MsgSD.atlas = GData.dataLoadManager.LoadObject (Atlas).GetComponent<UIAtlas>();
    // The animation plays the frames whose names start with the sprite name followed by "fight".
    m_MsgSDAnime.namePrefix = Sprite + "fight";

    m_MsgType.atlas = GData.dataLoadManager.LoadObject ("Atlas/atlas2").GetComponent<UIAtlas>();
    m_MsgType.spriteName = _HERODATA_.GetHeroType (Data.type);
    m_MsgType.MakePixelPerfect();

    m_MsgElement.atlas = GData.dataLoadManager.LoadObject ("Atlas/atlas2").GetComponent<UIAtlas>();
    m_MsgElement.spriteName = _HERODATA_.GetHeroElement (Data.element);
    m_MsgElement.MakePixelPerfect();
    
    // The previous effect instance is destroyed first, so effects do not pile up across calls.
    if (m_Par != null) {
      Destroy(m_Par);
    }
    
    // Rank 4 and up gets an effect, with rank capped at 6: rank 5, element 2 gives 490 + 2 + 20 =
    // 512, which loads Data/par0512/par0512.
    if(Data.rank >= 4){
      int Rank;
      if(Data.rank > 6){
        Rank = 6;
      } else {
        Rank = (int)Data.rank;
      }

      int effectID = 490 +(Rank-3) + Data.element*10;
      m_Par = GData.dataLoadManager.LoadObject ("Data/par"+effectID.ToString("0000")+"/par"+effectID.ToString("0000"));
      if(m_Par != null){
        // The loaded prefab is replaced by its instance, placed under the portrait's parent and on
        // its layer so it renders with it, and each particle system gets a ParticleScaler.
        m_Par = Instantiate (m_Par) as GameObject;
        m_Par.transform.parent = m_MsgSD.transform.parent;
        NGUITools.SetLayer(m_Par, m_MsgSD.transform.parent.gameObject.layer);
        m_Par.transform.localPosition = Vector3.zero;

        foreach(ParticleSystem ps in m_Par.GetComponentsInChildren<ParticleSystem>(true)){
          ps.gameObject.AddComponent<ParticleScaler>();
        }
      }
    }

  }
  void Detail(){
    if (m_Detail != null) {
      m_Detail(Hero);
    }
  }
  void Lock(){
    if (m_Lock != null) {
      // Passes the opposite of the current lock state, so the action toggles it.
      m_Lock (Hero, !Hero.IsLock());
    }
  }
  void Close(){
    if (m_Close != null) {
      m_Close ();
    }
  }

  void Enter(){
    if (m_Eneter != null) {
      m_Eneter(Hero);
    }
  }
}
