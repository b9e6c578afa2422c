/*
 * Runs an auto-advancing banner carousel over a product list, with one indicator dot per page.
 * Show trims the list to the number of dots, and Update moves to the next page each time m_GapTime
 * elapses. Dot clicks jump to a page and restart the timer. Preview textures are cached by file
 * name, so a page shown again appears at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainPage_RecommandCtrl : MonoBehaviour 
{
    [SerializeField]
    RawImage m_RawImage;
    [SerializeField]
    Image[] m_PointArray;
    [SerializeField]
    UI_MainMenuCtrl m_MainMenuCtrl;
    [SerializeField]
    float m_GapTime = 2f;
    [SerializeField]
    Color m_NormalColor;
    [SerializeField]
    Color m_SelectColor;
    [SerializeField]
    LayoutElement mLayoutElet;

    List<GameConfigInfo.ProductInfo> m_ListProductInfo;
    /// <summary>
    /// -1 means no page is shown; Hide resets it so the next Show displays page 0 again.
    /// </summary>
    int m_Index = -1;
    bool m_InShow;
    float m_ShowTime;
    public RectTransform mTrans1;
    public RectTransform mTrans2;
    AssetInfo mAssetlInfo = null;
    Dictionary<string, Texture> mDicTex = new Dictionary<string, Texture>();
   
    protected void Update()
    {
        if (m_InShow && m_ShowTime <= Time.time)
        {
            ShowNextPage();
        }
    }

    public void Show(IItemDataSeed seed)
    {
        // init dot count
        List<GameConfigInfo.ProductInfo> list = seed.GetListInfo();
        m_ListProductInfo = new List<GameConfigInfo.ProductInfo>();
        int index = 0;
        // Only as many products as there are dots are kept: with five products and three dots,
        // three are shown; with two products and four dots, dots 2 and 3 are hidden by the next
        // loop.
        for (int i = 0; i < list.Count; i++)
        {
            if (i < m_PointArray.Length)
            {
                m_ListProductInfo.Add(list[i]);
                m_PointArray[i].gameObject.SetActive(true);
                index++;
            }
        }
        for (; index < m_PointArray.Length; ++index)
        {
            m_PointArray[index].gameObject.SetActive(false);
        }
        ShowItem(m_ListProductInfo);
    }
    public void Refresh()
    {
        ShowItem(m_ListProductInfo);
    }

    void ShowItem(List<GameConfigInfo.ProductInfo> listProductInfo)
    {
        // Page 0 is redrawn only if it is not already showing, since ShowPage ignores the current
        // index.
        if (listProductInfo != null)
        {
            m_InShow = true;
            ShowPage(0);
        }
    }

    public void Hide()
    {
        m_Index = -1;
        m_InShow = false;
        ReleaseImage();
    }

    public void OnClickImage()
    {
        // m_Index is set only when GetInfo returned a product, so info is not null here; the first
        // page opens its URL while other pages open the product detail.
        if (m_Index == 0)
        {
            var info = GetInfo(m_Index);
            if (!string.IsNullOrEmpty(info.URL))
                Application.OpenURL(info.URL);
        }
        else
        {
            GameConfigInfo.ProductInfo info = GetInfo(m_Index);
            if (info != null)
            {
                m_MainMenuCtrl.ShowDetail(info);
            }
        }
    }

    public void OnClickPoint(int index)
    {
        ShowPage(index);
    }

    void ShowNextPage()
    {
        int index = m_Index;
        index++;
        // Wraps from the last page back to the first.
        if (index >= m_ListProductInfo.Count)
        {
            index = 0;
        }
        ShowPage(index);
    }

    void ShowPage(int index)
    {
        if (m_Index != index)
        {
            // The timer is reset before the lookup, so with an empty list Update retries every
            // m_GapTime seconds without changing page.
            m_ShowTime = Time.time + m_GapTime;
            GameConfigInfo.ProductInfo info = GetInfo(index);
            if (info != null)
            {
                m_Index = index;
                SetImage(info);
                SetPoint(index);
            }
        }
    }

    void SetPoint(int currIndex)
    {
        for (int i = 0; i < m_PointArray.Length; ++i)
        {
            if (i == currIndex)
            {
                m_PointArray[i].color = m_SelectColor;
            }
            else
            {
                m_PointArray[i].color = m_NormalColor;
            }
        }
    }
    void SetImage(GameConfigInfo.ProductInfo info)
    {
        // old release
        ReleaseImage();

        // init
        mAssetlInfo = new AssetInfo();
        mAssetlInfo.FileName = info.PreviewTex;
        // A cached texture is shown at once and no load is started.
        if (mDicTex.ContainsKey(info.PreviewTex))
        {
            m_RawImage.texture = mDicTex[info.PreviewTex];
            return;
        }
        // A load that ends after the page has changed is dropped, so its preview is neither shown
        // nor kept under the next page's file name.
        AssetInfo loadInfo = mAssetlInfo;
        GameManager.Instance.ResMgr.LoadTexture(mAssetlInfo, (AssetBundleInfo abInfo) =>
        {
            if (loadInfo == mAssetlInfo)
            {
                OnLoadEnd(abInfo);
            }
        });
    }

    void OnLoadEnd(AssetBundleInfo abInfo)
    {
        if (abInfo != null && mAssetlInfo != null)
        {
            Texture2D t = abInfo.GetTexture(750, 300);
            if (t != null)
            {
                // Stored under the file name of the page that started this load, which the
                // staleness check guarantees is still the current one.
                mDicTex[mAssetlInfo.FileName] = t;
                m_RawImage.texture = t;
            }
        }
    }

    void ReleaseImage()
    {
        // Only detaches the texture; cached textures stay in mDicTex.
        if (mAssetlInfo != null)
        {
            m_RawImage.texture = null;
        }
        mAssetlInfo = null;
    }

    GameConfigInfo.ProductInfo GetInfo(int index)
    {
        GameConfigInfo.ProductInfo info = null;
        if (m_ListProductInfo != null && index >= 0 && m_ListProductInfo.Count > index)
        {
            info = m_ListProductInfo[index];
        }
        return info;
    }
}
