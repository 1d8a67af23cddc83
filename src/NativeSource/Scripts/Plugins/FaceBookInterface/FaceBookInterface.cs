/*
 * Static Facebook entry points; as shown, GetToken returns an empty string and the other methods
 * return without doing anything.
 */
using UnityEngine;
using FY;

public class FaceBookInterface
{
    public FaceBookInterface(){
    }

    public static void Init(string appid)
    {

    }
    public static string GetToken()
    {
        return string.Empty;
    }

    public static void Share()
    {
    }

    public static void Logout()
    {
    }
}
