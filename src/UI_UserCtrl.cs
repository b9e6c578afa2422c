/*
 * Runs the user-centre page inside the main menu, which UI_MainMenuCtrl shows and hides through
 * IPage. Show refreshes the login-dependent header. Most entries need a login and open the login
 * window over m_Window when there is none. The collection, my-QiPai and offline-cache entries all
 * go through SwitchToCommonList, which packs a title, an item seed, a delete handler and a refresh
 * flag into CommonListParam and opens the common list window. Each delete handler updates the
 * server or the cache and then reopens a list with refresh set to true. The other entries open
 * configured URLs in the browser or the web view, or open the settings window or UI_Pt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_UserCtrl : MonoBehaviour, IPage
{

    /// <summary>
    /// 主窗口
    /// </summary>
    [SerializeField]
    private UI_MainMenuCtrl m_Window;

    public GameObject iconLogin;
    public GameObject iconUnLogin;
    public Text txtPt;
    public Text textUserName;

    /// <summary>
    /// 显示对应功能
    /// </summary>
    public void Show(bool refresh)
    {
        // The refresh argument is not used, and every showing re-reads the login state.
        this.gameObject.SetActive(true);
        updateIconState();
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void updateIconState()
    {
        if (AppDefine.HasLogin() == true)
        {
            iconLogin.SetActive(true);
            iconUnLogin.SetActive(false);
            textUserName.text = GameManager.Instance.DataMgr.UserName;
        }
        else
        {
            textUserName.text = string.Empty;
            iconLogin.SetActive(false);
            iconUnLogin.SetActive(true);
        }
    }

    //togglenclick
    #region
    /// <summary>
    /// 我的收藏
    /// </summary>
    public void OnClickMyCollect()
    {
        if (AppDefine.HasLogin() == false)
        {
            ShowLogin();
        }
        else
        {
            ShowMyCollect(GameManager.Instance.DataMgr.userData.GetCollectList(), false);
        }
    }

    private void ShowMyCollect(List<uint> list, bool refresh)
    {
        SwitchToCommonList("我的收藏", new MyQiPaiItemDataSeed(list), OnDelMyCollect, refresh);
    }

    /// <summary>
    /// 删除收藏
    /// </summary>
    /// <param name="id"></param>
    private void OnDelMyCollect(uint id)
    {
        // The request carries the user ID and the product ID, and sendAdd false marks a removal.
        // The int cast turns IDs above int.MaxValue into negative numbers.
        ActionCollect act = new ActionCollect();
        act.sendUid = GameManager.Instance.DataMgr.userData.ackData.ID;
        act.sendProductId = (int)id;
        act.sendAdd = false;
        NetHttp.Instance.Send(act, (action) =>
        {
            if (string.IsNullOrEmpty(act.ackData.error))
            {
                // The server sends back the whole user record, and the list is rebuilt from it so
                // that it matches the server after the removal.
                GameManager.Instance.DataMgr.userData.SetData(act.ackData.userData);
                this.ShowMyCollect(GameManager.Instance.DataMgr.userData.GetCollectList(), true);
            }
            else
            {
                GameManager.Instance.UIMgr.tipInfo().showTip(act.ackData.error);
            }
        });
    }

    /// <summary>
    /// 我的奇拍
    /// </summary>
    public void OnClickMyQiPai()
    {
        if (AppDefine.HasLogin() == false)
        {
            this.ShowLogin();
        }
        else
        {
            ShowMyQiPai(GameManager.Instance.DataMgr.userData.GetCustomList(), false);
        }
    }

    private void OnDelMyQiPai(uint id)
    {
        ActionDelMyQiPai act = new ActionDelMyQiPai();
        act.sendSessionId = GameManager.Instance.DataMgr.userData.ackData.ID;
        // The custom ID is sent as text, and sendAdd false marks a deletion.
        act.sendCustomID = id.ToString();
        act.sendAdd = false;
        NetHttp.Instance.Send(act, (action) =>
        {
            if (string.IsNullOrEmpty(act.ackData.error))
            {
                GameManager.Instance.DataMgr.userData.SetData(act.ackData.userData);
                this.ShowMyCollect(GameManager.Instance.DataMgr.userData.GetCustomList(),
                    true);
            }
            else
            {
                // On failure this shows the unpacked reply data instead of ackData.error.
                GameManager.Instance.UIMgr.tipInfo().showTip(action.unPackData.data);
            }
        });
    }

    private void ShowMyQiPai(List<uint> list, bool refresh)
    {
        SwitchToCommonList("我的奇拍", new MyCollectItemDataSeed(list),
            this.OnDelMyQiPai, refresh);
    }

    private void SwitchToCommonList(string title, IItemDataSeed seed, System.Action<System.UInt32> action, bool refresh)
    {
        CommonListParam param = new CommonListParam();
        param.m_Title = title;
        param.m_Seed = seed;
        // Only the exact title "我的奇拍" hides the delete buttons, so changing that title text also
        // changes this behaviour.
        if (title == "我的奇拍")
        {
            param.mShowDel = false;
        }
        else
        {
            param.mShowDel = true;
        }
        param.m_DeleteHandler = action;
        param.m_Refresh = refresh;
        // m_Window is passed as the calling window, so the list window opens on behalf of the main
        // menu rather than this page.
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_CommonList, m_Window, param);
    }

    /// <summary>
    /// 处理奇趴课堂点击事件
    /// </summary>
    public void OnClickQiPaiClassRoom()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.help);
        // An empty URL opens nothing; OnClickTVCenter below opens its URL without this check.
        if (url != string.Empty)
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// "我要加盟"菜单响应
    /// </summary>
    public void OnClickCustom()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.join);
        if (url != string.Empty)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Webview, m_Window, url);
        }
    }

    /// <summary>
    /// 点击"离线缓存"进入离线缓存列表
    /// </summary>
    public void OnClickMyCache()
    {
        ShowMyCache(false);
    }

    /// <summary>
    /// 切换到"离线缓存"列表
    /// </summary>
    private void ShowMyCache(bool refresh)
    {
        SwitchToCommonList("离线缓存", new MyCacheItemDataSeed(), OnDelMyCache, refresh);
    }

    /// <summary>
    /// 响应"离线缓存"列表中的"删除任务"按键
    /// </summary>
    /// <param name="id">任务id</param>
    private void OnDelMyCache(uint id)
    {
        // The entry is removed under the current CacheSessionID, and the list is then rebuilt with
        // refresh set to true so that the removed task disappears.
        GameManager.Instance.CacheConfig.DelCache(GameManager.Instance.CacheConfig.CacheSessionID, id);
        ShowMyCache(true);
    }

    /// <summary>
    /// 点击去领取
    /// </summary>
    public void OnClickTVCenter()
    {
        string url = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.memReward);
        Application.OpenURL(url);

    }

    private void ShowLogin()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, m_Window);
    }

    public void OnClickHead()
    {
        if (AppDefine.HasLogin() == false)
        {
            ShowLogin();
        }
        else
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Setting, m_Window);
        }
    }

    /// <summary>
    /// 退出登录特殊处理
    /// </summary>
    private void OnLogoutCallback()
    {
        GameManager.Instance.DataMgr.OnLoginOut();
    }

    /// <summary>
    /// 设置
    /// </summary>
    public void OnClickSetting()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Setting, m_Window);
    }

    /// <summary>
    /// Both the VIP and the points entries open UI_Pt, and both only do so after a login.
    /// </summary>
    public void OnClickVip()
    {
        if (AppDefine.HasLogin() == false)
        {
            ShowLogin();
        }
        else
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Pt, m_Window);
        }
    }

    public void OnClickPt()
    {
        if (AppDefine.HasLogin() == false)
        {
            ShowLogin();
        }
        else
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Pt, m_Window);
        }
    }

    #endregion
}
