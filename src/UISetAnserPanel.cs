/*
 * Final registration step: it takes the user name, password and email from the register panel,
 * adds two security questions and answers, and sends the registration. Success returns through the
 * login controller and hides the panel. Failure shows the server's message as a tip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISetAnserPanel : MonoBehaviour
{
    [SerializeField]
    Dropdown inputQuestion1;
    [SerializeField]
    InputField inputAnswer1;
    [SerializeField]
    InputField inputAnswer2;
    [SerializeField]
    Dropdown inputQuestion2;

    string mUserName;
    string mPassword;
    string mEmail;
    UI_LoginCtrl mLoginCtrl;

    /// <summary>
    /// Must run before the buttons are used, since both read the stored controller.
    /// </summary>
    public void Show(string userName, string password, string email, UI_LoginCtrl loginCtrl)
    {
        mUserName = userName;
        mPassword = password;
        mEmail = email;
        mLoginCtrl = loginCtrl;

        gameObject.SetActive(true);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    public void onClickBack()
    {
        hide();
        mLoginCtrl.mRegisterPanel.show(true);
    } 

    public void onClickRegister()
    {
        ActionRegister actionRegister = new ActionRegister();
        actionRegister.sendUserName = mUserName;
        actionRegister.sendPassWord = mPassword;
        actionRegister.sendMail = mEmail;
        // The question sent is the selected option's visible caption text, not its index.
        actionRegister.sendQuest1 = inputQuestion1.captionText.text;
        actionRegister.sendAnswer1 = inputAnswer1.text;
        actionRegister.sendQuest2 = inputQuestion2.captionText.text;
        actionRegister.sendAnswer2 = inputAnswer2.text;

        NetHttp.Instance.Send(actionRegister, (action) =>
        {
            if (action.respondSucess)
            {
                ActionRegister register = (ActionRegister)action;
                // With exactly two '|'-separated parts, the second is parsed as an integer, and
                // int.Parse throws on non-numeric text.
                var id = register.SessionID.Split('|');
                if (id.Length == 2)
                {
                    var session = int.Parse(id[1]);
                }
                mLoginCtrl.onClickBack();
                hide();
            }
            else
            {
                Debug.Log(action.unPackData.data);
                GameManager.Instance.UIMgr.tipInfo().showTip(action.unPackData.data);
            }
        });
    }
}
