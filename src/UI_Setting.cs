/*
 * Runs the settings window. The login button's label follows AppDefine.HasLogin on every show and
 * refresh. logout opens the login window when nobody is logged in; otherwise it logs out through
 * DataMgr and sets the label to its logged-out text. The feedback and about entries open
 * configured URLs in the web view window, and the other buttons start an update check or clear the
 * cache config.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Setting : UIWindowBase {
    public Text loginTxt;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Setting;
        }
    }

    public void onClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }

    public void onClickYiJian()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.yijianfankui);
        // An empty configured URL means there is no page for this entry, so nothing opens.
        if (url != string.Empty)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Webview, this, url);
        }
    }

    public void onClickGuLi()
    {
        ClientStart.instance.CheckUpdate();
    }

    public void onClickGuanyu()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.abount);
        if (url != string.Empty)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Webview, this, url);
        }
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();
        updateLoginState();
    }

    public override void OnRefreshWnd()
    {
        base.OnRefreshWnd();
        updateLoginState();
    }

    void updateLoginState()
    {
        if (AppDefine.HasLogin() == false)
            loginTxt.text = "登录";
        else
            loginTxt.text = "退出";
    }

    public void logout()
    {
        if (AppDefine.HasLogin() == false)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, this);
        }
        else
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("已退出!");
            GameManager.Instance.DataMgr.OnLoginOut();
            // The label is set here directly because the window is not shown or refreshed again
            // after logging out.
            loginTxt.text = "登录";
        }
    }

    public void clearCache()
    {
        GameManager.Instance.CacheConfig.Clear();
    }
}
