/*
 * Shows one product's detail page from the ProductInfo passed in as window data. InitUI runs on
 * every show and refresh: it fills the labels, starts a preview texture load and a scan-count
 * request, and reads the collect and cache state. The button handlers open the scan, web, search
 * and login windows, toggle the favourite through ActionCollect, delete the local cache, or copy
 * and share the product code. mAssetlInfo and mProductInfo are cleared on hide. The asynchronous
 * callbacks compare them with the values they captured, so a late reply does not write into a page
 * that now shows another product or none.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class UIFindDetail_Ctrl: UIWindowBase
{
    public override UIFlag UIID
    {
        get { return UIFlag.UI_Find_Detail; }
    }

    [SerializeField]
    private RawImage m_PreviewImage;

    [SerializeField]
    private Text m_TextTitle;

    [SerializeField]
    private Text m_ProductType;

    [SerializeField]
    private Text m_TextIntro;

    [SerializeField]
    private Text m_TextCache;

    [SerializeField]
    private Text m_TextCollect;

    [SerializeField]
    private Image m_ImageCollect;

    [SerializeField]
    private Sprite m_SpriteCollect1;
    [SerializeField]
    private Sprite m_SpriteCollect2;
    
    [SerializeField]
    private GameObject m_sharepanel;
    
    [SerializeField]
    private Text m_TextCode;
    
    [SerializeField]
    private Text m_TextSign;

    [SerializeField]
    private Text m_TextScan;

    /// <summary>
    /// Handle of the preview texture bundle. InitUI replaces it on each run, and it is unloaded on
    /// hide or before the next load; its identity is what the load callback checks.
    /// </summary>
    private AssetInfo mAssetlInfo;

    /// <summary>
    /// Current product, cast from Data in InitUI. It is null after hide, which is how the
    /// scan-count callback tells that the page is gone.
    /// </summary>
    private GameConfigInfo.ProductInfo mProductInfo = null;

    /// <summary>
    /// Drives the label and sprite chosen in SetCollectText.
    /// </summary>
    private bool mHasCollect = false;

    /// <summary>
    /// Drives SetCacheText and gates OnClickCached, which does nothing while it is false.
    /// </summary>
    private bool mHasCache = false;

    /// <summary>
    /// Copy of the intro that textIntroEnd writes back to the label; it stays empty until a product
    /// is shown.
    /// </summary>
    private string mIntroTxt = string.Empty;

    /// <summary>
    /// Search term used by OnClickSearchTag; InitUI assigns it only when the product's Sign is
    /// non-empty.
    /// </summary>
    private string signStr = string.Empty;

    /// <summary>
    /// Ignores val and rewrites the intro label from mIntroTxt, unless no intro has been stored
    /// yet.
    /// </summary>
    public void textIntroEnd(string val)
    {
        if(mIntroTxt != string.Empty)
        {
            m_TextIntro.text = mIntroTxt;
        }
    }

    public override void OnShowWnd()
    {
        InitUI();
        Debug.Log("OnShowWnd1");
        ADMgr.instance.ShowBannerAd(true);
        Debug.Log("OnShowWnd2");
        // A product with Vip 0 or less also shows the spot ad; a VIP product shows only the
        // banner.
        if(mProductInfo.Vip <= 0)
        {
            Debug.Log("OnShowWnd3");
            ADMgr.instance.ShowSpotAd(true);
            Debug.Log("OnShowWnd4");
        }

        Debug.Log("OnShowWnd5");
        // The share panel starts closed on every show.
        m_sharepanel.SetActive(false);
        base.OnShowWnd();

    }

    public override void OnHideWnd()
    {
        ADMgr.instance.ShowBannerAd(false);
        if (mAssetlInfo != null)
        {
            GameManager.Instance.ResMgr.UnloadAssetBundle(mAssetlInfo);
        }
        // With mAssetlInfo cleared, a preview load still in flight fails the identity check in
        // InitUI's callback and never reaches OnLoadEnd.
        mAssetlInfo = null;
        mProductInfo = null;
        m_PreviewImage.texture = null;
        base.OnHideWnd();
    }

    private void OnLoadEnd(AssetBundleInfo abInfo)
    {
        if (null != abInfo &&  mAssetlInfo != null)
        {
            // The texture is requested at 750 by 300.
            m_PreviewImage.texture = abInfo.GetTexture(750, 300);
        }
    }

    public void OnClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }

    public void OnClickPlay()
    {

            // A VIP product goes through ShowPtCast unless AppDefine.IsInMyView is set, and the
            // scan window opens only from its callback, after the use type is set to vipRes; every
            // other case opens the scan window directly with the product.
            if(mProductInfo.Vip > 0 && !AppDefine.IsInMyView)
            {
                AppDefine.ShowPtCast(this, ActionUsePt.EType.vipRes, () =>
                {
                    UIScan_Ctrl.SetUsePtType(ActionUsePt.EType.vipRes);
                    GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Scan, this, mProductInfo);
                });
            }else{
                GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Scan, this, mProductInfo);
            }   

    }

    public void OnClickDetail()
    {
        if (null != mProductInfo)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Webview, this, mProductInfo.URL);
        }
    }

    public void OnClickCached()
    {
        if (mHasCache)
        {
            // Deletes this product's entry under the current cache session, then flips the flag
            // and label without checking the file again.
            GameManager.Instance.CacheConfig.DelCache(GameManager.Instance.CacheConfig.CacheSessionID,mProductInfo.ID);
            GameManager.Instance.UIMgr.tipInfo().showTip("清除成功！");
            mHasCache = false;
            SetCacheText();
        }
    }

    public void OnClickCollect()
    {
        if (!AppDefine.HasLogin())
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, this);
        }
        else
        {
            // mHasCollect picks remove or add; the two requests differ only in sendAdd. State
            // flips only on an empty error and while the page still shows the product the request
            // was sent for, and the text is refreshed either way.
            var product = mProductInfo;
            if (mHasCollect)
            {
                var req = new ActionCollect();
                req.sendUid = GameManager.Instance.DataMgr.userData.ackData.ID;
                req.sendProductId = (int)mProductInfo.ID;
                req.sendAdd = false;
                NetHttp.Instance.Send(req, (action) =>
                {
                    if (string.IsNullOrEmpty(req.ackData.error))
                    {
                        GameManager.Instance.DataMgr.userData.SetData(req.ackData.userData);
                        if (product == mProductInfo)
                            mHasCollect = false;
                        GameManager.Instance.UIMgr.tipInfo().showTip("取消收藏成功！");
                        // Uses the captured product, so the local save time is cancelled for the
                        // product the request was sent for, even if the page has moved on.
                        ProductLocalSaveTime.CancelSave(ProductLocalSaveTime.EType.collect, product.ID);
                    }
                    else
                    {
                        GameManager.Instance.UIMgr.tipInfo().showTip("取消收藏失败！");
                    }
                    SetCollectText();
                });
            }
            else
            {
                var req = new ActionCollect();
                req.sendUid = GameManager.Instance.DataMgr.userData.ackData.ID;
                req.sendProductId = (int)mProductInfo.ID;
                req.sendAdd = true;
                NetHttp.Instance.Send(req, (action) =>
                {
                    if (string.IsNullOrEmpty(req.ackData.error))
                    {
                        if (product == mProductInfo)
                            mHasCollect = true;
                        GameManager.Instance.DataMgr.userData.SetData(req.ackData.userData);
                        GameManager.Instance.UIMgr.tipInfo().showTip("收藏成功！");
                        // The save time is recorded under the captured product for the same
                        // reason.
                        ProductLocalSaveTime.SaveTime(ProductLocalSaveTime.EType.collect,product.ID);
                    }
                    else
                    {
                        GameManager.Instance.UIMgr.tipInfo().showTip("收藏失败！");
                    }
                    SetCollectText();
                });
            }
        }

    }
    
    public void OnClickSearchTag()
    {
        // The search window is shown first so that FindUI can return it. Its input is then filled
        // with signStr, a search is run, and two-code mode is set from the same sign.
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Search, this, mProductInfo);
        var ui = GameManager.Instance.UIMgr.FindUI(UIFlag.UI_Search) as UI_SearchCtrl;
        if(null != ui){
            ui.m_Input.text = signStr;
            ui.OnClickSearch();
            ui.changeTwoCodeMode(signStr);
        }


    }
    
    private void InitUI()
    {
        // If Data is not a ProductInfo, mProductInfo stays null and all of the setup below is
        // skipped.
        mProductInfo = Data as GameConfigInfo.ProductInfo;
        if (mProductInfo != null)
        {
            // A refresh while shown releases the preview loaded at the last show or refresh.
            if (mAssetlInfo != null)
            {
                GameManager.Instance.ResMgr.UnloadAssetBundle(mAssetlInfo);
            }
            mAssetlInfo = new AssetInfo();
            mAssetlInfo.FileName = mProductInfo.PreviewTex;
            // A load that ends after the page was hidden or shows another product is dropped.
            AssetInfo loadInfo = mAssetlInfo;
            GameManager.Instance.ResMgr.LoadTexture(mAssetlInfo, (AssetBundleInfo abInfo) =>
            {
                if (loadInfo == mAssetlInfo)
                {
                    OnLoadEnd(abInfo);
                }
            });

            m_TextTitle.text = mProductInfo.Title;

            m_TextIntro.text = mProductInfo.Intro;
            mIntroTxt = mProductInfo.Intro;
            m_ProductType.text = Utility.Util.GetProducEnumName((EProductType)(mProductInfo.ProductType));
            // An empty sign hides the label; otherwise the label shows the sign with a leading
            // '#', so a sign of abc shows as #abc.
            if(mProductInfo.Sign == string.Empty){
                m_TextSign.gameObject.SetActive(false);
            }else {
                m_TextSign.gameObject.SetActive(true);
                m_TextSign.text = "#"+mProductInfo.Sign; 
                signStr = mProductInfo.Sign;
            }
             
            // Reset first, so a logged-out user or a product missing from the user's collection
            // shows the add state; the SetCollectText call near the end covers both outcomes.
            mHasCollect = false;
            if (AppDefine.HasLogin() && GameManager.Instance.DataMgr.userData.IsCollect(mProductInfo.ID))
            {
                mHasCollect = true;
                SetCollectText();
            }
            // Placeholder count of 0 until the ActionGetScan reply replaces it; a reply for an
            // earlier product is dropped.
            m_TextScan.text = "浏览（0）";

            var action = new ActionGetScan();
            action.sendProductId = mProductInfo.ID.ToString();
            NetHttp.Instance.Send(action, (act) =>
            {
                if (mProductInfo != null && action.sendProductId == mProductInfo.ID.ToString())
                    m_TextScan.text = string.Format("浏览（{0}）",action.ackData.count);
            });

            // Cache state is whether the file named by GetFileName already exists locally.
            mHasCache = HasCache();
            SetCacheText();

            SetCollectText();
            m_TextCode.text = mProductInfo.Code;
        }

    }

    public override void OnRefreshWnd()
    {
        InitUI();
    }

    private void SetCacheText()
    {
        m_TextCache.text = mHasCache ? "清除缓存" : "未缓存";
        // Cached shows blue (0, 160, 255); uncached shows grey (150, 150, 150).
        m_TextCache.color = mHasCache ? new Color(0, 160f / 255f, 1f) : new Color(150f / 255f, 150f / 255f, 150f / 255f);
    }

    private void SetCollectText()
    {
        m_TextCollect.text = mHasCollect ? "取消收藏" : "收藏";
        // m_SpriteCollect1 marks the collected state and m_SpriteCollect2 the uncollected one.
        m_ImageCollect.sprite = mHasCollect ? m_SpriteCollect1 : m_SpriteCollect2;
    }

    private bool HasCache()
    {
        // A throwaway AssetInfo used only to ask ResMgr whether the file exists; nothing is
        // loaded.
        var assetInfo = new AssetInfo();
        assetInfo.FileName = mProductInfo.GetFileName();
        return GameManager.Instance.ResMgr.IsFileExit(assetInfo);
    }

    public void onClickShowShare()
    {
        // The tip stays for 2.5 seconds while the shown code text is copied to the clipboard and
        // the share panel opens.
        GameManager.Instance.UIMgr.tipInfo().showTip("邀请码已复制!", Color.black, 2.5f);
        PlatformInstance.CopyToClipboard(m_TextCode.text);
        m_sharepanel.SetActive(true);
    }
    
    public void onClickCloseShare()
    {
         m_sharepanel.SetActive(false);
    }

    public void onClickShare(int index)
    {
         // index is passed through to ShareManager together with the product code.
         ShareManager.inst.shareContentText(index,mProductInfo.Code);
    }
}
