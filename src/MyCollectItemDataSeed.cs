/*
 * Turns a copied list of product IDs into product infos, walking the IDs from last to first so the
 * last ID comes first. IDs that the config lacks or marks deleted are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 我的收藏
/// </summary>
public class MyCollectItemDataSeed : IItemDataSeed
{
    private List<uint> m_ListProductId = new List<uint>();

    public MyCollectItemDataSeed( List<uint> listID )
    {
        m_ListProductId.Clear();
        // The IDs are copied, so later changes to the caller's list do not reach this seed.
        m_ListProductId.AddRange(listID);
    }

    public List<GameConfigInfo.ProductInfo> GetListInfo()
    {
        List<GameConfigInfo.ProductInfo> retList = new List<GameConfigInfo.ProductInfo>();

        for( int i = m_ListProductId.Count - 1; i >= 0; i-- )
        {
            GameConfigInfo.ProductInfo info = GameManager.Instance.DataMgr.Config.GetProduct(m_ListProductId[i]);
            if ( info != null )
            {
                if (!info.IsDel)
                {
                    retList.Add(info);
                }
            }
        }

        return retList;
    }
}
