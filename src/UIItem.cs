/*
 * A cell of a looping scroll list that shows one product. ScrollCellIndex binds the product, and
 * OnInitItem takes the window and delete handler from the list's attach data. The preview texture
 * loads asynchronously. mAssetlInfo is the one asset the cell holds, and ReleaseRes unloads it
 * before every rebind, refresh or hide. When the handler reports delete mode, the delete button
 * shows and a click opens nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIItem : LoopScrollItem
{
    public RawImage m_RawBg;
    public Text m_TextName;
    public Text m_TextFilter;
    public GameObject m_BtnDel;
    public GameObject m_VipFlag;
    public LayoutElement m_layout;

    private AssetInfo mAssetlInfo;
    private GameConfigInfo.ProductInfo mProductInfo;
    protected UIWindowBase m_Window;

    private IDeleteItemHandler m_DelHandler;

    /// <summary>
    /// Passes the bound product's ID to the delete handler, if one is attached.
    /// </summary>
    public void OnClickDelete()
    {
        if (m_DelHandler != null)
        {
            m_DelHandler.OnDelete(mProductInfo.ID);
        }
    }

    public override void ScrollCellIndex(int index, object obj)
    {
        // Releasing first keeps a reused cell from holding the previous product's bundle; an obj
        // that is not a ProductInfo binds null.
        ReleaseRes();
        mProductInfo = obj as GameConfigInfo.ProductInfo;
        _Init(mProductInfo);
    }

    private void _Init(GameConfigInfo.ProductInfo info)
    {
        if (info != null)
        {
            // Size follows the screen width; with s_ScreenW 1080 and PicRatio 0.5, the cell is
            // 1080 by 540.
            m_layout.preferredWidth = UI_MainMenuCtrl.s_ScreenW;
            m_layout.preferredHeight = UI_MainMenuCtrl.s_ScreenW * UI_MainMenuCtrl.PicRatio;
            m_TextName.text = info.Title;
            m_TextFilter.text = Utility.Util.GetProducEnumName((EProductType)info.ProductType);
            // The image stays hidden until OnLoadEnd receives a non-null texture.
            m_RawBg.gameObject.SetActive(false);

            if (m_VipFlag != null)
            {
                m_VipFlag.SetActive(info.Vip > 0);
            }


            mAssetlInfo = new AssetInfo();
            mAssetlInfo.FileName = info.PreviewTex;
            // A load that ends after the item was hidden or bound to another product is dropped.
            AssetInfo loadInfo = mAssetlInfo;
            GameManager.Instance.ResMgr.LoadTexture(mAssetlInfo, (AssetBundleInfo abInfo) =>
            {
                if (loadInfo == mAssetlInfo)
                {
                    OnLoadEnd(abInfo);
                }
            });
        }

        // Delete-button visibility is set on every bind, even for a null product.
        if (m_BtnDel != null)
        {
            m_BtnDel.SetActive(ShowDelBtn());
        }
    }

    void OnLoadEnd(AssetBundleInfo abInfo)
    {
        if (abInfo != null)
        {
            Texture2D ss = abInfo.GetTexture(750, 300);
            if (ss != null)
            {
                m_RawBg.texture = ss;
                m_RawBg.gameObject.SetActive(true);
            }
        }

          
    }

    /// <summary>
    /// Attach entry 0 is taken as the window and entry 1 as the delete handler; an entry of another
    /// type becomes null.
    /// </summary>
    public override void OnInitItem(List<object> attachDataList)
    {
        if (attachDataList != null)
        {
            if (attachDataList.Count > 0)
            {
                m_Window = attachDataList[0] as UIWindowBase;
            }

            if (attachDataList.Count > 1)
            {
                m_DelHandler = attachDataList[1] as IDeleteItemHandler;
            }
        }

    }

    public override void RefreshItem()
    {
        ReleaseRes();
        _Init(mProductInfo);
    }

    public override void HideItem()
    {
        ReleaseRes();
    }

    /// <summary>
    /// Delete mode is on only when a handler exists and reports InDelState.
    /// </summary>
    private bool ShowDelBtn()
    {
        bool show = false;
        if (m_DelHandler != null)
        {
            show = m_DelHandler.InDelState;
        }

        return show;
    }

    /// <summary>
    /// Clears the image and unloads only when an asset is held; setting mAssetlInfo to null is what
    /// the load callback in _Init compares against.
    /// </summary>
    private void ReleaseRes()
    {
        if (mAssetlInfo != null)
        {
            m_RawBg.texture = null;
            GameManager.Instance.ResMgr.UnloadAssetBundle(mAssetlInfo);
            m_RawBg.gameObject.SetActive(false);
        }

        mAssetlInfo = null;
    }

    /// <summary>
    /// In delete mode a click does nothing; otherwise it opens the detail window for the bound
    /// product when a window is attached.
    /// </summary>
    public void OnClickItem()
    {
        if (ShowDelBtn())
        {

        }
        else
        {
            if (m_Window != null)
            {
                GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find_Detail, m_Window, mProductInfo);
            }
        }
    }
}
