/*
 * Reward popup: type 0 shows a points amount, and types 1 and 2 show month or year VIP, each with
 * its sound. The popup hides itself after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITipReward : UIWindowBase
{
    public Text txtReward;
    public GameObject rewardObjVip;
    public GameObject rewardObjPt;
    public Text txtPt;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_TipReward;
        }
    }

    public override void OnInitWnd()
    {
        base.OnInitWnd();
    }

    public void UpdateInfo(int type,int pt)
    {
        if (type == 0)
        {
            rewardObjVip.SetActive(false);
            rewardObjPt.SetActive(true);
            txtPt.text = pt.ToString();
            txtReward.text = "+" + pt.ToString() + "积分";
            VoiceControl.instance.PlayVoice(VoiceType.pt);
        }
        else if (type == 1 || type == 2)
        {
            rewardObjVip.SetActive(true);
            rewardObjPt.SetActive(false);
            txtReward.text = type == 1 ? "月卡VIP" : "年卡VIP";
            VoiceControl.instance.PlayVoice(VoiceType.vip);
        }
        // Scheduled by name for any type, including values other than 0 to 2, which change nothing
        // shown.
        Invoke("OnHideWnd", 3);
    }

    public override void OnHideWnd()
    {
        base.OnHideWnd();
        // Also deactivates the object after the base hide.
        gameObject.SetActive(false);
    }
}
