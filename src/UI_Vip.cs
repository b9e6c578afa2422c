/*
 * Runs the VIP window, with code entry and links. onClickGoVip needs a login and a non-empty code
 * before it sends ActionVipVerify. On success it stores the returned user data and calls
 * UpdateVipFlag, which shows the VIP flag and hides the upgrade button when DataMgr.IsVip is true.
 * The help and get-code links open configured URLs in the web view window, and the upgrade button
 * opens UI_Pt.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Vip : UIWindowBase
{
    public GameObject vipFlag;
    public GameObject inputArea;
    public InputField inputCode;
    public Button btnUp;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Vip;
        }
    }

    public override void OnInitWnd()
    {
        base.OnInitWnd();
        btnUp.onClick.AddListener(onClickGoUp);
    }

    public void onClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }

    public void onClickGetCode()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.vipBuy);
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Webview, this, url);
    }

    public void onClickHelp()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.vipExplain);
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Webview, this, url);
    }

    public void onClickGoUp()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Pt, this);
    }

    public void onClickGoVip()
    {
        // Without a login, no session ID can be sent, so the login window opens instead.
        if(AppDefine.HasLogin()==false)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, this);
            return;
        }
        // Null or empty text is rejected, but text made of spaces is still sent.
        if (string.IsNullOrEmpty(inputCode.text) == true)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入验证码!");
            return;
        }

        ActionVipVerify act = new ActionVipVerify();
        act.sessionid = GameManager.Instance.DataMgr.userData.ackData.ID;
        act.code = inputCode.text;
        NetHttp.Instance.Send(act, (action) =>
        {
            // A null or empty error counts as success; any other text is shown as the failure
            // message.
            if (string.IsNullOrEmpty(act.ackData.error))
            {
                GameManager.Instance.DataMgr.userData.SetData(act.ackData.userData);
                UpdateVipFlag();
            }
            else
            {
                GameManager.Instance.UIMgr.tipInfo().showTip(act.ackData.error,Color.white,1.5f);
            }
        });
    }

    void UpdateVipFlag()
    {
        // Both elements read the same flag, so exactly one of the VIP flag and the upgrade button
        // is visible.
        vipFlag.SetActive(GameManager.Instance.DataMgr.IsVip);
        btnUp.gameObject.SetActive(!GameManager.Instance.DataMgr.IsVip);
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();
        // Every showing re-reads the VIP state, which a purchase in UI_Pt may have changed.
        UpdateVipFlag();
    }

    public override void OnRefreshWnd()
    {
        base.OnRefreshWnd();
    }

}
