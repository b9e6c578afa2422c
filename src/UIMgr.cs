/*
 * Handles window navigation for prefab-based UI. UIMgr loads each window from Resources by its
 * lowercased flag name, keeps one instance per flag, and shows, hides or finds it. Every ShowUI
 * pushes the window it replaces, or null, onto the target's WindowQueue, and Back hides a window
 * and reactivates the one it pops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWindowBase : MonoBehaviour
{
    public object Data;
    /// <summary>
    /// Back hides a window through HideUI(UIID), so UIID must equal the flag the window was loaded
    /// under; LoadWindow does not set it.
    /// </summary>
    public virtual UIFlag UIID { get; set; }
    public bool ReadyShow { get; set; }

    public Stack<UIWindowBase> WindowQueue = new Stack<UIWindowBase>();

    public void SetData(object data)
    {
        Data = data;
    }

    /// <summary>
    /// An override that skips the base call leaves ReadyShow false.
    /// </summary>
    public virtual void OnShowWnd()
    {
        ReadyShow = true;       
    }
    public virtual void OnHideWnd()
    {

    }

    public virtual void OnRefreshWnd()
    {

    }

    public virtual void OnInitWnd()
    {

    }
}

public class UIMgr
{

    /// <summary>
    /// Entries are added only by a successful LoadWindow and are never removed, so each flag is
    /// instantiated at most once.
    /// </summary>
    private Dictionary<UIFlag, UIWindowBase> mDicUIWindow = new Dictionary<UIFlag, UIWindowBase>();
  

    public UIWindowBase ShowUI(UIFlag flag)
    {
        return ShowUI(flag, null, null);
    }

    public UIWindowBase ShowUI(UIFlag flag, UIWindowBase window)
    {
        return ShowUI(flag, window, null);
    }

    public UIWindowBase ShowUI(UIFlag flag, UIWindowBase window, object data)
    {


        // The order is: hide the caller, fetch or load the target, activate it, push the caller,
        // set the data, then call OnShowWnd, so OnShowWnd already sees Data.
        if (window != null)
        {
            window.OnHideWnd();
            window.gameObject.SetActive(false);
            
        }        

        UIWindowBase curWindow = null;
        if (!mDicUIWindow.TryGetValue(flag, out curWindow))
        {
            curWindow = LoadWindow(flag);         
        }

        if (curWindow != null)
        {
            curWindow.gameObject.SetActive(true);           
            curWindow.WindowQueue.Push(window);
            curWindow.SetData(data);
            curWindow.OnShowWnd();
        }
        return curWindow;
    }

    public UIWindowBase FindUI(UIFlag flag)
    {
        UIWindowBase curWindow = null;
        mDicUIWindow.TryGetValue(flag, out curWindow);
        return curWindow;
    }

    public void HideUI(UIFlag flag)
    {
        UIWindowBase curWindow = null;
        mDicUIWindow.TryGetValue(flag, out curWindow);
        if (curWindow != null)
        {
            curWindow.OnHideWnd();
            curWindow.gameObject.SetActive(false);
        }
    }

    public void ShowShare(Texture2D screenShot)
    {
        ShowUI(UIFlag.UI_SharePic, null, screenShot);        
    }

    public void ShowShare(string videoPath)
    {
        ShowUI(UIFlag.UI_SharePic, null, videoPath);        
    }

    public UITipInfo tipInfo()
    {
        UIWindowBase info = null;
        if (mDicUIWindow.TryGetValue(UIFlag.UI_TipInfo, out info))
        {
            return info as UITipInfo;
        }

        // When the window is not loaded yet, ShowUI loads it and also activates it before it is
        // returned.
        ShowUI(UIFlag.UI_TipInfo);
        if (mDicUIWindow.TryGetValue(UIFlag.UI_TipInfo, out info))
        {
            return info as UITipInfo;
        }        

        Debug.LogError("can't load tip info");
        return null;
    }

    /// <summary>
    /// Unlike tipInfo, this never loads the window and returns null until UI_Loading has been shown
    /// elsewhere.
    /// </summary>
    public UITipLoading tipLoading()
    {
        UIWindowBase info = null;
        if (mDicUIWindow.TryGetValue(UIFlag.UI_Loading, out info))
        {
            return info as UITipLoading;
        }
        return null;
    }

    public void TipReward(int type, int pt)
    {
        UITipReward ui = ShowUI(UIFlag.UI_TipReward) as UITipReward;
        ui.UpdateInfo(type, pt);
    }

    public void GoVip(UIWindowBase view = null)
    {
        if (AppDefine.HasLogin())
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Pt, view);
        }
        else
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, view);
        }
    }

    UIWindowBase LoadWindow(UIFlag flag)
    {
        UIWindowBase window = null;

        // Example: UIFlag.UI_TipInfo loads the Resources prefab "ui_tipinfo". OnInitWnd runs once,
        // before the first OnShowWnd.
        GameObject go = Resources.Load<GameObject>(flag.ToString().ToLower());
        if (go != null)
        {
            GameObject ui = GameObject.Instantiate(go);
            window = ui.GetComponent<UIWindowBase>();
            if(window!=null)
            {
                window.OnInitWnd();
                mDicUIWindow[flag] = window;
            }
        }

        return window;
    }

    /// <summary>
    /// Precondition: the window was shown through ShowUI, so its stack is not empty, because
    /// Stack.Pop throws when empty. The previous window is reactivated with OnRefreshWnd, not
    /// OnShowWnd, and a null entry means nothing is reopened.
    /// </summary>
    public void Back(UIWindowBase window)
    {
        HideUI(window.UIID);

        UIWindowBase prewindow = window.WindowQueue.Pop();
        if(prewindow !=null)
        {
            prewindow.gameObject.SetActive(true);
            prewindow.OnRefreshWnd();
        }
    }
}
