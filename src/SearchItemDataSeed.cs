/*
 * Matches a lowercased search string against every configured product and returns the non-deleted
 * matches in config order. Products with ShowInList false are found only by a substring of their
 * code. Listed products also match an exact ID or sign, or a substring of the title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 查找表
/// </summary>
public class SearchItemDataSeed : IItemDataSeed
{
    private string mSearch;
    public SearchItemDataSeed( string searchName )
    {
        // Lowercased once here, and Check lowercases each product field, so matching ignores case.
        mSearch = searchName.ToLower();
    }

    public List<GameConfigInfo.ProductInfo> GetListInfo()
    {
        List<GameConfigInfo.ProductInfo> retList = new List<GameConfigInfo.ProductInfo>();
        GameConfigInfo.ProductInfo[] info = GameManager.Instance.DataMgr.Config.Product;
        foreach( GameConfigInfo.ProductInfo it in info )
        {
            if ( Check( it ) )
            {
                if (!it.IsDel)
                {
                    retList.Add(it);
                }
            }
        }

        return retList;
    }

    private bool Check( GameConfigInfo.ProductInfo productInfo )
    {
        bool can = false;
        // An empty search matches nothing.
        if (!string.IsNullOrEmpty(mSearch))
        {
            if (!productInfo.ShowInList)
            {
                if (productInfo.Code.ToLower().Contains(mSearch))
                {
                    can = true;
                }
            }
            else
            {
                // ID and sign must equal the search, while code and title need only contain it;
                // search 12 matches ID 12 but not ID 120, yet it matches any title containing 12.
                if (productInfo.ID.ToString().ToLower().Equals(mSearch))
                {
                    can = true;
                }
                else if (productInfo.Sign.ToLower().Equals(mSearch))
                {
                    can = true;
                }
                else if (productInfo.Code.ToLower().Contains(mSearch))
                {
                    can = true;
                }
                else if (productInfo.Title.ToLower().Contains(mSearch))
                {
                    can = true;
                }
            }
        }

        return can;
    }
}
