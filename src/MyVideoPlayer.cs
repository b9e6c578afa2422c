/*
 * Shows a product video on a quad in front of a camera, and MyPicPlayer extends it for frame
 * sequences. setCam must run before show, which reads mCam and the max scales. play opens the
 * video and sizes the quad from the configured size, then resizes it from the decoded size once
 * the player reports ready. show derives the quad width from videoFactor and hands the transform
 * to the touch controller; fullScreen switches to an orthographic layout that fits the screen.
 */
using UnityEngine;
using EasyAR;

public class MyVideoPlayer : MonoBehaviour {
	public VideoPlayerBaseBehaviour vp;

	public Camera mCam;

	MeshRenderer videoRender;

	public float maxScaleH ;
	public float maxScaleW ;

    public float videoFactor;//视频宽高的比例
    public float soffset=3;

    public SetParent setParent;

    public Vector3 initTargetScale { get; set; }
    public Vector3 ImageTargetScale { get; set; }
    public Transform mPlayerTrans;

    public bool _IsTracked = false;

    GameConfigInfo.ProductInfo mVideoInfo;
    System.EventHandler mVideoReady;

	public virtual void Awake(){
		vp = GetComponentInChildren<VideoPlayerBehaviour>();
        if (vp != null)
        {
            videoRender = vp.GetComponent<MeshRenderer>();
        }
        setParent = GetComponent<SetParent>();
        mPlayerTrans = transform.Find("player");
	}

	public void SetVolume(bool flag){
        if (vp != null)
        {
            vp.Volume = flag ? 1 : 0;
        }
	}

    /// <summary>
    /// Both branches set the same rotation, so the device type does not change the result.
    /// </summary>
    public virtual void SwitchCamera(CameraDeviceBaseBehaviour.DeviceType device)
    {
        if (device == CameraDeviceBaseBehaviour.DeviceType.Front)//前置摄像头
        {
            mPlayerTrans.localEulerAngles = new Vector3(-90, 0, 0);
        }
        else//后置摄像头
        {
            mPlayerTrans.localEulerAngles = new Vector3(-90, 0, 0);
        }
    }

    public virtual void switchImagetargetRotation(bool isTarget)
    {
        if (isTarget)
        {
            mPlayerTrans.localEulerAngles = new Vector3(270, 270, 90);
        }
        else
        {
            mPlayerTrans.localEulerAngles = new Vector3(90, 0, 0);
        }
    }

    public virtual void Update() { }

    //重置视频播放位置信息
    public void resetPos()
    {
        // In image-target mode the object is detached and placed at the origin with the scale show
        // computed; other modes let SetParent restore the model.
        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.ImageTarget)
        {
            setParent.CancelSetParent();
            transform.position = Vector3.zero;
            transform.localEulerAngles = new Vector3(90, 0, 0);
            transform.localScale = ImageTargetScale;
        }
        else
        {
            setParent.ResetModel();
        }
    }

    public virtual void setCam(GameObject parent)
    {
        mCam = parent.GetComponent<Camera>();
        maxScaleH = 0.8f;
        // maxScaleW follows the screen aspect, e.g. 1920x1080 gives 0.8 * 1.778 = 1.42.
        maxScaleW = Screen.width / (float)Screen.height * maxScaleH;
    }

    public virtual void setVideoPath(string videoPath)
    {
        vp.Path = videoPath;
        videoRender.enabled = false;
    }

	public virtual void play(GameConfigInfo.ProductInfo videoInfo){
        mVideoInfo=videoInfo;
		Debug.Log ("player: play");
        vp.Open();
        // The handler of an earlier call is removed, so each ready event runs one handler.
        vp.VideoReadyEvent -= mVideoReady;
        mVideoReady = (object sender, System.EventArgs e) => {
			int videoW = mVideoInfo.Width;
			int videoH = mVideoInfo.Height;
            // The decoded size replaces the configured one only when the player reports a positive
            // value.
            if(vp.Width()>0)
            {
                videoW = vp.Width();
            }
            if (vp.Height() > 0)
            {
                videoH = vp.Height();
            }
            vp.Play();
            videoRender.enabled = true;

            Debug.Log("player:" + videoH + ";" + videoH);
            setScale(videoW, videoH);
            return;
        };
        vp.VideoReadyEvent += mVideoReady;
        // The quad is sized from the configured size right away, before the video is ready.
        setScale(mVideoInfo.Width, mVideoInfo.Height);
    }

    public void setScale(int videoW, int videoH)
    {
        // Stereo layouts keep one half, e.g. 3840x1080 side by side gives 1920x1080 and factor
        // 0.5625.
        if (vp.Type == VideoPlayerBaseBehaviour.VideoType.TransparentSideBySide) //左右立体视频
        {
            videoW /= 2;
        }
        else if (vp.Type == VideoPlayerBaseBehaviour.VideoType.TransparentTopAndBottom) { //上下立体视频
            videoH /= 2;
        }
        videoFactor = videoH / (float)videoW;

        show();
    }

	public virtual void show(){
        if (mCam.orthographic)
        {
            mCam.orthographic = false;
        }
		// Height stays at maxScaleH and width follows the aspect, e.g. factor 0.5625 with height
		// 0.8 gives width about 1.42.
		float pwidth = maxScaleH / videoFactor;

		Debug.Log (pwidth);
		Debug.Log (maxScaleH);

		transform.localScale = new Vector3 (pwidth, maxScaleH, 1);
		ImageTargetScale=transform.localScale;
		initTargetScale=transform.localScale;
		Debug.Log ("player s:" + transform.localScale);
		// Subtracting maxScaleH from itself gives 0, so the start height is soffset above
		// -orthographicSize.
		float poffset = (maxScaleH - maxScaleH) / 2.0f * 10;
        UIScan_Ctrl.instance.m_moveTouch.target = transform;
        UIScan_Ctrl.instance.m_moveTouch.rotationTarget = transform;

        // MyPicPlayer.show sets this link again after calling this method.
        UIScan_Ctrl.instance.m_moveTouch.picPlayer = null;
        setParent.setInitPos(new Vector3(0, -mCam.orthographicSize + poffset + soffset, 10));
        resetPos();
	}

    public void fullScreen()
    {
        if (!mCam.orthographic)
        {
            mCam.orthographic = true;
        }

        //获取视频的ui
        float videoSH = videoFactor * maxScaleH;//视频的显示宽度
        float imageH = maxScaleH;//显示图片的高度
        //表示全屏，计算哪个比较小，以最小为准
        if(videoSH > maxScaleW)//表示宽不够用了
        {
            videoSH = maxScaleW;
            imageH = videoSH / videoFactor;
        }
        GyroController.inst.targetCam.transform.localEulerAngles = new Vector3(90, 0, 0);
        transform.localEulerAngles = new Vector3(90,90, 0);
        transform.localPosition = new Vector3(-videoSH / 2 * 10, -10, 0);
        transform.localScale = new Vector3(imageH,videoSH, 1);
    }

    public virtual void OnTrack(bool istrack){
        _IsTracked = istrack;
    }

	/// <summary>
	/// The camera object passed to setCam is destroyed together with this player.
	/// </summary>
	public virtual void unload(){
        if (mCam != null)
        {
            Destroy(mCam.gameObject);
        }

        Destroy(gameObject);
    }
}
