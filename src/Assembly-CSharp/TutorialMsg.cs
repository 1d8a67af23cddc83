/*
 * Fits another BoxCollider over this object's own box collider in x and y, keeping the target's
 * own z center and z size.
 */
using FY;
using FY.GameData;
using UnityEngine;
public class TutorialMsg : MonoBehaviour
{
    public string m_pName;
    public UICamera m_Camera;

    public void GetProjectedCollider(BoxCollider outcollider)
    {
        BoxCollider mycollider = collider as BoxCollider;
        if (mycollider == null)
        {
            return;
        }
        // The world center and size come from scaling the local box by lossyScale only, so
        // rotation is not taken into account.
        Vector3 center = (transform.position + Vector3.Scale(transform.lossyScale, mycollider.center));
        Vector3 size = (Vector3.Scale(transform.lossyScale, mycollider.size));
        if (m_Camera == null)
        {
            outcollider.center = new Vector3(center.x, center.y, outcollider.center.z);
            outcollider.size = new Vector3(size.x, size.y, outcollider.size.z);
        }
        else
        {
            // Each corner goes to the screen through m_Camera and back to the world through the
            // talk camera, so the result covers the same screen area in that camera's space.
            Vector3 max = GData.m_CameraTalk.camera.ScreenToWorldPoint(m_Camera.camera.WorldToScreenPoint(center + size / 2.0f));
            Vector3 min = GData.m_CameraTalk.camera.ScreenToWorldPoint(m_Camera.camera.WorldToScreenPoint(center - size / 2.0f));
            outcollider.center = new Vector3((max.x + min.x) / 2.0f, (max.y + min.y) / 2.0f, outcollider.center.z);
            outcollider.size = new Vector3(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y), outcollider.size.z);
        }
    }
}
