/*
 * Login panel of UI_LoginCtrl. Getting an SMS code starts a 60-second countdown that hides the
 * code button. Login passes the phone and code to ClientStart.Login. The register and reset
 * buttons switch to the sibling panels. preGetCodeTime is the only state kept between clicks, and
 * each show recomputes the countdown from it, so hiding and reopening the panel keeps the wait.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login panel: the phone number goes into the user-name field and the SMS code into the code
/// field. A successful login is remembered for the auto login at the next start.
/// </summary>
public class UI_loginPanel : MonoBehaviour
{
    [SerializeField]
    private InputField inputUserName;
    [SerializeField]
    private InputField inputCode;
    public GameObject btnGetCode;
    public Text txtTime;

    private UI_LoginCtrl mLoginCtrl;

    /// <summary>
    /// Starting at -100 makes the first count negative, so the button shows at once: at Time.time 5
    /// the count is 60 - 105 = -45.
    /// </summary>
    float preGetCodeTime = -100;

    public void init(UI_LoginCtrl loginCtrl)
    {
        mLoginCtrl = loginCtrl;
    }

    public void show(bool flag)
    {
        gameObject.SetActive(flag);
        if (flag)
        {
            UpdateLeftTime();
        }
    }

    void UpdateLeftTime()
    {
        // Seconds left since the last request. Example: code asked at 10 s, at 25 s the count is
        // 45 and the text reads 45秒倒计时. At 70 s the count is 0 and the button returns.
        float count = 60 - (Time.time - preGetCodeTime);
        txtTime.text = String.Format("{0}秒倒计时", (int)count);
        if (count <= 0)
        {
            // Stops the once-a-second repeat that onClickGetCode started. CancelInvoke with no
            // name cancels every pending Invoke on this component.
            CancelInvoke();
            txtTime.text = string.Empty;
            btnGetCode.SetActive(true);
        }
        else
        {
            btnGetCode.SetActive(false);
        }
    }

    public void onClickGetCode()
    {
        string phone = inputUserName.text.Trim();
        if (phone == string.Empty)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入手机号");
            return;
        }

        ActionCode req = new ActionCode();
        req.sendUserName = phone;
        NetHttp.Instance.Send(req, (action) =>
        {
            if (!string.IsNullOrEmpty(req.ackData.error))
            {
                GameManager.Instance.UIMgr.tipInfo().showTip(req.ackData.error);
            }
        });
        // The countdown starts when the request is sent, not when it is answered, so a rejected
        // phone number still hides the button for 60 seconds.
        preGetCodeTime = Time.time;
        InvokeRepeating("UpdateLeftTime", 0, 1);
    }

    public void onClickLogin()
    {
        string phone = inputUserName.text.Trim();
        if (phone == string.Empty)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入手机号");
            return;
        }
        if (string.IsNullOrEmpty(inputCode.text))
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入验证码");
            return;
        }

        ClientStart.instance.Login(phone, inputCode.text, () =>
        {
            PlayerPrefs.SetString("gUserName", phone);
            PlayerPrefs.SetInt("gRemember", 1);
            mLoginCtrl.onClickBack();
        });
    }

    public void onClickRegister()
    {
        show(false);
        mLoginCtrl.mRegisterPanel.show(true);
    }

    /// <summary>
    /// The reset panel changes the password of the phone typed here.
    /// </summary>
    public void onClickResetPassword()
    {
        string phone = inputUserName.text.Trim();
        if (phone == string.Empty)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入手机号");
            return;
        }
        show(false);
        mLoginCtrl.mResetPanel.SetUserName(phone);
        mLoginCtrl.mResetPanel.show(true);
    }

    public void onClickBack()
    {
        mLoginCtrl.onClickBack();
    }
}
