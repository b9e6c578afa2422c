/*
 * Password-reset form opened with a user name. It requires both entries to be non-empty and equal,
 * then sends the reset with the user name as session id. Success returns to the login panel, and
 * failure shows the server's message as a tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResetPasswordPanel : MonoBehaviour
{
    public InputField inputPassword1;
    public InputField inputPassword2;

    UI_LoginCtrl mLoginCtrl;

    string mUserName;

    /// <summary>
    /// Must be called before OnClickBack or changePassword, which use the stored controller and
    /// user name.
    /// </summary>
    public void show(UI_LoginCtrl loginCtrl, string userName)
    {
        mUserName = userName;
        mLoginCtrl = loginCtrl;

        gameObject.SetActive(true);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClickBack()
    {
        hide();
        mLoginCtrl.mLoginPanel.show(true);
    }

    public void changePassword()
    {
        if (inputPassword1.text == string.Empty || inputPassword2.text == string.Empty || inputPassword1.text != inputPassword2.text)
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("密码不匹配");
            return;
        }

        ActionResetPassword actionReset = new ActionResetPassword();
        actionReset.sessionid = mUserName;
        actionReset.pwd = inputPassword1.text;
        NetHttp.Instance.Send(actionReset, (action) =>
        {
            if (action.respondSucess)
            {
                hide();
                mLoginCtrl.mLoginPanel.show(true);
            }
            else
            {
                Debug.Log(action.unPackData.data);
                GameManager.Instance.UIMgr.tipInfo().showTip(action.unPackData.data);
            }
        });
    }
}
