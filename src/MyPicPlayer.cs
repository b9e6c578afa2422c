/*
 * Shows a product as a turntable of still frames instead of a playing video. delayPlay first tries
 * to load the frame JPGs cached in the persistent data folder; if any is missing, it starts frame
 * extraction from the video, which saves each frame through On_SaveTex and then calls
 * On_ExtractFrame_Finished. BeginTex sizes the quad from the frame dimensions and turns on Update.
 * Update steps through frames on a timer in autoplay or full-movie mode, or picks a frame from the
 * AR camera's yaw while tracked. TouchTurnTex steps frames by touch.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using RenderHeads.Media.AVProVideo.Demos;
using EasyAR;

public class MyPicPlayer : MyVideoPlayer {

	public Renderer _MR;
    public List<Texture2D> frameTexs;
    int frameCount;
    float perAngel;
    bool isLoadTex = false;

    public int w;
    public int h;

    string videoPath;
    int fileId;

    const int OffsetIndex = 1;//纠正纹理数组索引

    //播放视频时，视频图片转动图片参考索引
    float preAutoPlayTime = 0;
    //自动播放时，图片转动速度
    public float autoPlaySpeed = 0.03f;
    //自动播放时，图片转动当前索引
    int autoPlayIndex = OffsetIndex;

    /// <summary>
    /// Cleared by play for up-and-down files, so UpdateLeftRight halves the height instead of the
    /// width.
    /// </summary>
    bool isLeftRight = true;

    public float camYOffset = 0;

    public bool isAutoPlay = false;

    //设置自动播放
    public void SetAutoPlay(bool flag)
    {
        isAutoPlay = flag;
        if (!isAutoPlay && _IsTracked)
        {
            camYOffset = EasyARBehaviour.instance.renderCam.transform.rotation.eulerAngles.y;
        }
    }

    public virtual void SetMainTex(Texture2D tex)
    {
        if (_MR != null)
            _MR.material.mainTexture = tex;
    }

    //保存好支持查看的图片数据
    public void SetInfo(int _w,int _h,string rPath,int id)
    {
        this.w = _w;
        this.h = _h;
        this.videoPath = rPath;
        fileId = id;
    }

    public override void Awake()
    {
        setParent = GetComponent<SetParent>();
        mPlayerTrans = transform.Find("player");

        _MR = GetComponentInChildren<MeshRenderer>();
    }

    //获取到播放数据信息
    public override void play(GameConfigInfo.ProductInfo videoInfo)
    {
        if (videoInfo.FileType == (int)AppDefine.ELocalType.PicUpDown)
        {
            isLeftRight = false;
        }
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Loading);
        GameManager.Instance.UIMgr.tipLoading().setProcessText("加载中...");

        // The frame work is deferred 0.1 seconds through Invoke while the loading UI is shown.
        Invoke("delayPlay", .1f);
    }

	void delayPlay(){

		GameManager.Instance.UIMgr.HideUI (UIFlag.UI_Loading);

        // A zero size falls back to the one saved by an earlier extraction as "width,height", e.g.
        // "1920,1080" gives w 1920 and h 1080.
        if (w == 0 || h == 0)
        {
            string str = PlayerPrefs.GetString("fileId_" + fileId);
            if (!string.IsNullOrEmpty(str))
            {
                string[] ss = str.Split(',');
                if (ss.Length == 2)
                {
                    w = int.Parse(ss[0]);
                    h = int.Parse(ss[1]);
                }
            }
        }
        // LoadTex returns an empty list if any frame is missing, so a partial cache leads to a
        // full re-extraction.
        frameTexs = LoadTex(fileId.ToString(),w, h);
        if (frameTexs.Count == 0)
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Loading);
            // LoadTex and DeleteTex also use NumFrames to decide how many files to look for.
            FrameExtract._Instance.NumFrames = 144;
            FrameExtract._Instance.StartExtract(On_ExtractFrame_Finished, On_ExtractFrame_Update, videoPath, 0, On_SaveTex);
        }
        else
        {
            BeginTex();
        }
	}

    public override void setCam(GameObject parent)
    {
        soffset = 3;
        mCam = parent.GetComponent<Camera>();
        maxScaleH = 1.5f;
        // maxScaleW follows the screen aspect, e.g. 1920x1080 gives 1.778 * 1.5 = 2.67.
        maxScaleW = Screen.width / (float)Screen.height * maxScaleH;

    }

    public override void unload()
    {
        base.unload();
        if (frameTexs != null)
        {
            for (int i = 0; i < frameTexs.Count;i++ )
            {
                // Textures are destroyed before the list is cleared, since clearing alone would
                // not free them.
                Destroy(frameTexs[i]);
            }
            frameTexs.Clear();
        }
        GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
        FrameExtract._Instance.Stop();
    }

    //显示图片
    public override void show()
    {
        UIScan_Ctrl.OnUsePtTypeSucess();
        OnTrack(false);
        base.show();

        UIScan_Ctrl.instance.m_moveTouch.picPlayer = this;
    }

    //开始跟踪
    public override void OnTrack(bool istrack)
    {
        base.OnTrack(istrack);

        CorrectDir(istrack);
    }

    /// <summary>
    /// Tracking stores the current camera yaw and, unless IsSlarm is true, sets the player's x
    /// scale to 1; untracked resets the offset and mirrors the player with x scale -1.
    /// </summary>
    public virtual void CorrectDir(bool istrack)
    {
        //纠正图片翻转
        Vector3 playerScale = mPlayerTrans.localScale;
        if (istrack)
        {
            camYOffset = EasyARBehaviour.instance.renderCam.transform.rotation.eulerAngles.y;
            if (!UIScan_Ctrl.instance.IsSlarm())
            {
                playerScale.x = 1;
            }
        }
        else
        {
            camYOffset = 0;
            playerScale.x = -1;
        }
        mPlayerTrans.localScale = playerScale;
    }

	public override void Update () {
        if (isLoadTex)
        {
            if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.FullMovie || isAutoPlay)//自动播放
            {
                preAutoPlayTime += Time.deltaTime;
                // Frames advance once per autoPlaySpeed seconds, e.g. 0.03 s gives about 33 frames
                // a second, and wrap to 0 after the last.
                if (preAutoPlayTime > autoPlaySpeed)
                {
                    
                    // When tracked, the object turns to face the AR camera about its y axis only,
                    // keeping its own x and z rotation.
                    if (_IsTracked)
                    {
                        transform.localEulerAngles = Vector3.zero;
                        transform.localPosition = Vector3.zero;
                        Vector3 startEuler = transform.rotation.eulerAngles;
                        transform.LookAt(EasyARBehaviour.instance.renderCam.transform);
                        transform.rotation = Quaternion.Euler(new Vector3(startEuler.x, transform.rotation.eulerAngles.y, startEuler.z));

                        autoPlayIndex++;
                    }
                    else
                    {
                        autoPlayIndex++;
                    }
                    
                    preAutoPlayTime = 0;

                    if (autoPlayIndex < 0)
                    {
                        autoPlayIndex = frameTexs.Count - 1;
                    }else if (autoPlayIndex >= frameTexs.Count)
                    {
                        autoPlayIndex = 0;
                    }
                    SetMainTex(frameTexs[autoPlayIndex]);
                }
            }
            else if (_IsTracked)//被跟踪播放
            {
                Debug.Log(EasyARBehaviour.instance.renderCam.transform.rotation.eulerAngles.y + ";" + camYOffset);

                // The frame is the yaw divided by degrees per frame; with 144 frames perAngel is
                // 2.5, so yaw 90 gives 36, which SetFrame turns into 37.
                float camYaw = EasyARBehaviour.instance.renderCam.transform.rotation.eulerAngles.y;

                // For IsSlarm the yaw is mirrored and shifted half a turn, e.g. 30 becomes 150.
                if (UIScan_Ctrl.instance.IsSlarm())
                {
                    camYaw = -1 * camYaw;
                    camYaw += 180;
                }
               
                SetFrame((int)(camYaw/ perAngel));
            }
        }
	}

    //手动拨动图片
    public virtual void TouchTurnTex(bool isAdd)
    {
        if (isAdd)
        {
            autoPlayIndex++;
        }
        else
        {
            autoPlayIndex--;
        }

        // The index wraps both ways, so stepping back from 0 lands on the last frame.
        if (autoPlayIndex >= frameTexs.Count)
        {
            autoPlayIndex = 0;
        }
        else if (autoPlayIndex < 0)
        {
            autoPlayIndex = frameTexs.Count - 1;
        }
        SetMainTex(frameTexs[autoPlayIndex]);
    }

    public virtual void On_ExtractFrame_Update(float per)
    {
        GameManager.Instance.UIMgr.tipLoading().setProcessText("解析中", per);
    }

    public void On_ExtractFrame_Finished(List<Texture2D> frameTexs, int width, int height)
    {
        // Storing the size under fileId_<id> lets a later delayPlay load the cached frames without
        // sizes from SetInfo.
        PlayerPrefs.SetString("fileId_" + fileId, width + "," + height);
        GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
        this.frameTexs = frameTexs;
        w = width;
        h = height;
        BeginTex();
    }

    public void On_SaveTex(byte[] tex, int index)
    {
        // Files are named <fileId>_<index>.jpg, the pattern LoadTex and DeleteTex look for.
        string path = Application.persistentDataPath + "/" + fileId + "_" + index + ".jpg";
        File.WriteAllBytes(path, tex);
    }

    //更新左右图或者上下图的问题
    public virtual void UpdateLeftRight()
    {
        //计算视屏的比例
        if (isLeftRight)
        {
            this.w /= 2;
        }
        else
        {
            this.h /= 2;
        }
    }

    //启动转动图片功能
    public void BeginTex()
    {
        isLoadTex = true;
        // Frames span a full turn, e.g. 144 frames gives 2.5 degrees each.
        frameCount = frameTexs.Count;
        perAngel = 360f / frameCount;

        // Halving before videoFactor is taken gives the aspect of one half of the picture, e.g.
        // 1920x1080 side by side gives 960x1080 and factor 1.125.
        UpdateLeftRight();

        videoFactor = h / (float)w;

        show();
        // Steps one frame forward so a texture is set right away.
        TouchTurnTex(true);
    }

    //设置当前转动帧索引
    private void SetFrame(int findex)
    {
        // The shifted index is wrapped by one full count in either direction before use.
        findex++;
        if (findex >= frameTexs.Count)
        {
            findex -= (frameTexs.Count);
        }
        else if (findex < 0)
        {
            findex += (frameTexs.Count);
        }

        Debug.Log(findex);
        autoPlayIndex = findex;

        SetMainTex(frameTexs[findex]);
    }

    public static void SaveTex(List<Texture2D> frameTexs,string name)
    {
        for (int i = 0; i < frameTexs.Count; i++)
        {
            string path = Application.persistentDataPath + "/" + name + "_" + i + ".jpg";
            File.WriteAllBytes(path, frameTexs[i].EncodeToJPG());
        }
    }

    /// <summary>
    /// Each texture is created at w by h, then LoadImage replaces its contents with the decoded
    /// JPG; if any file is missing, the textures already loaded are destroyed and an empty list is
    /// returned.
    /// </summary>
    public static List<Texture2D> LoadTex(string name, int w, int h)
    {
        Debug.Log(Application.persistentDataPath);
        List<Texture2D> frameTexs = new List<Texture2D>();
        for (int i = 0; i < FrameExtract._Instance.NumFrames; i++)
        {
            string path = Application.persistentDataPath + "/" + name + "_" + i + ".jpg";
            Debug.Log(path);
            if (!File.Exists(path))
            {
                for (int j = 0; j < frameTexs.Count; j++)
                {
                    DestroyImmediate(frameTexs[j], true);
                }
                return new List<Texture2D>();
            }
            Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
            tex.LoadImage(File.ReadAllBytes(path));
            frameTexs.Add(tex);
        }
        return frameTexs;
    }

    /// <summary>
    /// Deletes up to NumFrames files for the name, skipping absent ones.
    /// </summary>
    public static void DeleteTex(string name)
    {
        for (int i = 0; i < FrameExtract._Instance.NumFrames; i++)
        {
            string path = Application.persistentDataPath + "/" + name + "_" + i + ".jpg";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
