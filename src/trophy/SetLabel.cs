using UnityEngine;

public class SetLabel : MonoBehaviour {
	public UILabel m_Label;
	
	public uint m_uStringID = 9999;
	
	/// <summary>
	/// Runs once on Awake; if m_uStringID has no string data, the label keeps its text.
	/// </summary>
	private void Awake()
	{
		TELRELIN.GameData._STRINGDATA_	data = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(m_uStringID);
		if(data == null) {
			return;
		}
		m_Label.text = data.pString;
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
}
