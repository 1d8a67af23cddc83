/*
 * Shows two agreement texts in fixed pages of 77 characters, with up and down handlers that step
 * through them. Start builds the first text from m_AgreeC and the second by joining m_AgreeA and
 * m_AgreeB, then shows each text's first page. Each handler moves its page counter by one and
 * redraws the matching label. The last page is cut to the characters that remain.
 */
using UnityEngine;

public class AgreeControl : MonoBehaviour
{
    public UILabel m_Agree1; //同意書1的顯示
    public UILabel m_Agree2; //同意書2的顯示
    public UILabel m_AgreeA; //同意書版本1
    public UILabel m_AgreeB; //同意書版本2
    public UILabel m_AgreeC; //同意書版本3

    private string m_AgreeLabel1 = string.Empty; //要顯示的字串
    private string m_AgreeLabel2 = string.Empty; //要顯示的字串

    /// <summary>
    /// Page index, not a line count: the shown slice starts at this value times 77.
    /// </summary>
    private int m_Count1; //目前顯示的列數1
    private int m_Count2; //目前顯示的列數2
    // Use this for initialization
    void Start ()
    {
        m_AgreeLabel1 = m_AgreeC.text;
        m_AgreeLabel2 = m_AgreeA.text + m_AgreeB.text;
        // Start reads a full 77 characters, so each text needs at least 77 characters.
        m_Agree1.text = m_AgreeLabel1.Substring(m_Count1, 77);
        m_Agree2.text = m_AgreeLabel2.Substring(m_Count2, 77);
	}

    //同意書1往上
    void Agree1Up()
    {
        if(m_Count1 == 0)
            return;

        --m_Count1;

        int index = m_Count1 * 77 + 77;
        
        // If the page would run past the end, only the remaining characters are shown. With a
        // length of 200 and page 2, the start is 154 and the length is 200 - 154 = 46.
        if(index > m_AgreeLabel1.Length)
            index = m_AgreeLabel1.Length - m_Count1 * 77;
        else
            index = 77;

        m_Agree1.text = m_AgreeLabel1.Substring(m_Count1 * 77, index);
    }

    //同意書1往下
    void Agree1Down()
    {
        // Blocks a step past the last page. With a length of 200, pages 0, 1 and 2 are allowed,
        // and a step from page 2 stops because 231 > 200.
        if((m_Count1 + 1) * 77 > m_AgreeLabel1.Length)
            return;

        ++m_Count1;

        int index = m_Count1 * 77 + 77;
        
        if(index > m_AgreeLabel1.Length)
            index = m_AgreeLabel1.Length - m_Count1 * 77;
        else
            index = 77;
        
        m_Agree1.text = m_AgreeLabel1.Substring(m_Count1 * 77, index);
    }

    //同意書2往上
    void Agree2Up()
    {
        if(m_Count2 == 0)
            return;
        
        --m_Count2;
        
        int index = m_Count2 * 77 + 77;
        
        if(index > m_AgreeLabel2.Length)
            index = m_AgreeLabel2.Length - m_Count2 * 77;
        else
            index = 77;

		m_Agree2.text = m_AgreeLabel2.Substring(m_Count2 * 77, index);
    }

    //同意書2往下
    void Agree2Down()
    {
        if((m_Count2 + 1) * 77 > m_AgreeLabel2.Length)
            return;

        ++m_Count2;
        
        int index = m_Count2 * 77 + 77;
        
        if(index > m_AgreeLabel2.Length)
            index = m_AgreeLabel2.Length - m_Count2 * 77;
        else
            index = 77;
        
		m_Agree2.text = m_AgreeLabel2.Substring(m_Count2 * 77, index);
    }
}
