using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Fetches one asset. mBytes keeps the bytes from the last Load call that asked for them.
/// </summary>
public class AssetDown
{
    private byte[] mBytes = null;
    private IAssetPath mAssetPath = null;
    public AssetDown(IAssetPath assetPath)
    {
        mAssetPath = assetPath;
    }

    /// <summary>
    /// Downloads when the local file is missing or its MD5 differs, or whenever getBytes is true,
    /// even if the local copy matches. The comparison is ordinal, so letter case in the stored MD5
    /// matters. On a download error the problem is only logged and nothing is saved; if getBytes is
    /// true, mBytes becomes null.
    /// </summary>
    public IEnumerator Load(AssetInfo assetInfo, bool getBytes)
    {
        string path = mAssetPath.GetLocalPath(assetInfo);
        bool needDown = false;
        if (!File.Exists(path))
        {
            needDown = true;
        }
        else
        {
            string md5String = Utility.Util.md5file(path);
            if (!md5String.Equals(assetInfo.MD5))
            {
                needDown = true;
            }
        }
        if ((needDown) || (getBytes))
        {
            string netPath = mAssetPath.GetNetPath(assetInfo);
            using (WWW www = new WWW(netPath))
            {
                // Yields once per frame until the request finishes.
                while (!www.isDone)
                {
                    yield return null;
                }
                if (!String.IsNullOrEmpty(www.error))
                {
                    Debug.Log(String.Format("{0}:{1}", netPath, www.error));
                    if (getBytes)
                    {
                        mBytes = null;
                    }
                }
                else
                {
                    if (needDown)
                    {
                        SaveFile(www.bytes, path);
                    }
                    if (getBytes)
                    {
                        mBytes = www.bytes;
                    }
                }
            }
        }
    }

    public byte[] GetBytes()
    {
        return mBytes;
    }

    /// <summary>
    /// FileStream throws if the target folder does not exist.
    /// </summary>
    private void SaveFile(byte[] bytes, string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        Debug.Log(String.Format("{0}:{1}", path, DateTime.Now));
        FileStream fs = new FileStream(path, FileMode.Create);
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();
    }
}
