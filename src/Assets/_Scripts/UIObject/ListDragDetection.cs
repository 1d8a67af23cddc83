/*
 * Receives drag events and discards them; the book reference goes unread here.
 */
using UnityEngine;

public class ListDragDetection : MonoBehaviour {
    [HideInInspector]
    public AdventurerBook m_AdventurerBook;

    void OnDrag(Vector2 Delta)
    {
    }
}
