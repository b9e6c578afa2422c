/*
 * Floating tip messages drawn from a pool of Text copies of one template. Each tip fades out while
 * rising to local y 300 over showTime. It then goes back to the pool with its color and position
 * reset.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITipInfo : UIWindowBase
{
    [SerializeField]
    Text imageTip;

    List<Text> tipList = new List<Text>();

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_TipInfo;
        }
    }

    public void showTip(string content, Color c, float showTime = 1.5f)
    {
        Text tipText = getTipObj();
        tipText.color = c;
        tipText.transform.GetComponent<Text>().text = content;
        tipText.DOFade(0f, showTime);
        tipText.transform.DOLocalMoveY(300f, showTime).OnComplete(() =>
        {
            cached(tipText);
        });
    }

    public void showTip(string content)
    {
        showTip(content, Color.black);
    }

    void cached(Text obj)
    {
        obj.gameObject.SetActive(false);
        obj.color = Color.black;
        obj.transform.localPosition = Vector3.zero;
        tipList.Add(obj);
    }

    Text getTipObj()
    {
        Text obj = null;
        // Reuses the oldest pooled tip; if none is free, a new copy is made under the template's
        // parent, so overlapping tips each get their own object.
        if (tipList.Count > 0)
        {
            obj = tipList[0];
            tipList.RemoveAt(0);
        }

        if (obj == null)
        {
            obj = Instantiate(imageTip);
            obj.transform.SetParent(imageTip.transform.parent, false);
        }

        obj.gameObject.SetActive(true);
        obj.color = Color.black;
        return obj;
    }
}
