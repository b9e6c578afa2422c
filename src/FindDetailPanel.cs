/*
 * Shows the detail card for one product. OnRefreshWnd binds a ProductInfo, loads its preview
 * texture, fills the texts and sets the collect, cache and view-count states. The click handlers
 * then act on that bound product through GameManager's UI, cache and data managers and through
 * NetHttp. mProductInfo is the state every handler reads. The preview and view-count callbacks
 * check it so that late results for an earlier product are dropped. mHasCollect and mHasCache
 * drive the texts set by SetCollectText and SetCacheText.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindDetailPanel : MonoBehaviour
{
    #region prefab variable
    [SerializeField]
    private UI_MainMenuCtrl m_MainMenuCtrl;

    private MainPageFind mainPage;

    [SerializeField]
    RawImage m_PreviewImage;

    [SerializeField]
    Text m_TextTitle;

    [SerializeField]
    Text m_ProductType;

    [SerializeField]
    Text m_TextIntro;

    [SerializeField]
    Text m_TextCache;

    [SerializeField]
    Text m_TextCollect;

    [SerializeField]
    Image m_ImageCollect;

    [SerializeField]
    Sprite m_SpriteCollect1;

    [SerializeField]
    Sprite m_SpriteCollect2;

    [SerializeField]
    GameObject m_sharepanel;

    [SerializeField]
    Text m_TextCode;

    [SerializeField]
    Text m_TextSign;

    [SerializeField]
    Text m_TextScan;

    #endregion

    private AssetInfo mAssetlInfo;
    private GameConfigInfo.ProductInfo mProductInfo;

    private string mIntroTxt = string.Empty;
    private bool mHasCollect;
    private bool mHasCache;

    private string signStr;

    /// <summary>
    /// Puts back the intro cached at the last refresh whenever it is non-empty, regardless of val.
    /// </summary>
    public void textIntroEnd(string val)
    {
        if (mIntroTxt != string.Empty)
        {
            m_TextIntro.text = mIntroTxt;
        }
    }

    public void Init(MainPageFind page)
    {
        mainPage = page;
    }

    public void UpdatePos(Vector3 pos, Vector3 scale)
    {
        transform.localPosition = pos;
        transform.localScale = scale;
    }

    public void OnShowWnd()
    {
        this.gameObject.SetActive(true);

        // Each show starts with the share panel closed.
        m_sharepanel.SetActive(false);
    }

    public void OnHideWnd()
    {
        this.gameObject.SetActive(false);
    }

    public void OnClickPlay()
    {
        // Products with Vip above 0 go through AppDefine.ShowPtCast first, and the scan UI opens
        // in its callback with the use type set to vipRes. All other products open the scan UI
        // directly.
        if(mProductInfo.Vip > 0)
        {
            AppDefine.ShowPtCast(m_MainMenuCtrl, ActionUsePt.EType.vipRes, () =>
            {
                UIScan_Ctrl.SetUsePtType(ActionUsePt.EType.vipRes);
                GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Scan, m_MainMenuCtrl, mProductInfo);
            });
        }
        else
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Scan, m_MainMenuCtrl, mProductInfo);
        }
        
    }

    public void OnClickDetail()
    {
        // Opens a web view on the product's URL; with no bound product nothing happens.
        if (mProductInfo != null)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Webview, m_MainMenuCtrl, mProductInfo.URL);
        }
    }

    public void OnClickCached()
    {
        // Only a cached product can be cleared. Its entry is deleted for the current cache
        // session, and the button switches to the uncached text.
        if (mHasCache)
        {
            GameManager.Instance.CacheConfig.DelCache(GameManager.Instance.CacheConfig.CacheSessionID, mProductInfo.ID);


            GameManager.Instance.UIMgr.tipInfo().showTip("清除成功！");

            mHasCache = false;
            SetCacheText();
        }
    }

    public void OnClickCollect()
    {
        // Collecting requires a logged-in user; without one, the login UI opens and no request is
        // sent.
        if (!AppDefine.HasLogin())
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, m_MainMenuCtrl);
            return;
        }

        // Both branches change mHasCollect only when the server reports no error, so the button
        // never shows a state the server refused; a reply that comes after the card moved on to
        // another product changes only the product it was sent for.
        GameConfigInfo.ProductInfo product = mProductInfo;
        if (mHasCollect)
        {
            ActionCollect req = new ActionCollect();
            req.sendUid = GameManager.Instance.DataMgr.userData.ackData.ID;
            req.sendProductId = (int)mProductInfo.ID;
            // sendAdd false asks the server to remove the product from the user's collection.
            req.sendAdd = false;

            NetHttp.Instance.Send(req, (ActionBase action)=> {
                if (string.IsNullOrEmpty(req.ackData.error))
                {
                    // The returned user data replaces the local copy, which is the same object
                    // that IsCollect reads in OnRefreshWnd.
                    GameManager.Instance.DataMgr.userData.SetData(req.ackData.userData);
                    if (product == mProductInfo)
                        mHasCollect = false;
                    GameManager.Instance.UIMgr.tipInfo().showTip("取消收藏成功！");
                    // Zeroes the stored collect time for the product it was sent for, not the one
                    // bound now.
                    ProductLocalSaveTime.CancelSave(ProductLocalSaveTime.EType.collect, product.ID);
                }
                else
                {
                    GameManager.Instance.UIMgr.tipInfo().showTip("取消收藏失败！");
                }

                // Runs on both outcomes and draws whatever mHasCollect holds for the currently
                // bound product.
                SetCollectText();
            });
        }
        else
        {
            ActionCollect req = new ActionCollect();
            req.sendUid = GameManager.Instance.DataMgr.userData.ackData.ID;
            req.sendProductId = (int)mProductInfo.ID;
            req.sendAdd = true;

            NetHttp.Instance.Send(req, (ActionBase action) => {
                if (string.IsNullOrEmpty(req.ackData.error))
                {
                    GameManager.Instance.DataMgr.userData.SetData(req.ackData.userData);
                    if (product == mProductInfo)
                        mHasCollect = true;
                    GameManager.Instance.UIMgr.tipInfo().showTip("收藏成功！");
                    ProductLocalSaveTime.SaveTime(ProductLocalSaveTime.EType.collect, product.ID);
                }
                else
                {
                    GameManager.Instance.UIMgr.tipInfo().showTip("收藏失败！");
                }

                SetCollectText();
            });

            
        }
    }

    /// <summary>
    /// Opens the search UI and, if it can be found, puts signStr from OnRefreshWnd into its input
    /// and runs the search.
    /// </summary>
    public void OnClickSearchTag()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Search, m_MainMenuCtrl,mProductInfo);

        UI_SearchCtrl searchCtrl = GameManager.Instance.UIMgr.FindUI(UIFlag.UI_Search) as UI_SearchCtrl;
        if (searchCtrl != null)
        {
            searchCtrl.m_Input.text = signStr;
            searchCtrl.OnClickSearch();
            searchCtrl.changeTwoCodeMode(signStr);
        }
    }

    /// <summary>
    /// Unloads the previous preview bundle before binding, so the panel holds one preview at a
    /// time. Passing null only clears the product and the image.
    /// </summary>
    public void OnRefreshWnd(GameConfigInfo.ProductInfo data)
    {
        if (mAssetlInfo != null)
        {
            GameManager.Instance.ResMgr.UnloadAssetBundle(mAssetlInfo);
        }

        mAssetlInfo = null;
        mProductInfo = null;

        m_PreviewImage.texture = null;

        mProductInfo = data;
        if (mProductInfo != null)
        {
            mAssetlInfo = new AssetInfo();
            mAssetlInfo.FileName = mProductInfo.PreviewTex;

            // The callback applies the texture only while mAssetlInfo still names this file, so a
            // late preview from a product with a different file is ignored.
            string loadingFileName = mAssetlInfo.FileName;
            GameManager.Instance.ResMgr.LoadTexture(mAssetlInfo, (AssetBundleInfo abInfo) =>
            {
                if (abInfo != null && mAssetlInfo != null && loadingFileName == mAssetlInfo.FileName)
                {
                    m_PreviewImage.texture = abInfo.GetTexture(750, 300);
                }
            });

            m_TextTitle.text = mProductInfo.Title;
            m_TextIntro.text = mProductInfo.Intro;
            // Kept so that textIntroEnd can restore the intro.
            mIntroTxt = mProductInfo.Intro;

            m_ProductType.text = Utility.Util.GetProducEnumName((EProductType)mProductInfo.ProductType);

            // An empty sign hides the tag. Otherwise the tag shows "#" before the sign, so abc
            // becomes #abc.
            if (mProductInfo.Sign == string.Empty)
            {
                m_TextSign.gameObject.SetActive(false);
            }
            else
            {
                m_TextSign.gameObject.SetActive(true);
                m_TextSign.text = "#" + mProductInfo.Sign;
                signStr = mProductInfo.Sign;
            }


            // Collect state starts false and turns true only for a logged-in user whose data lists
            // this product.
            mHasCollect = false;
            if (AppDefine.HasLogin())
            {
                if (GameManager.Instance.DataMgr.userData.IsCollect(mProductInfo.ID))
                {
                    mHasCollect = true;
                    SetCollectText();
                }
            }

            // The view count shows 0 until the server answers; an answer for an earlier product is
            // dropped.
            m_TextScan.text = "浏览（0）";
            ActionGetScan actionGetScan = new ActionGetScan();
            actionGetScan.sendProductId = mProductInfo.ID.ToString();
            NetHttp.Instance.Send(actionGetScan, (ActionBase action) => {
                if (mProductInfo != null && actionGetScan.sendProductId == mProductInfo.ID.ToString())
                    m_TextScan.text = string.Format("浏览（{0}）", actionGetScan.ackData.count);
            });

            // Cache state reflects whether the product's file exists locally; see HasCache.
            mHasCache = HasCache();
            SetCacheText();
            SetCollectText();

            m_TextCode.text = mProductInfo.Code;
        }
    }

    void SetCacheText()
    {
        m_TextCache.text = mHasCache ? "清除缓存" : "未缓存";
        m_TextCache.color = mHasCache ? new Color( 0.0f,0.63f,1.0f ) : new Color(0.59f,0.59f,0.59f);
    }

    void SetCollectText()
    {
        m_TextCollect.text = mHasCollect ? "取消收藏" : "收藏";

        // m_SpriteCollect1 shows while the product is collected, and m_SpriteCollect2 otherwise.
        m_ImageCollect.sprite = mHasCollect ? m_SpriteCollect1 : m_SpriteCollect2;
    }

    /// <summary>
    /// Checks the file named by ProductInfo.GetFileName through ResMgr.IsFileExit, so a product
    /// must be bound.
    /// </summary>
    private bool HasCache()
    {
        AssetInfo assetInfo = new AssetInfo();
        assetInfo.FileName = mProductInfo.GetFileName();
        return GameManager.Instance.ResMgr.IsFileExit(assetInfo);
    }

    /// <summary>
    /// Copies the product code shown in m_TextCode to the clipboard, shows a tip for 2.5 seconds
    /// and opens the share panel.
    /// </summary>
    public void onClickShowShare()
    {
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
        // index is passed through to ShareManager, with the product code as the shared text.
        ShareManager.inst.shareContentText(index,mProductInfo.Code);
    }
}
