/*
 * A single confirmation box reached through a static Instance set in Awake, so Instance is null
 * until the object has awoken. Show replaces any earlier callbacks. OK and Cancel run their
 * callback, if any, then hide, and Close hides without calling either.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class TipBoxMgr : MonoBehaviour 
{
    /// <summary>
    /// These stay set after hiding and are replaced only by the next Show.
    /// </summary>
    public Action mActionOK;
    public Action mActionCancel;
    static TipBoxMgr mInstance = null;

    public Text mTextContent;

    public static TipBoxMgr Instance
    {
        get
        {
            return mInstance;
        }
    }

    void Awake()
    {
        mInstance = this;
        Hide();
    }

    public void Show(string content, Action okCb, Action cancelCb)
    {
        mTextContent.text = content;
        mActionOK = okCb;
        mActionCancel = cancelCb;
        gameObject.SetActive(true);

       
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClickOK()
    {
        if (mActionOK != null)
        {
            mActionOK();
        }
        Hide();
    }

    public void OnClickCancel()
    {
        if (mActionCancel != null)
        {
            mActionCancel();
        }
        Hide();
    }

    public void OnClickClose()
    {
        Hide();
    }
}
