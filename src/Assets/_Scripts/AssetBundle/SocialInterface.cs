/*
 * Static sharing entry points whose empty bodies make every call a no-op.
 */
using UnityEngine;

public class SocialInterface : MonoBehaviour
{
    public static void Init()
    {
    }

    public static void CaptureScreenAndShare(string message)
    {
    }
}
