using UnityEngine;

/// <summary>
/// version.txt の一行 (ファイル名 \t CRC \t バージョン \t サイズ)
/// </summary>
public class AssetBundleInfo
{
    public string Filename;
    public uint CRC;
    public int VersionNum;
    public int Size;
    public WWW Link;

    /// <summary>
    /// Returns null when the line has fewer than four fields or the CRC, version or size does not
    /// parse. Filename is set only after all three parse, and Link is left unset.
    /// </summary>
    public static AssetBundleInfo Parse(string[] entries)
    {
        AssetBundleInfo info = new AssetBundleInfo();
        if (entries.Length < 4
            || !uint.TryParse(entries[1], out info.CRC)
            || !int.TryParse(entries[2], out info.VersionNum)
            || !int.TryParse(entries[3], out info.Size))
        {
            return null;
        }
        info.Filename = entries[0];
        return info;
    }
}
