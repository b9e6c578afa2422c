/*
 * A picture player that turns the local video into a segmented frame sequence. play hides the
 * renderer and extracts frames with FrameExtract, showing progress from 0 to 50%. BodySeg then
 * sends each frame to BDToolMgr one second apart and moves progress from 50 to 100%. When every
 * result has arrived, they become frameTexs, videoFactor is set, and BeginBd shows the model,
 * opens a looping off-screen video and starts auto-playing the sequence. One failed frame ends the
 * process with an error tip.
 */
using RenderHeads.Media.AVProVideo.Demos;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyPicBd : MyPicPlayer
{
    RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer;
    public GameObject mediaGo;
    public override void play(GameConfigInfo.ProductInfo videoInfo)
    {
        _MR.gameObject.SetActive(false);
        resetPos();
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Loading, null, true);
        GameManager.Instance.UIMgr.tipLoading().setProcessText("AI识别中...");
        FrameExtract._Instance.NumFrames = AppDefine.bdSplitFrameCount;
        FrameExtract._Instance.StartExtract(On_ExtractFrame_FinishedBd, On_ExtractBdFrame_Update, AppDefine.LocalVideoUrl, 6000, null);
    }

    void On_ExtractBdFrame_Update(float per)
    {
        // Extraction fills the first half of the bar: per = 0.5 shows 25%.
        int progressBarV = (int)(50 * per);
        GameManager.Instance.UIMgr.tipLoading().setProcessText("AI识别中:" + progressBarV + "%");
    }

    public override void UpdateLeftRight()
    {
        return;
    }

    void BeginBd(int w, int h)
    {
        UIScan_Ctrl.OnUsePtTypeSucess();
        show();
        mediaGo = UnityEngine.Object.Instantiate(Resources.Load("VideoBd")) as GameObject;
        // The video object is placed far off to the side.
        mediaGo.transform.position = new Vector3(9999, 0, 0);
        mediaPlayer = mediaGo.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
        mediaPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, AppDefine.LocalVideoUrl, true);
        mediaPlayer.m_Loop = true;
        // Example: a video length of 8 gives an autoPlaySpeed of 0.5.
        autoPlaySpeed = AppDefine.LocalVideoLen / 16f;
        BeginTex();
        SetAutoPlay(true);
        _MR.gameObject.SetActive(true);
    }

    public override void unload()
    {
        if (mediaGo != null)
        {
            Destroy(mediaGo);
        }
        if (AppDefine.LocalTexList != null)
        {
            // Unloads every texture in AppDefine.LocalTexList before the base unload.
            for (int i = 0; i < AppDefine.LocalTexList.Count; i++)
            {
                Resources.UnloadAsset(AppDefine.LocalTexList[i]);
            }
        }
        base.unload();
    }

    public override void setCam(GameObject parent)
    {
        soffset = 5f;
        mCam = parent.GetComponent<Camera>();
        maxScaleH = 1F;
        // Width limit follows the screen aspect: 1080 × 1920 gives 1 × 1080 / 1920 = 0.5625.
        maxScaleW = (float)Screen.width / (float)Screen.height * maxScaleH;
    }

    /// <summary>
    /// Empty, so texture-stepping requests from swipes do nothing for this player.
    /// </summary>
    public override void TouchTurnTex(bool isAdd)
    {
    }

    public void On_ExtractFrame_FinishedBd(List<Texture2D> frameTexs, int width, int height)
    {
        // In the Windows editor, each extracted frame is also written as a JPG in the folder above
        // Assets.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (frameTexs != null)
            {
                for (int i = 0; i < frameTexs.Count; i++)
                {
                    System.IO.File.WriteAllBytes(Application.dataPath + "/../test" + i + ".jpg", frameTexs[i].EncodeToJPG());
                }
            }
        }
        // No frames: hide loading, show the video-time tip, and stop before segmentation.
        if (frameTexs == null || frameTexs.Count <= 0)
        {
            GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
            UIScan_Ctrl.instance.ShowVideoTimeTip();
            return;
        }
        StartCoroutine(BodySeg(frameTexs, width, height));


    }


    IEnumerator BodySeg(List<Texture2D> texList, int width, int height)
    {
        Debug.Log("BodySeg1");
        int bodySeqCount = 0;
        bool failed = false;
        // Filled with nulls up to the frame count so each result can be written at its own index.
        List<Texture2D> bdList = new List<Texture2D>(new Texture2D[texList.Count]);
        int totalTexCount = texList.Count;
        for (int i = 0; i < totalTexCount; i++)
        {
            // Each callback keeps its own copy of the loop index.
            int index = i;
            System.Action<Texture2D, int, int> onSegmented = (Texture2D tex, int w, int h) =>
             {
                 Debug.LogFormat("bodyseq:{0};{1}", w, h);
                 // After a failed frame the others are dropped and BeginBd is never reached.
                 if (failed)
                 {
                     if (tex != null)
                         Destroy(tex);
                     return;
                 }
                 if (tex == null)
                 {
                     failed = true;
                     bdList.ForEach(t => { if (t != null) Destroy(t); });
                     GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
                     GameManager.Instance.UIMgr.tipInfo().showTip("分离图片失败!");
                     return;
                 }
                 bodySeqCount++;

                 float perBodySeq = (float)bodySeqCount / (float)totalTexCount;

                 // Segmentation fills the second half of the bar: 3 of 16 frames gives 50 + 9.375,
                 // shown as 59%.
                 int progressBarV = (int)(50 + (50 * perBodySeq));
                 GameManager.Instance.UIMgr.tipLoading().setProcessText("AI识别中:" + progressBarV + "%");

                 // Results may arrive in any order; bdList keeps them in the order they were sent.
                 bdList[index] = tex;
                 // The last result decides the final size and aspect (h / w), then starts
                 // playback.
                 if (totalTexCount == bodySeqCount)
                 {
                     GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
                     frameTexs = bdList;
                     this.w = w;
                     this.h = h;
                     videoFactor = (float)h / (float)w;
                     Debug.Log("videoFactor:" + videoFactor);
                     BeginBd(w, h);
                 }
             };

            // Once a failure is seen, no further frames are sent; each source frame is destroyed
            // after being sent, and the loop waits one second before the next.
            if (!failed)
                BDToolMgr.instance.BodySeg(texList[i], onSegmented, width, height);

            Destroy(texList[i]);
            yield return new WaitForSeconds(1f);
        }
    }

    public override void CorrectDir(bool istrack)
    {
        // x scale is -1 whether or not the content is tracked; only camYOffset changes, set to the
        // render camera's yaw while tracked and 0 otherwise.
        Vector3 playerScale = mPlayerTrans.localScale;
        if (istrack == true)
        {
            camYOffset = EasyAR.EasyARBehaviour.instance.renderCam.transform.rotation.eulerAngles.y;
            playerScale.x = -1;
        }
        else
        {
            camYOffset = 0f;
            playerScale.x = -1;
        }
        mPlayerTrans.localScale = playerScale;
    }

    public override void SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType device)
    {
        // Both cameras give the same -90° x rotation.
        if (device == EasyAR.CameraDeviceBaseBehaviour.DeviceType.Back)
        {
            mPlayerTrans.localEulerAngles = new Vector3(-90, 0, 0);
        }
        else
        {
            mPlayerTrans.localEulerAngles = new Vector3(-90, 0, 0);
            ;
        }
    }

    public override void switchImagetargetRotation(bool isTarget)
    {
        // Either way the player child is set to -90° about x.
        if (isTarget)
        {
            mPlayerTrans.localEulerAngles = new Vector3(-90, 0, 0);
        }
        else
        {
            mPlayerTrans.localEulerAngles = new Vector3(-90, 0, 0);
        }
    }

}
