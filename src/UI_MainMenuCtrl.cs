/*
 * Drives the main menu window, where three bottom toggles switch between the home page, the filter
 * list and the user centre, and two toggles inside the home page switch between MainPageCtrl and
 * MainPageFind. OnToggle records the chosen bottom toggle in m_CurToggle, and ShowToggle shows
 * that toggle's page and hides the others, so OnRefreshWnd can show the same tab again with
 * refresh set. On Android, Update turns the back key into a two-press exit: the first press shows
 * tipQuit and stamps tipQuitTime, and a second press while the tip is still visible quits. The
 * remaining buttons open the search, user, detail and scan windows through the UI manager, passing
 * this window as the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_MainMenuCtrl : UIWindowBase {
    public static float s_ScreenW = 0;

    [SerializeField]
    private Toggle m_MainToggle;             //首页按钮
    [SerializeField]
    private Toggle m_FilterToggle;           //分类按钮
    [SerializeField]
    private Toggle m_UserToggle;             //用户按钮
    [SerializeField]
    private Toggle m_mainPageToggle1;        //首页新游按钮
    [SerializeField]
    private Toggle m_mainPageToggle2;        //首页新游按钮
    [SerializeField]
    private GameObject m_mainTop;
    [SerializeField]
    private MainPageCtrl m_MainPageCtrl;     //主页
    [SerializeField]
    private FilterCtrl m_FilterCtrl;        //分类筛选列表
    [SerializeField]
    private RectTransform m_FilterRect;
    [SerializeField]
    private UI_UserCtrl m_UserCtrl;         //个人中心
    [SerializeField]
    private MainPageFind m_MainPageFind;

    [SerializeField]
    private Text mTitle;
    [SerializeField]
    private GameObject tipQuit;
    private bool initGridCell = false;

    private Toggle m_CurToggle;

    public const float PicRatio = 0.64f;  //需求规定首页图片的宽高比例

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_MainMenu;
        }
    }

    public override void OnInitWnd()
    {
        base.OnInitWnd();
        
        m_MainPageFind.Init();

        // The isOn argument is not checked, so any change of this toggle, whether it turns on or
        // off, runs ShowMainPage for its page.
        m_mainPageToggle1.onValueChanged.AddListener((bool isOn) =>
        {
            ShowMainPage(0);
        });

        m_mainPageToggle2.onValueChanged.AddListener((bool isOn) =>
        {
            ShowMainPage(1);
        });
    }

    /// <summary>
    /// pageType 0 shows MainPageCtrl and hides the find page, and any other value does the reverse;
    /// the shown page always gets refresh set to true.
    /// </summary>
    private void ShowMainPage(int pageType)
    {
        if (pageType == 0)
        {
            m_MainPageFind.Hide();
            m_MainPageCtrl.Show(true);
        }
        else
        {
            m_MainPageCtrl.Hide();
            m_MainPageFind.Show(true);
        }
    }

    public override void OnShowWnd()
    {
        // Each showing starts on the home tab with the exit tip hidden, so a tip left visible
        // before the window was hidden cannot carry over into a later back press.
        m_MainToggle.isOn = true;
        tipQuit.SetActive(false);
        base.OnShowWnd();
    }

    /// <summary>
    /// All four pages and the exit tip are hidden here, so none of them stays active behind another
    /// window.
    /// </summary>
    public override void OnHideWnd()
    {
        m_MainPageFind.Hide();
        m_MainPageCtrl.Hide();
        m_FilterCtrl.Hide();
        m_UserCtrl.Hide();
        tipQuit.SetActive(false);
    }

    public override void OnRefreshWnd()
    {
        // m_CurToggle is set only by OnToggle, and passing refresh as true asks the current page
        // to reload its content instead of just becoming visible.
        ShowToggle(m_CurToggle, true);
        base.OnRefreshWnd();
    }

    /// <summary>
    /// 底部页签菜单按钮响应
    /// </summary>
    public void OnToggle(Toggle toggle)
    {
        // Toggles in a group also fire for the toggle that turns off, and acting only when isOn is
        // true stops the deselected toggle from overwriting m_CurToggle.
        if(toggle.isOn == true)
        {
            m_CurToggle = toggle;
            ShowToggle(toggle, false);
        }
    }

    /// <summary>
    /// isOn is set first so that a call from OnRefreshWnd also moves the visible selection. Each
    /// branch shows one page and hides the rest, and a toggle that matches none of the three
    /// changes only its isOn value.
    /// </summary>
    private void ShowToggle(Toggle toggle, bool refresh = false)
    {
        //刷新UI
        toggle.isOn = true;
        //根据页签显示主页面和个人中心页面
        if (toggle == m_MainToggle)
        {  
            m_mainTop.gameObject.SetActive(true);
            m_MainPageCtrl.Show(refresh);
            // Turning on the first home sub-toggle fires its listener, which calls ShowMainPage(0)
            // and shows MainPageCtrl in place of the find page.
            m_mainPageToggle1.isOn = true;
            m_FilterCtrl.Hide();
            m_UserCtrl.Hide();
            mTitle.text = "首页";

        }
        else if (toggle == m_FilterToggle)
        {
            // Only the filter tab hides the top bar; the home tab and the user tab both show it.
            m_mainTop.gameObject.SetActive(false);
            m_FilterCtrl.Show(refresh);
            m_MainPageCtrl.Hide();
            m_MainPageFind.Hide();
            m_UserCtrl.Hide();
            mTitle.text = "分类";
        }
        else if (toggle == m_UserToggle)
        {
            m_mainTop.gameObject.SetActive(true);
            m_UserCtrl.Show(refresh);
            m_FilterCtrl.Hide();
            m_MainPageCtrl.Hide();
            m_MainPageFind.Hide();
            mTitle.text = "个人中心";
        }
    }

    void Update()
    {
        // The exit tip hides itself 2 seconds after it was shown. realtimeSinceStartup ignores
        // Time.timeScale, so a paused game still counts the time.
        if (tipQuit.activeSelf == true)
        {
            if(Time.realtimeSinceStartup - tipQuitTime > 2f)
            {
                tipQuit.SetActive(false);
            }
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            //检测按下返回键
            if (Input.GetKeyDown(KeyCode.Escape) && gameObject.activeSelf == true)
            {
                // A second back press while the tip is still visible quits. Otherwise the press
                // only records the time and shows the tip, so one accidental press never closes
                // the app.
                if (tipQuit.activeSelf == true)
                {
                    Application.Quit();
                }
                else
                {
                    tipQuitTime = Time.realtimeSinceStartup;
                    tipQuit.SetActive(true);
                }
            }
        }
    }

    #region UI响应回调
    public void OnClickSearch()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Search, this);
    }

    public void OnClickUser()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_User, this, UIID);
    }

    public void ShowDetail(GameConfigInfo.ProductInfo info)
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find_Detail, this, info);
    }

    public void OnClickTwoCode()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_scanTwoCode, this);
    }

    /// <summary>
    /// Read only while tipQuit is active, and written each time Update shows the tip.
    /// </summary>
    private float tipQuitTime;
    #endregion
}
