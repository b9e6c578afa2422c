using UnityEngine;

/// <summary>
/// Login window holding the login, register and reset-password panels; it opens on the login
/// panel and goes back to the window that opened it.
/// </summary>
public class UI_LoginCtrl : UIWindowBase
{
    public UI_loginPanel mLoginPanel;
    public UI_registerPanel mRegisterPanel;
    public UIResetPasswordNewPanel mResetPanel;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Login;
        }
    }

    public override void OnInitWnd()
    {
        base.OnInitWnd();
        mLoginPanel.init(this);
        mRegisterPanel.init(this);
        mResetPanel.init(this);
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();
        mRegisterPanel.show(false);
        mResetPanel.show(false);
        mLoginPanel.show(true);
    }

    public void onClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }
}
