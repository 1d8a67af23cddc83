/*
 * Holds an AdventurerBook reference and the last page dot's recorded position.
 */
using UnityEngine;

public class PageBtnOnControll : MonoBehaviour {
    public AdventurerBook m_AdventurerBook;

    //最後一個點點記錄的位置
    public float m_fLastPointPos = 0;	
};
