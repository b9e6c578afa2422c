using System;
using System.IO;
using UnityEngine;

public class AssetPath : IAssetPath
{
    public AssetPath()
    {
    }

    public string GetLocalPath(AssetInfo assetInfo)
    {
        return CombineInDir(AppDefine.ResDir, assetInfo.FileName);
    }
    public string GetTempPath(AssetInfo assetInfo)
    {
        return CombineInDir(AppDefine.TempDir, assetInfo.FileName);
    }

    /// <summary>
    /// Both the joined path and the base are normalised with GetFullPath, and the base is given a
    /// trailing separator so that a sibling folder like "res2" does not count as inside "res". A
    /// name such as "../x" throws ArgumentException. The returned path is the plain joined string,
    /// not the normalised one.
    /// </summary>
    private static string CombineInDir(string baseDir, string fileName)
    {
        string path = baseDir + fileName;
        string basePath = Path.GetFullPath(baseDir);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar;
        }
        string fullPath = Path.GetFullPath(path);
        if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
        {
            throw new ArgumentException("Asset file name leaves its directory: " + fileName);
        }
        return path;
    }

    public string GetLocalWWWPath(AssetInfo assetInfo)
    {
        return "file://" + GetLocalPath(assetInfo);
    }

    public string GetNetPath(AssetInfo assetInfo)
    {
        string path = assetInfo.FileName;
        string netPath = AppDefine.ResURL + path;
        // The platform branch uses ResPlatformURL, which currently returns ResURL.
        if (!assetInfo.IgnorePlatform)
        {
            netPath = AppDefine.ResPlatformURL + path;
        }
        // Adds "?v=" and the current ticks, so each call yields a different URL.
        return netPath + "?v=" + DateTime.Now.Ticks;
    }

    /// <summary>
    /// Returns a platform folder name ending in "/", or an empty string on platforms not listed.
    /// </summary>
    private string GetTargetPlatformDir()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return "StandaloneWindows/";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            return "Android/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "iOS/";
        }
        return String.Empty;
    }
}
