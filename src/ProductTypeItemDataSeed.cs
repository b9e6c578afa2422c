/*
 * Holds one product type and returns the config's list for that type on each GetListInfo call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 按分类查找产品列表
/// </summary>
public class ProductTypeItemDataSeed : IItemDataSeed
{
    private EProductType m_Type;
    public ProductTypeItemDataSeed( EProductType productType )
    {
        m_Type = productType;
    }

    public List<GameConfigInfo.ProductInfo> GetListInfo( )
    {
        return GameManager.Instance.DataMgr.Config.GetListInfo(m_Type);
    }
}
