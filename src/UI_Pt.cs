/*
 * Runs the VIP purchase window. OnInitWnd wires the buttons and chooses the panels. In iOS review
 * mode (AppDefine.isIosCheck) only the review panel is shown, along with a counter stored in
 * PlayerPrefs. Otherwise the common panel is shown, with the Android or the iOS sub-panel chosen
 * by the runtime platform. On Android the user enters a code, and OnClickActivate sends
 * ActionVipVerify, stores the returned user data on success and refreshes the status text. On iOS,
 * OnClickIosGo turns the toggles into a pay type for PlatformInstance.IosPay, and UpdatePay adds
 * to the counter according to the pay type that the last purchase left behind.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Pt : UIWindowBase
{
    public Text txtVipState;
    public Button btnBack;
    public Button btnHelp;

    //安卓
    public Button androidBtnGetPt;
    public Button androidBtnGo;
    public InputField androdiInputCode;
    public Toggle androidToggleYear;
    public Toggle androidToggleMonth;
    public GameObject iosPanel;
    public GameObject androidPanel;

    //ios
    public GameObject iosCheckPanel;
    public GameObject commonPanel;
    public Toggle iosToggleYear;
    public Toggle iosToggleMonth;
    public Button iosBtnGo;
    public Button iosBtnVipHelp;

    //ios 审核
    public Toggle iosCheckToggleYear;
    public Toggle iosCheckToggleMonth;
    public Button iosCheckBtnGo;
    public Text iosCheckVal;

    /// <summary>
    /// 1 stands for the month option and 2 for the other option, and UpdatePay resets the value to
    /// 0 once it has counted a purchase.
    /// </summary>
    private int _curPayType;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Pt;
        }
    }

    public override void OnInitWnd()
    {
        base.OnInitWnd();
        androidBtnGetPt.onClick.AddListener(OnClickGetPt);
        androidBtnGo.onClick.AddListener(OnClickActivate);
        btnBack.onClick.AddListener(OnClickBack);
        btnHelp.onClick.AddListener(OnClickHelp);
        iosBtnVipHelp.onClick.AddListener(OnClickIosVipHelp);
        iosBtnGo.onClick.AddListener(OnClickIosGo);
        iosCheckBtnGo.onClick.AddListener(OnClickIosGo);
        if (AppDefine.isIosCheck)
        {
            UpdatePay();
            this.iosCheckPanel.SetActive(true);
            this.commonPanel.SetActive(false);
        }
        else
        {
            this.iosCheckPanel.SetActive(false);
            this.commonPanel.SetActive(true);
            // Every platform other than the iPhone player, the editor included, gets the Android
            // panel.
            androidPanel.gameObject.SetActive(Application.platform != RuntimePlatform.IPhonePlayer);
            iosPanel.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
        }
       
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();
        UpdateVipState();
    }

    public void OnClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }

    void UpdateVipState()
    {
        // A non-VIP user sees a prompt; a VIP user sees the expiry text built by
        // DataMgr.GetVipDayStr.
        if (AppDefine.IsVip() == false)
        {
            txtVipState.text = "您还不是vip会员哦";
        }
        else
        {
            txtVipState.text = "vip到期时间:" + GameManager.Instance.DataMgr.GetVipDayStr();
        }
    }

    public void OnClickHelp()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.vipExplain);
        Application.OpenURL(url);
    }

    public void OnClickIosVipHelp()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.iosFail);
        Application.OpenURL(url);
    }

    public void OnClickGetPt()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.vipBuy);
        Application.OpenURL(url);
    }

    //iosGo
    #region
    public void OnClickIosGo()
    {
        // The default is 2 unless the month toggle is on. While the review panel is active, its
        // own toggles decide instead, because the common panel's toggles are hidden there.
        _curPayType = 2;
        if (iosToggleMonth.isOn)
            _curPayType = 1;
        if (iosCheckPanel.activeSelf)
        {
            //审核接口
            _curPayType = 2;
            if (iosCheckToggleMonth.isOn)
                _curPayType = 1;
        }
        PlatformInstance.IosPay(_curPayType);
    }

    public void UpdatePay()
    {
        // Example: a stored value of 1000 with _curPayType 1 adds 100, giving 1100, which is saved
        // and shown; _curPayType 2 would add 1000. Resetting _curPayType to 0 means a later call
        // with no new purchase only shows the saved value again.
        int val = PlayerPrefs.GetInt("IosCheckVal", 0);
        if (_curPayType > 0)
        {
            int product_id = _curPayType == 2 ? 1000 : 100;
            _curPayType = 0;
            val += product_id;
        }
        PlayerPrefs.SetInt("IosCheckVal",val);
        iosCheckVal.text = val.ToString();
        
    }
    #endregion

    public void OnClickActivate()
    {
        if (AppDefine.HasLogin() == false)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, this);
            return;
        }

        // Only an empty field is rejected, so a code made of spaces is still sent.
        if (androdiInputCode.text == string.Empty)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入兑换码");
            return;
        }
        ActionVipVerify act = new ActionVipVerify();
        act.sessionid = GameManager.Instance.DataMgr.userData.ackData.ID;
        act.code = androdiInputCode.text;
        // The callback reads the reply from the captured act object rather than from its action
        // argument. A null or empty error counts as success.
        NetHttp.Instance.Send(act, (action) =>
        {
            if (string.IsNullOrEmpty(act.ackData.error))
            {
                GameManager.Instance.DataMgr.userData.SetData(act.ackData.userData);
                GameManager.Instance.UIMgr.tipInfo().showTip("开通vip成功");
                UpdateVipState();
            }
            else
            {
                // The server's error text is shown as it is, in white, with 1.5 passed as the
                // tip's extra setting.
                GameManager.Instance.UIMgr.tipInfo().showTip(act.ackData.error, Color.white, 1.5f);
            }
        });
    }
}
