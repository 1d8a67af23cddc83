/*
 * Puts a shared icon atlas on a sprite at start, loading it once into a static field, and picks
 * the sprite name from m_Type.
 */
using UnityEngine;

public class HeroBGSet : MonoBehaviour
{
    static UIAtlas m_BGAtlas = null;

    public UISprite m_BGSet;
    public Type m_Type = Type.NULL;
    public enum Type
    { 
        NO_EXPAND = 0,
        NULL,
    }

    // Use this for initialization
    void Start()
    {
        if (m_BGAtlas == null)
        {
            m_BGAtlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
        }
        if (m_BGSet != null && m_BGAtlas != null)
        {
            m_BGSet.atlas = m_BGAtlas;
            m_BGSet.spriteName = (m_Type == Type.NULL) ? "iconlv00" : "iconlv00_2";
        }
    }

}
