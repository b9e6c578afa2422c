/*
 * Runs the search window. On its first showing the result list is initialised once, with this
 * window as its only parameter. Every showing then clears the input, empties the list and hides
 * the tips. OnClickSearch builds a SearchItemDataSeed from the input text, shows the empty tip
 * when it has no results and hands the seed to the list. OnRefreshWnd runs the search again with
 * the current text. The static isShow is true between showing and hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class UI_SearchCtrl : UIWindowBase
{
    [SerializeField]
    public InputField m_Input = null;
    [SerializeField]
    private UIItemListCtrl m_Item = null;       //搜索结果列表
    [SerializeField]
    private GameObject m_tip = null;            //搜索结果提示
    [SerializeField]
    private GameObject m_TwoCodeObj = null;     //扫码界面
    [SerializeField]
    private GameObject emptyTip = null;            //搜索结果提示

    public static bool isShow=false;
    private bool mHasInit = false;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Search;
        }
    }

    public override void OnShowWnd()
    {
        if (!mHasInit)
        {
            List<object> paramlist = new List<object>();
            paramlist.Add(this);
            m_Item.InitList(paramlist);
            mHasInit = true;
        }

        m_Input.text = string.Empty;
        // Passing null clears any results left from the previous showing.
        m_Item.ShowList(null);
        isShow = true;

        m_TwoCodeObj.SetActive(false);
        m_tip.SetActive(false);
        emptyTip.SetActive(false);
        base.OnShowWnd();
    }

    public override void OnRefreshWnd()
    {
        base.OnRefreshWnd();
        OnClickSearch();
    }

    public void changeTwoCodeMode(string title)
    {
        m_TwoCodeObj.SetActive(true);
        // This expects a child named "tip" that carries a Text component; without one, Find
        // returns null and the call throws.
        m_TwoCodeObj.transform.Find("tip").GetComponent<Text>().text = title;
    }

    public override void OnHideWnd()
    {
        isShow = false;
        m_Item.Hide();
    }

    #region UI响应回调
    /// <summary>
    /// 返回按钮响应
    /// </summary>
    public void OnClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }

    /// <summary>
    /// 搜索按钮响应
    /// </summary>
    public void OnClickSearch()
    {
        m_tip.SetActive(false);

        SearchItemDataSeed seed = new SearchItemDataSeed(m_Input.text);
        // The seed's list is counted here only to set the empty tip; the list control then gets
        // the same seed.
        emptyTip.SetActive(seed.GetListInfo().Count<=0);
        m_Item.ShowList(seed);
    }
    #endregion
}
