/*
 * Once, at start, sets m_Font's replacement to the font that matches GData.g_FontType, then
 * removes this component. Any other font type leaves the replacement unchanged.
 */
using UnityEngine;

public class FontSelector : MonoBehaviour
{
    public UIFont m_TW=null;
    public UIFont m_JP=null;
    public UIFont m_CN=null;

    public UIFont m_Font=null;
    void Start()
    {

        if (GData.g_FontType == GData.FontType.TW)
        {
            m_Font.replacement = m_TW;
        }
        else if(GData.g_FontType == GData.FontType.JP)
        {
            m_Font.replacement = m_JP;
        }
        else if(GData.g_FontType == GData.FontType.CN)
        {
            m_Font.replacement = m_CN;
        }

        Destroy(this);
    }
}
