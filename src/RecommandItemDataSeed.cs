/*
 * Returns the Shouye-type products sorted so that those with a URL come first, each group in
 * ascending ID order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 推荐页面数据获取对象
/// </summary>
public class RecommandItemDataSeed : IItemDataSeed
{
    public List<GameConfigInfo.ProductInfo> GetListInfo()
    {
        ProductTypeItemDataSeed seed = new ProductTypeItemDataSeed(EProductType.Shouye);
        List<GameConfigInfo.ProductInfo> listProduct = seed.GetListInfo();

        // ID 7 with a URL precedes ID 3 without one, while IDs 3 and 7 that both have URLs stay in
        // the order 3, 7.
        listProduct.Sort(delegate(GameConfigInfo.ProductInfo info1, GameConfigInfo.ProductInfo info2)
        {
            if (!string.IsNullOrEmpty(info1.URL) && string.IsNullOrEmpty(info2.URL))
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(info2.URL) && string.IsNullOrEmpty(info1.URL))
            {
                return 1;
            }

            return info1.ID.CompareTo(info2.ID);
        });

        return listProduct;
    }
}
