/*
 * Stores a per-product timestamp in PlayerPrefs under the type name followed by the product ID;
 * for example, collect and 12 give the key collect12.
 */
using UnityEngine;

/// <summary>
/// 本地存储时间
/// </summary>
public class ProductLocalSaveTime
{
    public enum EType
    {
        collect,
        cached
    }

    public static void SaveTime(EType etype,uint productId)
    {
        int time = (int)AppDefine.TimeNowStamp;
        PlayerPrefs.SetInt(etype.ToString() + productId,time);
    }

    public static int GetTime(EType etye,uint productId)
    {
        return PlayerPrefs.GetInt(etye.ToString() + productId, 0);
    }

    public static void CancelSave(EType etype, uint productId)
    {
        // Clearing writes 0, the same value GetTime returns for a missing key.
        PlayerPrefs.SetInt(etype.ToString() + productId, 0);
    }
	
}
