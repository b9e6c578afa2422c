/*
 * Runs the share window for a picture or a video. OnShowWnd inspects Data: a Texture2D is
 * displayed, written as share.png under persistentDataPath and used as the share path. Any other
 * value is taken as the path of a video: the picture area is hidden and the share panel opens at
 * once. onClickShare passes sharePath to ShareManager as either a video or a picture, and in video
 * mode closing the share panel also leaves the window. onClickBack destroys the texture before
 * going back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using System.IO;

public class UI_SharePic : UIWindowBase
{
    public GameObject sharePanel;
    public RawImage m_picImage;
    public GameObject goPic;

    Texture2D tex;

    string sharePath = string.Empty;

    string screenShotPath;

    bool isWriting;

    bool isSaveToGallery;

    bool isVideoShare;

    bool isSaveSucess;

    bool isMoveToGallery;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_SharePic;
        }
    }

    public void onClickBack()
    {
        if (tex != null)
        {
            DestroyImmediate(tex);
            tex = null;
        }
        GameManager.Instance.UIMgr.Back(this);
    }
    /// <summary>
    /// 保存图片到手机
    /// </summary>
    public void onClickSavePic()
    {
        if (tex == null)
            return;

        byte[] pngData = tex.EncodeToPNG();
        // The file name is the local time to the second, so two saves within the same second use
        // the same name.
        string picPath = DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
        picPath = Application.persistentDataPath + "/" + picPath;
        File.WriteAllBytes(picPath, pngData);
        Debug.Log("onClickSavePic:" + picPath);
        PlatformInstance.SaveImageToGallery(picPath);
    }

    public void savePic(string path)
    {
        // isWriting blocks a second write while an asynchronous one is pending, and endWriter
        // clears it.
        if (isWriting)
        {
            return;
        }
        isWriting = true;
        byte[] bin = null;

        // The displayed texture is encoded as JPG at quality 80.
        bin = ((Texture2D)m_picImage.texture).EncodeToJPG(80);

        this.screenShotPath = path;
        Debug.Log("filename:" + screenShotPath);
        ScanUICam.s_scanCam.gameObject.SetActive(true);
        // endWriter completes the write and closes the stream.
        FileStream file = File.Open(this.screenShotPath, FileMode.Create);
        // The stream is passed as the async state so that endWriter can finish the write and
        // dispose of the stream.
        file.BeginWrite(bin, 0, bin.Length, new AsyncCallback(endWriter), file);
        Debug.Log(String.Format("截屏了一张图片: {0}", screenShotPath));


    }

    void endWriter(IAsyncResult end)
    {
        // The using block disposes of the stream after EndWrite. The gallery flags are set only
        // when isSaveToGallery was on.
        using (FileStream file = (FileStream)end.AsyncState)
        {
            file.EndWrite(end);
            isWriting = false;
            if (isSaveToGallery)
            {
                isSaveSucess = true;
                isMoveToGallery = true;
            }
        }
    }

    public void onClickShare(int index)
    {
        if(isVideoShare)
        {
            // When shareContentVideo returns false, the user is told the channel is not open yet.
            if(!ShareManager.inst.shareContentVideo(index,string.Empty,sharePath))
            {
                GameManager.Instance.UIMgr.tipInfo().showTip("暂未开放！");
            }
        }else{
            ShareManager.inst.shareContentPic(index, string.Empty, sharePath);
        }
    }

    public void onClickShowSharePanel(bool flag)
    {
        sharePanel.SetActive(flag);
        // Hiding the panel in video mode closes the whole window, because there is no picture view
        // to fall back to.
        if(!flag && isVideoShare)
        {
            onClickBack();
        }
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();
        // as yields null for anything that is not a Texture2D. Data that is neither a texture nor
        // a string then makes the string cast throw.
        tex = Data as Texture2D;
        if(tex == null)
        {
            isVideoShare = true;
            sharePath = (string)Data;
            goPic.SetActive(false);
            onClickShowSharePanel(true);
        }else
        {
            m_picImage.texture = tex;
            isSaveToGallery = false;
            isSaveSucess = false;
            sharePath = "share.png";
            sharePath = Application.persistentDataPath + "/" + sharePath;
            savePic();
            isVideoShare = false;
            goPic.SetActive(true);
        }
        
    }


    private void savePic()
    {
        byte[] pngData = tex.EncodeToPNG();
        
        // WriteAllBytes replaces any earlier share.png, so the file always holds the texture that
        // is showing now.
        File.WriteAllBytes(sharePath, pngData);
    }
}
