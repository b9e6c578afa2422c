/*
 * Drives an on-screen recording timer. show cancels any timers and, when opening, calls onBegin,
 * which either stops a recording already running or runs the stored begin action and starts a
 * counter that ticks once per second. Each tick updates the mm:ss label. For non-VIP users a tick
 * also stops recording through UIScan_Ctrl after 15 seconds and hides the VIP hint after 5.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RecHelp : MonoBehaviour
{

    public Text textTimeCount;
    public GameObject btnBack;
    public GameObject btnBegin;
    public GameObject btnVipTip;

    private Action beginAction;
    int timeCount = 0;

    public void Close()
    {
    }

    void Awake()
    {
    }

    public void onToggle(bool isOn)
    {
        PlayerPrefs.SetInt("RecHelp", isOn ? 1 : 0);
    }

    void InvokeTimeCount()
    {
        timeCount++;
        UpdateTimeCount();
    }

    void UpdateTimeCount()
    {
        int m = timeCount / 60;
        int s = timeCount - m * 60;
        // The label shows minutes and remaining seconds, zero-padded, so 75 ticks give m 1, s 15,
        // shown as 01:15.
        textTimeCount.text = string.Format("{0:D2}:{1:D2}", m, s);

        // Both checks are strict, so the non-VIP stop happens on the 16th tick and only while
        // inRecVcr is set. The hint is hidden from the 6th tick on.
        if (!AppDefine.IsVip())
        {
            //时间限制
            if (timeCount > 15 && UIScan_Ctrl.instance.inRecVcr)
            {
                GameManager.Instance.UIMgr.tipInfo().showTip("非会员只能录制15秒视频!");
                UIScan_Ctrl.instance.onClickStopVcr();
                return;
            }

            if (timeCount > 5)
                btnVipTip.SetActive(false);
        }
    }

    /// <summary>
    /// //去开通会员，看见更多的变脸
    /// </summary>
    public void OnGoVip()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Pt);
    }

    public void onBegin()
    {
        if (UIScan_Ctrl.instance.inRecVcr)
        {
            UIScan_Ctrl.instance.onClickStopVcr();
            return;
        }

        if (beginAction != null)
            beginAction();


        btnBack.SetActive(false);
        //开始计时
        timeCount = 0;
        UpdateTimeCount();
        InvokeRepeating("InvokeTimeCount", 1, 1);

        btnVipTip.SetActive(!AppDefine.IsVip());
    }

    public void show(bool flag, System.Action _ac = null, ScreenOrientation dir = ScreenOrientation.Portrait)
    {
        // Cancelling first stops a second show call from stacking another InvokeRepeating on top
        // of the one already running.
        CancelInvoke();

        UIShuiYin.instance.show(flag);

        beginAction = _ac;

        gameObject.SetActive(flag);
        textTimeCount.text = string.Empty;

        if (flag)
        {
            btnBack.SetActive(true);
            onBegin();
        }
        else
        {
            btnVipTip.SetActive(false);
        }
    }
}
