/*
 * CommonListParam is the window data for a reusable list window: a title, an item seed, a
 * delete-button flag, a delete callback and a flag that chooses UpdateList over ShowList.
 * OnShowWnd reads the param, sets the title and delete button, and fills the list. It then passes
 * this window to the list control, which can read InDelState and call OnDelete. Each OnClickDelBtn
 * toggles delete mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommonListParam
{
    public string m_Title;
    public IItemDataSeed m_Seed;
    public bool mShowDel = false;
    public Action<uint> m_DeleteHandler = null;
    public bool m_Refresh = false;
}

public class ui_commonlistctrl : UIWindowBase, IDeleteItemHandler
{
    public Text m_TextTitle;
    public GameObject m_BtnDelete;

    public GameObject m_BtnDelAll;

    public UIItemListCtrl m_ItemListCtrl;
    private Action<uint> m_DelHandler = null;
    private CommonListParam m_Param = null;
    private bool m_InDelState = false;
    public override UIFlag UIID
    {
        get { return UIFlag.UI_CommonList; }
    }

    void InitList()
    {
        // The same window object is passed twice as the two entries of the list control's init
        // list.
        m_ItemListCtrl.InitList(new List<System.Object>{
            this,
            this });
    }

    public override void OnShowWnd()
    {
        m_Param = Data as CommonListParam;
        m_InDelState = false;
        if (m_Param != null)
        {
            // IsInMyView is true only for one fixed title and is reset in OnClickBack.
            AppDefine.IsInMyView = m_Param.m_Title == "我的奇拍";
            m_TextTitle.text = m_Param.m_Title;
            m_BtnDelete.SetActive(m_Param.mShowDel);
            m_BtnDelAll.SetActive(false);
            m_DelHandler = m_Param.m_DeleteHandler;

            if (m_Param.m_Refresh)
            {
                m_ItemListCtrl.UpdateList(m_Param.m_Seed);
            }
            else
            {
                InitItemList();
            }
        }
        InitList();
        base.OnShowWnd();
    }

    public override void OnHideWnd()
    {
        m_ItemListCtrl.Hide();
    }

    public void OnClickDelBtn()
    {
        m_InDelState = !m_InDelState;
        RefreshItemList();

        // The delete-all button appears only in delete mode and only under one fixed title, and is
        // hidden in every other case.
        if (m_InDelState && m_Param.m_Title == "离线缓存")
            m_BtnDelAll.SetActive(true);
        else
            m_BtnDelAll.SetActive(false);
    }

    /// <summary>
    /// Clears the cache config and then reports id 0 to the delete handler.
    /// </summary>
    public void OnClickDelAll()
    {
        GameManager.Instance.CacheConfig.Clear();
        OnDelete(0);
    }

    void OnDeleteCallback()
    {
        InitItemList();
    }

    void InitItemList()
    {
        m_ItemListCtrl.ShowList(m_Param.m_Seed);
    }

    public void OnClickBack()
    {
        AppDefine.IsInMyView = false;

        GameManager.Instance.UIMgr.Back(this);
    }

    public override void OnRefreshWnd()
    {
        RefreshItemList();
    }

    void RefreshItemList()
    {
        m_ItemListCtrl.RefreshList();
    }

    public bool InDelState
    {
        get { return m_InDelState; }
    }

    /// <summary>
    /// Does nothing when the param supplied no delete handler.
    /// </summary>
    public void OnDelete(uint id)
    {
        if (m_DelHandler != null)
        {
            m_DelHandler(id);
        }
    }
}
