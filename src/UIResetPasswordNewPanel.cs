/*
 * Password-reset panel with a verification code: a Get Code press starts a 60-second countdown
 * that hides the button and shows the seconds left, refreshed once a second. changePassword checks
 * the code and the password length before the reset request is sent with the stored user name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResetPasswordNewPanel : MonoBehaviour
{
    public InputField inputCode;
    public InputField inputPassword;
    public GameObject btnGetCode;
    public Text txtTime;

    UI_LoginCtrl mLoginCtrl;

    string mUserName;
    /// <summary>
    /// Starting at -100 makes the countdown already over at launch, so the button is visible.
    /// </summary>
    float preGetCodeTime = -100f;

    public void init(UI_LoginCtrl loginCtrl)
    {
        mLoginCtrl = loginCtrl;
        show(false);
    }

    public void show(bool flag)
    {
        gameObject.SetActive(flag);
        if (flag)
        {
            UpdateLeftTime();
        }
    }

    public void SetUserName(string val)
    {
        mUserName = val;
    }

    public void OnClickBack()
    {
        show(false);
        mLoginCtrl.mLoginPanel.show(true);
    }

    void UpdateLeftTime()
    {
        // Pressed at 10 s and checked at 25.5 s, t is 44.5 and the label shows 44.
        float t = Time.time - preGetCodeTime;
        t = 60f - t;
        txtTime.text = string.Format("{0}秒倒计时", (int)t);
        if (t <= 0f)
        {
            // Stops the once-a-second refresh; CancelInvoke stops every Invoke on this component.
            CancelInvoke();
            txtTime.text = string.Empty;
            btnGetCode.SetActive(true);
        }
        else
        {
            btnGetCode.SetActive(false);
        }
    }

    void OnVerifySucess()
    {
        ActionResetPassword actionReset = new ActionResetPassword();
        actionReset.sessionid = mUserName;
        actionReset.pwd = inputPassword.text;
        NetHttp.Instance.Send(actionReset, (action) =>
        {
            if (action.respondSucess)
            {
                show(false);
                mLoginCtrl.mLoginPanel.show(true);
            }
            else
            {
                Debug.Log(action.unPackData.data);
                GameManager.Instance.UIMgr.tipInfo().showTip(action.unPackData.data);
            }
        });       
    }

    public void onClickGetCode()
    {       
        // SetUserName must run first, as a null user name would make Trim throw.
        string userName = mUserName.Trim();
        Debug.Log("onClickGetCode:" + userName);

        preGetCodeTime = Time.time;
        // Called by method name, so renaming UpdateLeftTime breaks the countdown.
        InvokeRepeating("UpdateLeftTime", 0f, 1f);
    }

    public void changePassword()
    {
        if (string.IsNullOrEmpty(inputCode.text))
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入验证码");
            return;
        }

        if (inputPassword.text.Length < 6)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("密码长度不能少于6位");
            return;
        }

        // The reset request is sent from here only in the Windows editor.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            OnVerifySucess();
        }
    }
}
