/*
 * Registration form. onClickNext requires a phone number, a non-empty inputMail and a password of
 * at least 6 characters, and only in the Windows editor does it go on to OnVerifySucess.
 * OnVerifySucess sends an ActionRegister with the user name and password through NetHttp. On
 * success it returns through the login controller and hides, and on failure it shows the returned
 * message. onClickGetCode starts a 60-second countdown that hides the get-code button until it
 * runs out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_registerPanel : MonoBehaviour
{
    [SerializeField]
    private InputField inputUserName;
    [SerializeField]
    private InputField inputPassWord;

    //添加邮箱
    [SerializeField]
    private InputField inputMail;
    public GameObject btnGetCode;
    public Text txtTime;

    private UI_LoginCtrl mLoginCtrl;

    /// <summary>
    /// Starts at -100 so that at launch 60 minus (Time.time + 100) is already negative. The
    /// countdown therefore reads as expired and the get-code button stays visible.
    /// </summary>
    float preGetCodeTime = -100;

    /// <summary>
    /// mLoginCtrl is set only here, and onClickBack and a successful registration both use it.
    /// </summary>
    public void init(UI_LoginCtrl loginCtrl)
    {
        mLoginCtrl = loginCtrl;
        show(false);
    }

    void OnVerifySucess()
    {
        ActionRegister reg = new ActionRegister();
        reg.sendUserName = inputUserName.text;
        reg.sendPassWord = inputPassWord.text;
        reg.sendMail = String.Empty;
        reg.sendQuest1 = string.Empty;
        reg.sendAnswer1 = string.Empty;
        reg.sendQuest2 = string.Empty;
        reg.sendAnswer2 = string.Empty;
        NetHttp.Instance.Send(reg, (action) =>
        {
            if (action.respondSucess)
            {
                ActionRegister respondAction = (ActionRegister)action;
                string[] arr = respondAction.SessionID.Split('|');
                if (arr.Length == 2)
                {
                    int id = int.Parse(arr[1]);
                }
                else
                {
                }
                mLoginCtrl.onClickBack();
                show(false);
            }
            else
            {
                Debug.Log(action.unPackData.data);
                GameManager.Instance.UIMgr.tipInfo().showTip(action.unPackData.data);
            }
        });
    }

    public void show(bool flag)
    {
        gameObject.SetActive(flag);
        UpdateLeftTime();
    }

    public void onClickBack()
    {
        show(false);
        mLoginCtrl.mLoginPanel.show(true);
    }

    /// <summary>
    /// The remaining time is 60 minus the seconds since the last request, truncated for display.
    /// For example, 12.7 s after the click shows 47. At zero or below it cancels the repeat, clears
    /// the label and shows the button again. show also calls it, so reopening the panel shows the
    /// current state.
    /// </summary>
    void UpdateLeftTime()
    {
        float count = Time.time - preGetCodeTime;
        count = 60 - count;
        txtTime.text = String.Format("{0}秒倒计时", (int)count);
        if (count <= 0)
        {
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

        Debug.Log("onClickGetCode:" + phone);
        // Records the request time, and the repeat starting at 0 refreshes the label at once and
        // then every second.
        preGetCodeTime = Time.time;
        InvokeRepeating("UpdateLeftTime", 0, 1);
    }

    public void onClickNext()
    {

        if (inputUserName.text == string.Empty)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入手机号");
            return;
        }
        if (string.IsNullOrEmpty(inputMail.text))
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入验证码");
            return;
        }

        if (inputPassWord.text.Length < 6)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("密码长度不能少于6位");
            return;
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            OnVerifySucess();
        }
    }
}
