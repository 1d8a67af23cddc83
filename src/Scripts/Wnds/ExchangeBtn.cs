/*
 * Holds one exchange entry's data with its points and cash labels.
 */
using UnityEngine;
using FY.GameData;

public class ExchangeBtn : MonoBehaviour {

	public UILabel	m_Points;
	public UILabel	m_Cashs;
	public	_EXCHANGEDATA_	m_ExchangeData;
}
