/*
 * Page dot button whose BtnClick passes its own m_nPage to the m_Click callback; nothing happens
 * when no callback is set.
 */
using UnityEngine;

public class PagePoint : MonoBehaviour
{
    //------------------------------------------------------------
    public int m_nPage;


    [HideInInspector]
    public Click m_Click;

    public AdventurerBook m_AdventurerBook;

    //------------------------------------------------------------
    public delegate void Click(int Page);
    //------------------------------------------------------------
    void BtnClick()
    {
        if (m_Click != null)
            m_Click(m_nPage);
    }

}
