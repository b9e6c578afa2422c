/*
 * Lists the products that the current cache session's user has cached, newest first. It scans
 * every configured product, keeps the non-deleted ones the user has, and sorts them by the user's
 * stored time in descending order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 我的缓存
/// </summary>
public class MyCacheItemDataSeed : IItemDataSeed
{
    public MyCacheItemDataSeed()
    {
    }

    public List<GameConfigInfo.ProductInfo> GetListInfo()
    {
        List<GameConfigInfo.ProductInfo> retList = new List<GameConfigInfo.ProductInfo>();
        Dictionary<GameConfigInfo.ProductInfo, uint> productTimeDic = new Dictionary<GameConfigInfo.ProductInfo, uint>();
        CacheUser user = GameManager.Instance.CacheConfig.GetUser(GameManager.Instance.CacheConfig.CacheSessionID);
        if (user != null)
        {
            GameConfigInfo.ProductInfo[] info = GameManager.Instance.DataMgr.Config.Product;
            foreach (GameConfigInfo.ProductInfo it in info)
            {
                if (user.HasProduct(it.ID))
                {
                    if (!it.IsDel)
                    {
                        // Times are keyed by product object so the sort can look them up; with no
                        // user the list stays empty and sorting does nothing.
                        productTimeDic[it] = user.GetProductTime(it.ID);
                        retList.Add(it);
                    }
                }
            }
        }

        retList.Sort(delegate(GameConfigInfo.ProductInfo a, GameConfigInfo.ProductInfo b)
        {
            // Comparing b before a gives descending order, so times 200 and 100 put the 200
            // product first.
            return productTimeDic[b].CompareTo(productTimeDic[a]);
        });

        return retList;
    }
}
