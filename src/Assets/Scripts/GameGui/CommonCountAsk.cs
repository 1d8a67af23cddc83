/*
 * A quantity picker for one item. Create loads and instantiates the popup prefab, sets the limit
 * to the item's Num capped at 999, and starts both the count and the label at that limit.
 * AddNumber and SubNumber step the count and wrap between 1 and the limit. OKFunc hands the item
 * and the shown number to the callback, then destroys the popup; cancel and exit only destroy it.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class CommonCountAsk : MonoBehaviour
{
    public UILabel m_Number;
    int m_CountLimit = 1;
    int m_Count = 1;

    public delegate void Func( DB_ITEM_DATA Item,int Count );
    public Func m_OKFunc;
    DB_ITEM_DATA m_Item;

    public static CommonCountAsk Create( Func OK,DB_ITEM_DATA Item )
    {
        GameObject obj = GData.dataLoadManager.LoadObject( "THSGUIEx/Common/CommonCountAsk" );
        if ( obj == null )
            return null;

        CommonCountAsk ask = ( Instantiate( obj ) as GameObject ).GetComponent<CommonCountAsk>();
        if ( ask == null )
            return null;

        ask.m_Item = Item;
        // Example: Num 5 gives a limit of 5, and Num 1500 gives 999.
        ask.m_CountLimit = Mathf.Min( Item.Num , 999 );
        ask.m_Count = ask.m_CountLimit;
        ask.m_OKFunc = OK;
        ask.m_Number.text = ask.m_CountLimit.ToString();
        return ask;
    }

    void OKFunc()
    {
        if ( m_OKFunc != null )
        {
            // This parses the label text rather than using m_Count, so it relies on every change
            // to the count also rewriting the label.
            int num = System.Convert.ToInt32( m_Number.text );
            m_OKFunc( m_Item , num );
        }
        Destroy( gameObject );
    }

    void CancelFunc()
    {
        Destroy( gameObject );
    }

    void ExitFunc()
    {
        Destroy( gameObject );
    }

    public void AddNumber()
    {
        ++m_Count;
        // Wraps past the top: with a limit of 3, the counts run 3, then 1.
        if ( m_Count > m_CountLimit )
        {
            m_Count = 1;
        }
        m_Number.text = m_Count.ToString();
    }

    public void SubNumber()
    {
        --m_Count;
        // Wraps past the bottom: with a limit of 3, the counts run 1, then 3.
        if ( m_Count <= 0 )
        {
            m_Count = m_CountLimit;
        }
        m_Number.text = m_Count.ToString();
    }

}
