/*
 * Builds the product list from a copied list of product IDs in reverse order, so IDs [5, 9, 2]
 * yield products 2, 9, 5. Any ID without a config entry or with a deleted product is skipped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 我的旗拍
/// </summary>
public class MyQiPaiItemDataSeed : IItemDataSeed
{
    private List<uint> m_ListProductId = new List<uint>();

    public MyQiPaiItemDataSeed( List<uint> listID )
    {
        m_ListProductId.Clear();
        // The IDs are copied here, and GetListInfo reads this snapshot.
        m_ListProductId.AddRange(listID);
    }

    public List<GameConfigInfo.ProductInfo> GetListInfo()
    {
        List<GameConfigInfo.ProductInfo> retList = new List<GameConfigInfo.ProductInfo>();

        for (int i = m_ListProductId.Count - 1; i >= 0; i--)
        {
            GameConfigInfo.ProductInfo info = GameManager.Instance.DataMgr.Config.GetProduct(m_ListProductId[i]);
            if (info != null)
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
