/*
 * Holds inspector-set labels, IAB data and four icon sprites for a purchase button.
 */
using UnityEngine;
using FY.GameData;

public class BuyPointBtn : MonoBehaviour {
    public UILabel m_Points;
    public UILabel m_Cashs;

    public _IABDATA_ m_IabData;

    public UISprite[] m_Icons = new UISprite[4];
}
