/*
 * Unity component exposing a skill icon sprite and a level label as public fields, which Unity
 * lets the Inspector assign.
 */
using UnityEngine;

public class SkillControll : MonoBehaviour {

    public UISprite m_SkillIcon;
    public UILabel m_SkillLevel;
	void Start () {
	
	}
	
	void Update () {
	
	}
}
