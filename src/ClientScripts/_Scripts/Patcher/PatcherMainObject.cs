/*
 * Downloads and mounts the game's asset bundles before play starts. In play mode, Awake fetches a
 * tab-separated version list over HTTP and hands it to a coroutine, which retries behind a prompt
 * window until a non-empty list arrives. Each line is parsed into bundle info and its CRC is added
 * to a running total. Bundles already in Unity's cache are opened at once; the rest are fetched,
 * with new requests started only while fewer than eight uncached ones are in flight. Each finished
 * bundle is mounted into the data load manager while a megabyte progress label updates, and
 * m_UpdateSucess is set at the end.
 */
using System.Net;
using System.IO;
using System;
using FY.GameData;
using System.Collections;
using System.Collections.Generic;
using FY;
using UnityEngine;

[ExecuteInEditMode]
public class PatcherMainObject : MonoBehaviour
{
    public UILabel m_UpdateStateText;
    /// <summary>
    /// Public flag, false from Awake, set true only after the last listed bundle has left the
    /// download list.
    /// </summary>
    public bool m_UpdateSucess;
    /// <summary>
    /// Sum of the CRC of every parsed version line, reset to zero in Awake.
    /// </summary>
    public ulong m_uTotalCRC;

    /// <summary>
    /// ExecuteInEditMode makes Awake run in the editor too; the isPlaying check keeps all network
    /// work to play mode.
    /// </summary>
    private void Awake()
    {
        m_UpdateSucess = false;
        m_uTotalCRC = 0;

        // 运行状态检查
        if (Application.isPlaying)
        {
            // RequestVersion runs synchronously here, so Awake can block for up to the 6000 ms
            // request timeout before the coroutine starts.
            StartCoroutine(Co(RequestVersion()));
        }
    }

    /// <summary>
    /// Returns the body of version.txt, or string.Empty on any exception, which Co treats as a
    /// reason to retry.
    /// </summary>
    private string RequestVersion()
    {
        string url = GData.HttpServerURL;
        string version = "version.txt?t=";
        WebRequest request;
        WebResponse response;
        Stream stream;
        StreamReader reader;
        // The tick count makes every request URL distinct.
        request = WebRequest.Create(url + version + DateTime.Now.Ticks);
        request.Timeout = 6000;

        try
        {
            response = request.GetResponse();
            stream = response.GetResponseStream();
            reader = new StreamReader(stream);
            string newVersion = reader.ReadToEnd();

            reader.Close();
            stream.Close();
            response.Close();
            return newVersion;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    // 批量下载AssetBundle
    private IEnumerator Co(string version)
    {
        // A total of 0 hides the progress bar's parent until the sizes are known.
        showDownloadProgress(0, 0);

        // 访问服务器
        CommonAskWnd ask = null;
        // Loops until a non-empty list arrives; a failed or empty reply simply repeats the
        // request.
        while (version == string.Empty)
        {
            TELRELIN.GameData._STRINGDATA_ askContent = null;
            if (GData.g_ServerType == GData.SERVERTYPE.LOCAL || GData.g_ServerType == GData.SERVERTYPE.FY ||
                GData.g_ServerType == GData.SERVERTYPE.TW_TEST || GData.g_ServerType == GData.SERVERTYPE.TW)
            {
                askContent = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(686);
            }
            else if (GData.g_ServerType == GData.SERVERTYPE.CN_TEST || GData.g_ServerType == GData.SERVERTYPE.CN_BILI ||
                     GData.g_ServerType == GData.SERVERTYPE.CN_UO || GData.g_ServerType == GData.SERVERTYPE.CN_IOS)
            {
                askContent = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(687);
            }
            else if (GData.g_ServerType == GData.SERVERTYPE.JP_TEST || GData.g_ServerType == GData.SERVERTYPE.JP)
            {
                askContent = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(688);
            }

            // The prompt is created only on the first failed pass and destroyed once a list is
            // read; both of its callbacks return false.
            if (ask == null)
                ask = CommonAskWnd.CreateCommonAskWnd(string.Empty, askContent.pString, () => { return false; }, () => { return false; });
            string url = GData.HttpServerURL;
            string versionFile = "version.txt?t=";
            // Retries use WWW and yield each frame while waiting, unlike the blocking first
            // attempt.
            WWW www = new WWW(url + versionFile + DateTime.Now.Ticks);
            while (!www.isDone)
                yield return null;

            if (string.IsNullOrEmpty(www.error))
            {
                version = www.text;
            }
        }
        if (ask != null)
            GameObject.Destroy(ask.gameObject);

        int totalDownloadSize = 0;                                              // 当前下载量
        HashSet<AssetBundleInfo> cached = new HashSet<AssetBundleInfo>();     // 已缓存的AssetBundle
        SortedList<string, AssetBundleInfo> abInfos = new SortedList<string, AssetBundleInfo>();

        // 解析服务器文件版本信息，获得AssetBundle的CRC
        foreach (var line in version.Split(new char[] { '\r', '\n' }))
        {
            // Each line splits on tabs with empty fields dropped; lines that Parse turns into null
            // are skipped, and a repeated filename makes SortedList.Add throw.
            string[] entries = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            AssetBundleInfo abInfo = null;
            if ((abInfo = AssetBundleInfo.Parse(entries)) != null)
            {
                abInfos.Add(abInfo.Filename, abInfo);
                m_uTotalCRC += abInfo.CRC;
            }

            if (abInfo != null)
            {
                // The cache key is the bundle URL with its CRC as a query, plus VersionNum; a hit
                // opens the bundle at once and adds no bytes to the download total.
                if (Caching.IsVersionCached(GData.HttpServerURL + abInfo.Filename + "?crc=" + abInfo.CRC, abInfo.VersionNum))
                {
                    cached.Add(abInfo);
                    // Bundle需要通过LoadFromCacheOrDownload加载到内存，缓存文件可能会因占用而无法删除，同时缓存的WWW需要正确释放
                    abInfo.Link = WWW.LoadFromCacheOrDownload(GData.HttpServerURL + abInfo.Filename + "?crc=" + abInfo.CRC, abInfo.VersionNum, abInfo.CRC);
                }
                else
                {
                    // Only uncached sizes count; for example, two missing bundles of 3 MB and 5 MB
                    // give a total of 8 MB.
                    totalDownloadSize += abInfo.Size;
                }
            }
        }

        // 预先获取缓存的数据
        if (totalDownloadSize == 0)
        {
            // When nothing needs downloading, a loading screen covers the cache-only load; it is
            // destroyed after the loop.
            NowLoading.CreateNowLoading(float.MaxValue, null);
        }

        m_UpdateStateText.gameObject.SetActive(true);
        showDownloadProgress(0, totalDownloadSize);
        int currentDownloadSize = 0;

        // Clears previously mounted bundles before the new set is mounted.
        GData.dataLoadManager.UnmountAll();
        // 从缓存Bundle中加载数据
        while (abInfos.Count > 0)
        {
            // In-flight bytes are recomputed from scratch on each pass; entries without a Link
            // have not been started yet.
            int downloadingSize = 0;
            int downloadingCount = 0;
            for (int i = 0; i < abInfos.Count; i++)
            {
                if (abInfos.Values[i].Link == null)
                    continue;
                if (!abInfos.Values[i].Link.isDone && !cached.Contains(abInfos.Values[i]))
                {
                    // Partial bytes are progress times size; for example, 0.5 of a 2,000,000-byte
                    // bundle adds 1,000,000.
                    downloadingSize += (int)(abInfos.Values[i].Link.progress * (float)abInfos.Values[i].Size);
                    downloadingCount++;
                }
                if (abInfos.Values[i].Link.isDone)
                {
                    // A finished link is mounted on success or only logged on error; either way it
                    // leaves the list.
                    if (!string.IsNullOrEmpty(abInfos.Values[i].Link.error))
                        Debug.Log(abInfos.Values[i].Filename + " " +abInfos.Values[i].Link.error);
                    else
                    {
                        GData.dataLoadManager.MountAdd(abInfos.Values[i].Filename, abInfos.Values[i].Link.assetBundle);
                    }
                    if (!cached.Contains(abInfos.Values[i]))
                    {
                        // Cached bundles are left out here because their bytes were never in
                        // totalDownloadSize.
                        currentDownloadSize += abInfos.Values[i].Size;
                    }
                    // Decrementing i after RemoveAt keeps the element that shifted into this slot
                    // from being skipped.
                    abInfos.RemoveAt(i--);
                }
            }

            // The count includes the uncached downloads found in flight above plus those started
            // in this loop.
            for (int i = 0; i < abInfos.Count && downloadingCount < 8; i++)
            {
                if (abInfos.Values[i].Link != null)
                    continue;
                abInfos.Values[i].Link = WWW.LoadFromCacheOrDownload(GData.HttpServerURL + abInfos.Values[i].Filename + "?crc=" + abInfos.Values[i].CRC, abInfos.Values[i].VersionNum, abInfos.Values[i].CRC);
                downloadingCount++;
            }

            // 更新进度条
            showDownloadProgress(currentDownloadSize + downloadingSize, totalDownloadSize);

            // Yields one frame per pass so the WWW requests can progress and the label redraws.
            yield return null;
        }

        // Reaching here means every listed bundle finished, whether it was mounted or only logged
        // as failed.
        NowLoading.DestroyNowLoading();
        m_UpdateSucess = true;
    }
    /// <summary>
    /// Shows byte counts as whole megabytes by integer division and shows 1 for anything under 1
    /// MB; for example, current 3,500,000 and total 500,000 give 3 and 1.
    /// </summary>
    private void showDownloadProgress(int current, int total)
    {
        // The bar's parent is hidden whenever total is zero or less, so a fully cached update
        // shows no text.
        m_UpdateStateText.transform.parent.gameObject.SetActive(total > 0);
        if (total <= 0)
            return;
        // The format string is picked by server-type group; any other type leaves strData null and
        // the label unchanged.
        TELRELIN.GameData._STRINGDATA_ strData = null;
        if (GData.g_ServerType == GData.SERVERTYPE.LOCAL || GData.g_ServerType == GData.SERVERTYPE.FY ||
                GData.g_ServerType == GData.SERVERTYPE.TW_TEST || GData.g_ServerType == GData.SERVERTYPE.TW)
        {
            strData = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(681);
        }
        else if (GData.g_ServerType == GData.SERVERTYPE.CN_TEST || GData.g_ServerType == GData.SERVERTYPE.CN_BILI ||
                 GData.g_ServerType == GData.SERVERTYPE.CN_UO || GData.g_ServerType == GData.SERVERTYPE.CN_IOS)
        {
            strData = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(682);
        }
        else if (GData.g_ServerType == GData.SERVERTYPE.JP_TEST || GData.g_ServerType == GData.SERVERTYPE.JP)
        {
            strData = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(683);
        }
        if(strData != null)
            m_UpdateStateText.text = string.Format(strData.pString, current / 1024 / 1024 == 0 ? 1 : current / 1024 / 1024, total / 1024 / 1024 == 0 ? 1 : total / 1024 / 1024);
    }
}
