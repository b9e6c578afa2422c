/*
 * Shows a confirmation box before a paid action. ShowBox stores the calling window, the cost and a
 * continuation. The play button checks DataMgr.PtCount against the cost, closes the box and then
 * runs the continuation. The VIP button opens UI_Pt over the caller and closes the box. The
 * buttons rely on ShowBox having been called first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UI_PtChecBox : UIWindowBase 
{
    public Button btnClose;
    public Button btnVip;
    public Button btnPlayOnce;
    public Text txtCast;

    UIWindowBase showUI;
    int castCount;
    Action dl;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_PtCheckBox;
        }
    }

    public override void OnInitWnd()
    {
        base.OnInitWnd();
        btnClose.onClick.AddListener(OnClickClose);
        btnVip.onClick.AddListener(OnClickVip);
        btnPlayOnce.onClick.AddListener(OnClickPlay);
    }

    public void ShowBox(UIWindowBase win,int cast,Action a)
    {
        dl = a;
        castCount = cast;
        showUI = win;
        txtCast.text = string.Format("消耗{0}积分", cast);
    }

    public void OnClickVip()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Pt, showUI);
        OnClickClose();
    }

    public void OnClickPlay()
    {
        // Example: with PtCount 5 and castCount 10 the user gets a tip, the box stays open and the
        // continuation does not run.
        if (GameManager.Instance.DataMgr.PtCount < castCount)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("您的积分不足!");
            return;
        }
        // The box is hidden before the continuation runs, and a null continuation only closes it.
        OnClickClose();
        if(dl!=null)
            dl();
    }

    public void OnClickClose()
    {
        GameManager.Instance.UIMgr.HideUI(UIID);
    }
}
