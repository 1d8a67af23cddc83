/*
 * An input dialog built on CommonAskWnd. The first factory loads and instantiates the prefab and
 * passes the instance to the second overload. That overload fills whichever labels exist, stores
 * the OK and cancel callbacks, parents the window under the main panel, activates it, adds it to
 * g_Asks and calls Order. Each click handler closes the window only when its callback is absent or
 * returns true.
 */
using UnityEngine;

public class CommonInputWnd : CommonAskWnd
{
    public static new CommonInputWnd CreateCommonInputWnd( string title , string content , Func ok , Func cancel )
    {
        GameObject Obj = GData.dataLoadManager.LoadObject( "THSGUIEx/Common/CommonInputWnd" );

        if ( Obj == null )
            return null;

        CommonInputWnd ask = ( Instantiate( Obj ) as GameObject ).GetComponent<CommonInputWnd>();
        if ( ask == null )
            return null;

        return CreateCommonInputWnd( title , content , ok , cancel , ask );
    }

    /// <summary>
    /// Takes an existing instance, so a caller that already holds a CommonInputWnd can set it up
    /// without loading the prefab again.
    /// </summary>
    public static CommonInputWnd CreateCommonInputWnd(string title, string content, Func ok, Func cancel, CommonInputWnd ask)
    {
        if ( ask.m_TitleLabel != null )
        {
            ask.m_TitleLabel.text = title;
        }

        if ( ask.m_ContentLabel != null )
        {
            ask.m_ContentLabel.text = content;
        }

        ask.m_OKFunc = ok;
        ask.m_CancelFunc = cancel;

        ask.transform.parent = GData.m_MainPanel.transform;
        ask.gameObject.SetActive(true);

        g_Asks.Add( ask );
        Order();

        return ask;

    }

  void BlackMarkClick()
  {
    // A cancel callback that returns false keeps the window open.
    if ( m_CancelFunc == null || m_CancelFunc() == true )
    {
      Destroy( gameObject );
    }
  }

  void EnterClick()
  {
    if( m_OKFunc == null || m_OKFunc() == true )
    {
      Destroy( gameObject );
    }
  }

}
