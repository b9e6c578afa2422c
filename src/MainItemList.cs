/*
 * Lays out a plain list of MainPageItem views under this transform. ShowList resets a lazily built
 * UIItemCache and binds one pooled item per product from the seed. RefreshList and Hide pass
 * through to every bound item. Init stores the window that each item receives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainItemList : MonoBehaviour
{
    [SerializeField]
    private MainPageCtrl m_Ctrl;
    [SerializeField]
    private GameObject m_ItemPrefab;
    private UI_MainMenuCtrl m_Window;
    private UIItemCache<MainPageItem> m_ItemCache;

    /// <summary>
    /// Built on first access rather than in a field initializer, because it needs the serialized
    /// prefab and this transform.
    /// </summary>
    private UIItemCache<MainPageItem> ItemCache
    {
        get
        {
            if (m_ItemCache == null)
            {
                m_ItemCache = new UIItemCache<MainPageItem>(m_ItemPrefab, this.transform);
            }
            return m_ItemCache;
        }
    }

    private List<MainPageItem> m_ListItem = new List<MainPageItem>();

    public void Init(UI_MainMenuCtrl window)
    {
        m_Window = window;
    }

    public void ShowList(IItemDataSeed seed)
    {
        // The cache is reset and the bound list emptied before rebinding; a null product list
        // leaves nothing bound.
        ItemCache.ResetCache();
        m_ListItem.Clear();
        List<GameConfigInfo.ProductInfo> listProductInfo = seed.GetListInfo();
        if (listProductInfo != null)
        {
            MainPageItem item = null;
            for (int i = 0; i < listProductInfo.Count; i++)
            {
                item = ItemCache.OccupyItem();
                // A null from the cache skips that product, so m_ListItem can hold fewer items
                // than there are products.
                if (item != null)
                {
                    item.Init(listProductInfo[i], m_Window);
                    m_ListItem.Add(item);
                }
            }
        }
    }

    public void RefreshList()
    {
        foreach( MainPageItem it in m_ListItem )
        {
            it.RefreshItem();
        }
    }

    public void Hide()
    {
        foreach (MainPageItem it in m_ListItem)
        {
            it.HideItem();
        }
    }
}
