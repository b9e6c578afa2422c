/*
 * Resolves asset paths for IAssetPath. Local and temp paths are the same file under
 * AppDefine.ResDir, and the net path points into the build's streaming assets, inside a
 * per-platform folder unless the asset ignores platform.
 */
using UnityEngine;

public class DebugAssetPath : IAssetPath
{
    public DebugAssetPath()
    {

    }

    public string GetLocalPath(AssetInfo assetInfo)
    {
        return AppDefine.ResDir + assetInfo.FileName;
    }

    public string GetTempPath(AssetInfo assetInfo)
    {
        return GetLocalPath(assetInfo);
    }

    public string GetLocalWWWPath(AssetInfo assetInfo)
    {
        return "file://" + GetLocalPath(assetInfo);
    }

    public string GetNetPath(AssetInfo assetInfo)
    {
        string netPath = StreamingAssetPath + assetInfo.FileName;
        if(!assetInfo.IgnorePlatform)
        {
            netPath = StreamingAssetPath + GetTargetPlatformDir() + assetInfo.FileName;

        }
        return netPath;
    }

    private string StreamingAssetPath
    {
        get
        {
            // The default covers the editor and desktop; Android reads from inside the APK through
            // a jar URL, and iOS reads from the bundle's Raw folder.
            string path = "file://" + Application.streamingAssetsPath + "/";

            if (Application.platform == RuntimePlatform.Android)
            {
                path = "jar:file://" + Application.dataPath + "!/assets/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                path = "file://" + Application.dataPath + "/Raw/";
            }

            return path;
        }
    }
    private string GetTargetPlatformDir()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return "StandaloneWindows/";
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            return "Android/";
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "iOS/";
        }

        // Platforms without a case get no subfolder, so their net path matches the IgnorePlatform
        // form.
        return string.Empty;
    }


}
