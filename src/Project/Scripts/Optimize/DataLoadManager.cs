/*
 * Keeps loaded AssetBundles by name and resolves asset paths against them, falling back to
 * Resources when no bundle supplies the asset. Bundles enter through MountAdd and stay until
 * UnmountAll, which OnDestroy also runs. The two loaders derive the bundle key from the path
 * differently: LoadAsAudioClip uses the second path segment and LoadObject the last one. Both look
 * the asset up as the full path plus an extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 主にUIの素材を.unity3dから読み出す機能
/// </summary>
public class DataLoadManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by bundle name; SortedList keeps the keys ordered and TryGetValue finds them by binary
    /// search.
    /// </summary>
    public SortedList<string, AssetBundle> m_AssetBundles = new SortedList<string, AssetBundle>();

    public void MountAdd(string name, AssetBundle ab)
    {
        // SortedList.Add throws ArgumentException when the name is already present, so the same
        // name cannot be mounted twice without UnmountAll in between.
        m_AssetBundles.Add(name, ab);
    }

    public void UnmountAll()
    {
        foreach (AssetBundle ab in m_AssetBundles.Values)
        {
            if (ab != null)
            {
                // Unload(true) also destroys objects already loaded from the bundle, so clips and
                // prefabs returned earlier stop being usable.
                ab.Unload(true);
            }
        }
        m_AssetBundles.Clear();
    }

    /// <summary>
    /// コンテンツ格納ファイル名(拡張子抜きのファイル名)で、格納AudioClipを検索してそのまま返す。
    /// </summary>
    /// <param name="dataPathName">フルパス(拡張子無し)</param>
    /// <returns>ヒットしたAudioClip</returns>
    public AudioClip LoadAsAudioClip(string dataPathName)
    {
        AudioClip pAudioClip = null;
        if (pAudioClip == null)
        {
            // フルパスのファイル名+拡張子を取り出しに行く
            AssetBundle sound = null;

            // The bundle name is the text between the first and second '/'. For "UI/sound/bgm01",
            // nOffset is 2, nOffset2 is 8, nLength is 5 and bundlename is "sound". A path with
            // fewer than two slashes, or one starting with '/', skips the bundles entirely.
            int nOffset = dataPathName.IndexOf("/");
            int nOffset2 = dataPathName.IndexOf("/", nOffset + 1);
            if (nOffset > 0 && nOffset2 > 0)
            {
                int nLength = nOffset2 - (nOffset + 1);
                if (nLength > 0)
                {
                    string bundlename = dataPathName.Substring((nOffset + 1), nLength);
                    // The .ogg file is tried first. If the bundle exists but lacks it, the else
                    // branch tries .mp3 in the same bundle; an unknown bundle name leaves sound
                    // null and skips both.
                    if (m_AssetBundles.TryGetValue(bundlename, out sound) && (sound.Contains((dataPathName + ".ogg"))))
                    {
                        pAudioClip = sound.Load((dataPathName + ".ogg"), typeof(AudioClip)) as AudioClip;
                    }
                    else if ((sound != null) && sound.Contains((dataPathName + ".mp3")))
                    {
                        pAudioClip = sound.Load((dataPathName + ".mp3"), typeof(AudioClip)) as AudioClip;
                    }
                }
            }
        }
        if (pAudioClip == null)
        {
            // Fallback for any path no bundle served; Resources.Load takes the path without an
            // extension.
            pAudioClip = (AudioClip)Resources.Load(dataPathName);
        }
        return pAudioClip;
    }

    /// <summary>
    /// プレハブファイル名(拡張子抜き)で、格納プレハブを検索してそのまま返す。
    /// </summary>
    /// <param name="dataPathName">フルパス(拡張子無し)</param>
    /// <returns>ヒットしたプレハブ</returns>
    public GameObject LoadObject(string dataPathName)
    {
        GameObject pPrefab = null;
        if (pPrefab == null)
        {
            AssetBundle res;

            // フルパスのファイル名+拡張子を取り出しに行く
            int nOffset = dataPathName.LastIndexOf('/');
            // Here the key is the last path segment, or the whole string when there is no '/'. For
            // "UI/Atlas/MainAtlas" the bundle looked up is "MainAtlas" and the asset is
            // "UI/Atlas/MainAtlas.prefab".
            if (m_AssetBundles.TryGetValue(nOffset < 0 ? dataPathName : dataPathName.Substring(nOffset + 1), out res) && res.Contains(dataPathName + ".prefab"))
            {
                pPrefab = res.Load(dataPathName + ".prefab", typeof(GameObject)) as GameObject;
            }

            if (pPrefab != null)
            {
                var atlas = pPrefab.GetComponent<UIAtlas>();
                if (atlas != null && atlas.spriteMaterial != null)
                {
                    // Swaps the shader on the prefab's atlas material, and below on its UITexture,
                    // for the one Shader.Find returns for the same name.
                    atlas.spriteMaterial.shader = Shader.Find(atlas.spriteMaterial.shader.name);
                }
                var tex = pPrefab.GetComponent<UITexture>();
                if (tex != null && tex.shader != null)
                {
                    tex.shader = Shader.Find(tex.shader.name);
                }
            }
        }
        if (pPrefab == null)
        {
            try
            {
                pPrefab = Resources.Load(dataPathName, typeof(GameObject)) as GameObject;
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }
        }
        return pPrefab;
    }

    void OnDestroy()
    {
        UnmountAll();
    }
}
