/*
 * On Android, the Escape key acts as a click on btnClose: while the button is active and no
 * loading UI shows, the name of its first persistent onClick method is sent as a message to this
 * GameObject.
 */
using UnityEngine;

using UnityEngine.UI;


public class AndroidBackInput : MonoBehaviour
{

    public Button btnClose;

    // Update is called once per frame
    void Update()
    {
        if (btnClose == null)
        {
            return;
        }

        if (!btnClose.gameObject.activeInHierarchy)
        {
            return;
        }

        // 如果返回键被点击了
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                //UI加载关闭按钮禁用
                UIWindowBase ui = GameManager.Instance.UIMgr.FindUI(UIFlag.UI_Loading);
                if (ui != null && ui.gameObject.activeSelf)
                {
                    return;
                }


                if (btnClose.gameObject.activeInHierarchy
                && btnClose.onClick.GetPersistentEventCount() > 0
                )
                {
                    string fname = btnClose.onClick.GetPersistentMethodName(0);
                    // SendMessage looks for that method only on components of this GameObject, so
                    // the button's persistent listener must name a method found here.
                    gameObject.SendMessage(fname);
                }
            }
        }

    }
}
