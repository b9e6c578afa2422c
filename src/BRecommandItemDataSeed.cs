/*
 * Supplies a product list by asking a ProductTypeItemDataSeed for EProductType.Tuijian and
 * returning its result unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// B端推荐页面数据获取对象
/// </summary>
public class BRecommandItemDataSeed : IItemDataSeed
{
    public List<GameConfigInfo.ProductInfo> GetListInfo()
    {
        ProductTypeItemDataSeed seed = new ProductTypeItemDataSeed(EProductType.Tuijian);
        List<GameConfigInfo.ProductInfo> listProduct = seed.GetListInfo();

        return listProduct;
    }
}
