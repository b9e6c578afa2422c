/*
 * Maps file extensions to EAssetType: six image extensions map to Texture, .prefab maps to Prefab,
 * and any other extension resolves to None.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetUtility
{
    private Dictionary<string, EAssetType> mDic = new Dictionary<string, EAssetType>();
    public AssetUtility()
    {
        mDic.Add(".tga", EAssetType.Texture);
        mDic.Add(".png", EAssetType.Texture);
        mDic.Add(".jpg", EAssetType.Texture);
        mDic.Add(".bmp", EAssetType.Texture);
        mDic.Add(".dds", EAssetType.Texture);
        mDic.Add(".psd", EAssetType.Texture);
		
		mDic.Add(".prefab", EAssetType.Prefab);
		
    }

    /// <summary>
    /// 通过扩展名查找类型
    /// </summary>
    public EAssetType GetAssetType(string filePath)
    {
        EAssetType type = EAssetType.None;
        // Each key is tested as a suffix of the whole path, case-sensitively, so "a.PNG" yields
        // None.
        foreach (KeyValuePair<string, EAssetType> each in mDic)
        {
            if (filePath.EndsWith(each.Key))
            {
                type = each.Value;
                break;
            }
        }
        return type;
    }

    /// <summary>
    /// This is an exact key lookup, so the argument needs its leading dot: ".png" hits and "png"
    /// misses.
    /// </summary>
    public EAssetType GetAssetTypeByExtension(string extension)
    {
        EAssetType type = EAssetType.None;
        mDic.TryGetValue(extension, out type);
        return type;
    }


}
