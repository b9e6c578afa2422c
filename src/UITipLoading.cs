/*
 * Loading overlay showing a text progress value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITipLoading : UIWindowBase 
{
    [SerializeField]
    Text textLoading;

    public GameObject fullObj;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Loading;
        }
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();

        bool showFull = false;
        if (Data != null)
        {
            // Data must be a bool when set, as the cast throws otherwise; fullObj shows only when
            // it is true.
            showFull = (bool)Data;
        }
        fullObj.SetActive(showFull);

        // Resets the color on each show, so SetColor lasts only until the next show.
        textLoading.color = Color.white;
    }

    public void SetColor(Color c)
    {
        textLoading.color = c;
    }

    public void setProcess( float value )
    {
        // Truncates, so 0.456 shows as 45%.
        textLoading.text = string.Format("{0}%", (int)(value*100f));  
    }

    public void setProcessText(string txt)
    {
        textLoading.text = txt;       
    }

    public void setProcessText(string txt, float value)
    {
        // "Loading " with 0.5 shows "Loading 50%".
        textLoading.text = string.Format("{0}{1}%", txt, (int)(value * 100f));
    }

    void OnDisable()
    {
        textLoading.text = string.Empty;
    }
}
