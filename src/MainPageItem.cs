/*
 * List cell that sizes itself to the screen width, fills in title, type name and VIP flag, and
 * loads a preview texture in the background. Every rebind or hide first unloads the previous asset
 * bundle. Clearing mAssetlInfo makes any pending load callback drop its result.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPageItem : UICacheItemBase
{
  
    public RawImage m_RawBg;
    public Text m_TextName;
    public Text m_TextFilter;
    public GameObject m_VipFlag;
    public LayoutElement m_layout;

    AssetInfo mAssetlInfo = null;
    GameConfigInfo.ProductInfo mProductInfo;

    protected UIWindowBase m_Window;

    /// <summary>
    /// Releases the old preview before binding, so a reused cell never shows or keeps the previous
    /// product's texture.
    /// </summary>
    public void Init(GameConfigInfo.ProductInfo info, UIWindowBase window)
    {
        ReleaseRes();
        mProductInfo = info;
        m_Window = window;
        _Init(mProductInfo);
    }

    void _Init(GameConfigInfo.ProductInfo info)
    {
        if (info != null)
        {
            // get rect
            m_layout.preferredWidth = UI_MainMenuCtrl.s_ScreenW;
            // The height follows the picture ratio; a 1080-wide screen with a ratio of 0.5 gives
            // 540.
            m_layout.preferredHeight = UI_MainMenuCtrl.s_ScreenW * UI_MainMenuCtrl.PicRatio;

            m_TextName.text = info.Title;
            m_TextFilter.text = Utility.Util.GetProducEnumName((EProductType)info.ProductType);
            // The background stays hidden until a texture arrives, so no stale image shows while
            // loading.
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
    }

    void OnLoadEnd(AssetBundleInfo abInfo)
    {
        if (abInfo != null)
        {
            Texture2D t = abInfo.GetTexture(750, 300);
            if (t != null)
            {
                m_RawBg.texture = t;
                m_RawBg.gameObject.SetActive(true);
            }
        }
    }
    public void RefreshItem()
    {
        ReleaseRes();
        _Init(mProductInfo);
    }
    public void HideItem()
    {
        ReleaseRes();
    }

    void ReleaseRes()
    {
        // A bundle is unloaded only when a load was started; otherwise just the reference is
        // cleared.
        if (mAssetlInfo != null)
        {
            m_RawBg.texture = null;
            GameManager.Instance.ResMgr.UnloadAssetBundle(mAssetlInfo);
            m_RawBg.gameObject.SetActive(false);
        }
        mAssetlInfo = null;
    }

    public void OnClickItem()
    {
        // Without a window from Init, the click does nothing.
        if (m_Window != null)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find_Detail, m_Window, mProductInfo);
        }
    }
}
