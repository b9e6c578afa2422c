/*
 * Runs an AR viewing session for one product. On show, the window resets its UI flags and builds a
 * nested TargetLoad that downloads or opens the product's content, then opens the device camera.
 * On hide, it tears that content down and closes the camera. TargetLoad's OnLoadEnd creates a gyro
 * camera rig and a video, picture or model player that floats in front of the camera.
 * OnTargetFound reparents the player onto a recognised photo target or SLAM anchor, and
 * OnTargetLost moves it back. The static instance lets TargetLoad reach the live window, and the
 * static usePtType holds a pending point action that is forwarded once content starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using EasyAR;
using System;
using UnityEngine.Events;
using System.IO;
using System.Collections.Generic;

public class UIScan_Ctrl : UIWindowBase
{
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened window; TargetLoad and the
    /// static helpers reach the UI through it.
    /// </summary>
    public static UIScan_Ctrl instance = null;
    public MoveTouch m_moveTouch;
    public FilesManager imageCreater;
    public GameObject mBtnPanel;
    public RecHelp mRecHelp;
    public GameObject mFullscreenBackBtn;
    public PhotoTargetPanel mPhotoTargetPanel;

    public GameObject mBtnPhotoTarget;

    public GameObject mLock;
    public GameObject mUnlock;
    public GameObject mBtnPrefabRotiaon;
    public Button mBtnSignUrl;
    public Button mBtnPlayPic;
    public GameObject mImgBtnPlayPic;
    public GameObject mImgBtnPausePic;
    public GameObject mSaveVideoSucess;

    public Toggle mBtnPlaySlam;

    public Button mBtnFullCam;
    public GameObject fullCamBtnPanel;
    public Toggle toggleFullScreenDir;

    public GameObject colorPanel;
    public Toggle toggleBlue;
    public Toggle toggleGreen;

    public Button btnOptHelp;
    public Button btnUpload;

    /// <summary>
    /// Static so it survives between window shows: SetUsePtType stores it before the window opens,
    /// OnUsePtTypeSucess consumes it, and OnHideWnd clears it.
    /// </summary>
    static ActionUsePt.EType usePtType = ActionUsePt.EType.none;
    /// <summary>
    /// FullMovie while full screen, ImageTarget while content sits on a tracked target, CommonMovie
    /// otherwise; Update and OnTargetLost branch on it.
    /// </summary>
    public ScanType mScanType = ScanType.CommonMovie;
    public static bool isScanList = false;

    /// <summary>
    /// Camera currently in use; InitDevice resets it on every show and OnClickSwitchCameara flips
    /// it between Front and Back.
    /// </summary>
    CameraDeviceBaseBehaviour.DeviceType mDevice = CameraDeviceBaseBehaviour.DeviceType.Back;
    /// <summary>
    /// Rebuilt by every InitTarget call through LoadTarget; OnHideWnd calls Hide on it to release
    /// the players, targets and asset bundle.
    /// </summary>
    TargetLoad mLoadTarget = null;

    /// <summary>
    /// Separate from the SLAM object owned by TargetLoad; only showSaveSdCardImageTarget creates
    /// this one, and TargetLoad.Hide does not destroy it.
    /// </summary>
    ARSceneSlam mSlamTarget = null;
    /// <summary>
    /// Selects how the back key and the target callbacks behave; see mScanType.
    /// </summary>
    public enum ScanType
    {
        CommonMovie,
        FullMovie,
        ImageTarget
    }

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Scan;
        }
    }

    private GameConfigInfo.ProductInfo mProductInfo;

    private int mIsTakeTargetPhoto = 0;


    /// <summary>
    /// Becomes true 0.2 s after OnShowWnd through delayShow, and false again in OnHideWnd.
    /// </summary>
    public bool IsShow { get; set; }
    /// <summary>
    /// Listeners are added once here, while OnShowWnd may run many times, so none of them are added
    /// twice.
    /// </summary>
    public void Awake()
    {
        IsShow = false;
        instance = this;
        mBtnPlayPic.onClick.AddListener(() =>
        {
            // Flips picture auto-play; UpdateAutoPlayingBtn then swaps the play and pause icons
            // and pushes the flag to a picture player.
            isAutoPlayingPic = !isAutoPlayingPic;
            UpdateAutoPlayingBtn();
        });

        mBtnPlaySlam.onValueChanged.AddListener((bool val) =>
        {
            EnableSlam(val);
        });

        toggleFullScreenDir.onValueChanged.AddListener((bool val) =>
        {
            // The value is inverted, so the toggle being off makes RotationFullCam receive true.
            GyroController.inst.RotationFullCam(!val);
        });

        mBtnFullCam.onClick.AddListener(() =>
        {
            // Setting isOn to false fires the listener above when the toggle was on, so gyro
            // full-cam mode starts with RotationFullCam(true) applied.
            toggleFullScreenDir.isOn = false;
            toggleFullScreenDir.gameObject.SetActive(true);
            mBtnFullCam.gameObject.SetActive(false);
            GyroController.inst.EnableFullCam(true);
        });

        btnOptHelp.onClick.AddListener(() =>
        {
            btnOptHelp.gameObject.SetActive(false);
            // Stores the flag that OnShowWnd reads, so the help button stays hidden on every later
            // show.
            PlayerPrefs.SetInt("OptHelp", 1);
        });

        btnUpload.onClick.AddListener(() =>
        {
            // The upload takes the local video path and the product's file type; InitTarget shows
            // this button only for VIP users with local green-screen products.
            UIUploadProduct.VipUploadData data = new UIUploadProduct.VipUploadData();
            data.localType = (AppDefine.ELocalType)mProductInfo.FileType;
            data.filePath = AppDefine.LocalVideoUrl;
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_UploadProduct, this, data);
        });

        toggleBlue.onValueChanged.AddListener((bool val) =>
        {
            // Only the toggle that turns on acts, so switching from blue to green does not also
            // call SetColorChoose for the toggle turning off.
            if (val)
            {
                SetColorChoose(Color.blue);
            }
        });

        toggleGreen.onValueChanged.AddListener((bool val) =>
        {
            if (val)
            {
                SetColorChoose(Color.green);
            }
        });
    }

    /// <summary>
    /// The play icon shows while auto-play is off and the pause icon while it is on. The flag
    /// reaches the player only when the loaded video player is a MyPicPlayer; other players and a
    /// missing target are left alone.
    /// </summary>
    public void UpdateAutoPlayingBtn()
    {
        mImgBtnPlayPic.SetActive(!isAutoPlayingPic);
        mImgBtnPausePic.SetActive(isAutoPlayingPic);

        if (mLoadTarget != null)
        {
            if (mLoadTarget.mVideoPlayer != null)
            {
                var pic = mLoadTarget.mVideoPlayer as MyPicPlayer;
                if (pic != null)
                {
                    pic.SetAutoPlay(isAutoPlayingPic);
                }
            }
        }
    }

    /// <summary>
    /// A refresh replays the whole show path, resetting every flag and building a new target.
    /// </summary>
    public override void OnRefreshWnd()
    {
        OnShowWnd();
    }

    /// <summary>
    /// Resets all session state before loading. trackFlag 0 re-enables both the SLAM toggle and the
    /// photo-target button, the record flags are cleared, and the photo slot index restarts at 0.
    /// </summary>
    public override void OnShowWnd()
    {
        if (PlayerPrefs.GetInt("OptHelp", 0) == 0)
        {
            btnOptHelp.gameObject.SetActive(true);
        }

        UIShuiYin.instance.showColorPanel(false, Color.white);
        colorPanel.SetActive(false);

        trackFlag = 0;
        UpdateSlamAndPicBtn();

        mScanType = ScanType.CommonMovie;
        isWriting = false;
        inRecVcr = false;
        takePhotoIndex = 0;
        ShowBtnPanel(true);
        mPhotoTargetPanel.Hide();
        mRecHelp.show(false);
        SetLockModelState (false);
		mRcordLocalPanel.Show(false);
        hideSaveVideoTip();

        // Data may not be a ProductInfo; then mProductInfo is null and the window opens the local
        // record panel instead of loading content.
        mProductInfo = Data as GameConfigInfo.ProductInfo;

        btnUpload.gameObject.SetActive(false);
        Toggle.ToggleEvent tog = new Toggle.ToggleEvent();
        tog.AddListener(SetLockModelState);

        // Auto-play always starts off; InitTarget decides whether the play button is visible for
        // this product.
        isAutoPlayingPic = false;
        mBtnPlayPic.gameObject.SetActive(false);

        if (mProductInfo != null)
        {
            InitTarget(mProductInfo);
        }
        else
        {
            // Without a product the record panel is told which point action is pending, and the
            // main button panel is hidden in its favour.
            mRcordLocalPanel.SetRecordType(usePtType);
            mRcordLocalPanel.Show(true);
            ShowBtnPanel(false);
        }

        UpdateAutoPlayingBtn();
        // The AR render camera is enabled before InitDevice opens the physical camera; OnHideWnd
        // and onClickFullScreen undo both.
        EasyAR.ARBuilder.Instance.SetRenderCamera(true);

        InitDevice();
        base.OnShowWnd();

        // Delays IsShow so it only becomes true 0.2 s after showing.
        Invoke("delayShow", 0.2f);

        showPrefabRotiationBtn(false);
    }

    /// <summary>
    /// Prepares one product for viewing. Remote products send a scan-count request, local
    /// green-screen products enable the upload button for VIP users, and LoadTarget then starts
    /// loading the content. The sign-link button and the picture play button are set up to match
    /// the product.
    /// </summary>
    public void InitTarget(GameConfigInfo.ProductInfo productInfo)
    {
        mProductInfo = productInfo;
        if (!mProductInfo.IsLocal)
        {
            ActionAddScan action = new ActionAddScan();
            action.sendProductId = mProductInfo.ID.ToString();
            // The response callback is empty; the load below does not wait for or depend on this
            // request.
            NetHttp.Instance.Send(action, (ActionBase actionBase) =>
            {
            });
        }
        else
        {
            if (AppDefine.IsVip())
            {
                //如果是Vip会员
                if (mProductInfo.FileType == (int)AppDefine.ELocalType.GreenPic3d ||
                    mProductInfo.FileType == (int)AppDefine.ELocalType.GreenVideo)
                {
                    //代表当前为本地资源
                    btnUpload.gameObject.SetActive(true);
                }
            }
        }

        LoadTarget(mProductInfo);

        if (!string.IsNullOrEmpty(mProductInfo.URLSign))
        {
            mBtnSignUrl.gameObject.SetActive(true);
            mBtnSignUrl.transform.Find("Text").GetComponent<Text>().text = mProductInfo.URLSign;
            // Listeners are removed first so repeated InitTarget calls leave exactly one OpenURL
            // handler on the button.
            mBtnSignUrl.GetComponent<Button>().onClick.RemoveAllListeners();
            mBtnSignUrl.GetComponent<Button>().onClick.AddListener(() =>
            {
                Application.OpenURL(mProductInfo.URL);
            });
        }
        else
        {
            mBtnSignUrl.gameObject.SetActive(false);
        }

        // For positive file types the play button shows only for the two side-by-side picture
        // layouts and the green 3D picture; any other positive type hides it.
        if (mProductInfo.FileType > 0)
        {
            bool pic = false;
            if (mProductInfo.FileType == (int)AppDefine.ELocalType.PicLeftRight ||
                mProductInfo.FileType == (int)AppDefine.ELocalType.PicUpDown ||
                mProductInfo.FileType == (int)AppDefine.ELocalType.GreenPic3d)
            {
                pic = true;
            }
            mBtnPlayPic.gameObject.SetActive(pic);
        }

        UpdateAutoPlayingBtn();
    }


    public void ShowBtnPanel(bool val)
    {
        mBtnPanel.gameObject.SetActive(val);
    }
    void delayShow()
    {
        IsShow = true;
    }
    /// <summary>
    /// Leaves the scan view. The SLAM toggle is turned off and EnableSlam(false) is called
    /// directly, so the tracker component is destroyed even when the toggle was already off. The
    /// pending point action is dropped. The camera and AR render camera close last.
    /// </summary>
    public override void OnHideWnd()
    {
        mBtnPlaySlam.isOn = false;
        EnableSlam(false);
        usePtType = ActionUsePt.EType.none;
        if (mLoadTarget != null)
        {
            // isGotoShare is set by a screen capture before the share UI opens; it picks
            // Hide(false) once and is cleared here.
            if (isGotoShare)
            {
                isGotoShare = false;
                mLoadTarget.Hide(false);
            }
            else {
                mLoadTarget.Hide(true);
            }

        }
        IsShow = false;
        AppDefine.CloseCamera();
        EasyAR.ARBuilder.Instance.SetRenderCamera(false);
        base.OnHideWnd();
    }
    /// <summary>
    /// If the content is still downloading (mOnLoadComplete false after Init), the resource manager
    /// is told to stop all loads before the window goes back.
    /// </summary>
    public void OnClickReturn()
    {
        if (mLoadTarget != null)
        {
            if (!mLoadTarget.mOnLoadComplete)
            {
                GameManager.Instance.ResMgr.StopAllLoad = true;
            }
        }
        GameManager.Instance.UIMgr.Back(this);
    }
    public static void SetUsePtType(ActionUsePt.EType etype)
    {
        usePtType = etype;
    }
    /// <summary>
    /// Runs the stored point action at most once per SetUsePtType: the type is reset to none right
    /// after it is forwarded.
    /// </summary>
    public static void OnUsePtTypeSucess()
    {
        if (usePtType != ActionUsePt.EType.none)
        {
            ClientStart.instance.ActionPt(usePtType);
            usePtType = ActionUsePt.EType.none;
        }
    }
    public GameObject tipScan;

    public GameObject tipTime;

    /// <summary>
    /// The scan tip appears after a 1 s delay; hideScanTip cancels that pending call so a quick
    /// hide does not reopen it.
    /// </summary>
    public void showScanTip()
    {
        Invoke("_showScanTip", 1);
    }

    public void hideScanTip()
    {
        CancelInvoke("_showScanTip");
        tipScan.SetActive(false);
    }
    private void _showScanTip()
    {
        tipScan.SetActive(true);
    }

    public void ShowVideoTimeTip()
    {
        tipTime.SetActive(true);
    }

    /// <summary>
    /// True from the moment RecHelp's callback starts recording until onClickStopVcr; the stop
    /// button does nothing while this is false.
    /// </summary>
    public bool inRecVcr = false;

    public RecordLocalPanel mRcordLocalPanel;

    void CaptureScreenshot(Camera camera, Rect rect)
    {
        var texshot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        texshot.ReadPixels(rect, 0, 0);
        texshot.Apply();

        ScanUICam.s_scanCam.gameObject.SetActive(true);
    }

    /// <summary>
    /// Created the first time SLAM is enabled and reused by later StartTrack calls;
    /// EnableSlam(false) destroys it and sets this back to null.
    /// </summary>
    EasyAR.ARSceneTrackerBehaviour arSceneBaseBehaviour = null;

    string screenShotPath = string.Empty;

    public bool isAutoPlayingPic = false;

    /// <summary>
    /// 0 = no tracking mode chosen, 1 = photo image targets in use, 2 = SLAM in use. The two modes
    /// shut each other out, and OnShowWnd resets the value to 0.
    /// </summary>
    int trackFlag = 0;


    /// <summary>
    /// Blocks OnClickCapture while a capture is in progress.
    /// </summary>
    bool isWriting = false;

    bool isScreenShotPath = false;

    bool isGotoShare = false;

    bool isTakePhoto = false;

    /// <summary>
    /// Slot for the next photo-target file, cycling through 0, 1 and 2 so at most three photo files
    /// exist.
    /// </summary>
    int takePhotoIndex = 0;

    /// <summary>
    /// Expects AsyncState to be the FileStream given to BeginWrite; the using block disposes it
    /// after EndWrite, then the write flags are updated.
    /// </summary>
    void endWriter(IAsyncResult end)
    {
        using (FileStream Fwrite = (FileStream)end.AsyncState)
        {
            Fwrite.EndWrite(end);
            isWriting = false;
            isScreenShotPath = true;
        }
    }

    /// <summary>
    /// The scan UI camera is switched off before the coroutine so the screenshot contains the AR
    /// view without the UI overlay.
    /// </summary>
    public void OnClickCapture()
    {
        if (isWriting)
        {
            return;
        }

        VoiceControl.instance.PlayVoice(VoiceType.takecam);
        ScanUICam.s_scanCam.gameObject.SetActive(false);
        StartCoroutine(CaptureCoroutine());
    }
    
    /// <summary>
    /// Waits for the end of the frame because ReadPixels needs the finished frame. It copies the
    /// whole screen into an RGB24 texture, switches the UI camera back on and hands the texture to
    /// the share UI. isGotoShare makes the following hide keep the content through Hide(false).
    /// </summary>
    IEnumerator CaptureCoroutine()
    {
        yield return new WaitForEndOfFrame();

        isWriting = true;
        isScreenShotPath = false;
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);

        var screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        ScanUICam.s_scanCam.gameObject.SetActive(true);

        isGotoShare = true;
        GameManager.Instance.UIMgr.ShowShare(screenShot);
        isWriting = false;
    }

    public bool isOpenInitFullScreen = false;

    /// <summary>
    /// Showing the button resets the direction, so the first press after a target is found always
    /// adds 90° instead of restoring.
    /// </summary>
    public void showPrefabRotiationBtn(bool flag)
    {
        if (flag)
        {
            isPrefabRotationDir = true;
        }
        mBtnPrefabRotiaon.SetActive(flag);
    }

    bool isPrefabRotationDir = true;
    /// <summary>
    /// Only acts for model products, alternating between two states. Example: with
    /// localEulerAngles.x at 0, the first press sets x to 90, and the second replaces the whole
    /// rotation with MyModelPlayer.imageCreateRotation. mLoadTarget.mModelPlayer must exist when
    /// the file type is Model.
    /// </summary>
    public void OnClickSwitchPrefabRotation()
    {
        if (mProductInfo.FileType == (int)AppDefine.ELocalType.Model)
        {
            Vector3 rotation = mLoadTarget.mModelPlayer.transform.localEulerAngles;
            if (isPrefabRotationDir)
            {
                rotation.x += 90;
            }
            else
            {
                //旋转后变成正面朝上
                rotation = MyModelPlayer.imageCreateRotation;
            }

            mLoadTarget.mModelPlayer.transform.localEulerAngles = rotation;
            isPrefabRotationDir = !isPrefabRotationDir;
        }
    }
    public void OnClickSwitchCameara()
    {
        // Front maps to Back and Back to Front. Default maps to Default, which equals mDevice, so
        // desktop builds never switch.
        CameraDeviceBaseBehaviour.DeviceType device = CameraDeviceBaseBehaviour.DeviceType.Default;
        if (mDevice == CameraDeviceBaseBehaviour.DeviceType.Front)
        {
            device = CameraDeviceBaseBehaviour.DeviceType.Back;

        }
        else if (mDevice == CameraDeviceBaseBehaviour.DeviceType.Back)
        {
            device = CameraDeviceBaseBehaviour.DeviceType.Front;
        }
        else {
            device = CameraDeviceBaseBehaviour.DeviceType.Default;
        }
        if (device != mDevice)
        {
            mDevice = device;
            SwitchCamera(mDevice);
        }

        // The video player is re-shown after every press, even when no switch happened.
        if (mLoadTarget.mVideoPlayer != null)
        {
            mLoadTarget.mVideoPlayer.show();
        }

    }
	
	/// <summary>
	/// The back key first leaves full-screen mode; only outside it does it close the window.
	/// </summary>
	void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.AndroidBack))
        {
            if (mScanType == ScanType.FullMovie)
            {
                onClickFullScreenBack();
            }
            else {
                OnClickReturn();
            }
           
        }
    }

    /// <summary>
    /// Hides the content before the capture coroutine so the photo contains only the camera image
    /// inside the target frame.
    /// </summary>
    void OnPhotoTakeGo()
    {
        Debug.Log("OnPhotoTakeGo");
        showTarget(false);
        StartCoroutine(TakePhotoTarget());
    }

    /// <summary>
    /// A first press opens the framing panel and captures when it calls back. A press while the
    /// panel is open closes it and captures at once.
    /// </summary>
    public void onClickTakePhotoTarget()
    {
        if (!mPhotoTargetPanel.gameObject.activeSelf)
        {
            mPhotoTargetPanel.Begin(OnPhotoTakeGo);


        }
        else
        {
            mPhotoTargetPanel.Hide();
            OnPhotoTakeGo();

        }
    }

    /// <summary>
    /// Reads PhotoTargetPanel.targetRect from the finished frame and saves it as a quality-100 JPG
    /// in one of three slots under persistentDataPath. The texture is destroyed, and the file
    /// becomes an image target through CreateTarget. Example: with takePhotoIndex 2 it writes
    /// "2takePhotoTargetName.jpg" and moves to 3; the next photo resets to 0 and overwrites slot 0.
    /// </summary>
    IEnumerator TakePhotoTarget()
    {
        yield return new WaitForEndOfFrame();

        var photo = new Texture2D((int)PhotoTargetPanel.targetRect.width, (int)PhotoTargetPanel.targetRect.height, TextureFormat.RGB24, false);
        photo.ReadPixels(PhotoTargetPanel.targetRect, 0, 0, false);
        photo.Apply();

        instance.showTarget(true);

        if (takePhotoIndex >= 3)
        {
            takePhotoIndex = 0;
        }

        string targetPath = (takePhotoIndex + "takePhotoTargetName.jpg");
        targetPath = UnityEngine.Application.persistentDataPath + "/" + targetPath;

        byte[] data = photo.EncodeToJPG(100);

        File.WriteAllBytes(targetPath, data);

        DestroyImmediate(photo);
        photo = null;

        CreateTarget(targetPath);

        takePhotoIndex++;
    }

    /// <summary>
    /// Turns any of the three saved slot files that still exist into image targets, advancing
    /// takePhotoIndex once per file found. It then creates this window's SLAM object if needed and
    /// initialises it with the current TargetLoad.
    /// </summary>
    void showSaveSdCardImageTarget()
    {
        for (int i = 0; i < 3; i++)
        {
            string targetPath = (i + "takePhotoTargetName.jpg");
            targetPath = UnityEngine.Application.persistentDataPath + "/" + targetPath;
            if (File.Exists(targetPath))
            {
                CreateTarget(targetPath);
                takePhotoIndex++;
            }
        }

        if (mSlamTarget == null)
        {
            GameObject SlamObj = new GameObject("ARSceneSlam");
            SlamObj.layer = LayerMask.NameToLayer("target");
            SlamObj.transform.localPosition = Vector3.zero;
            SlamObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            mSlamTarget = SlamObj.AddComponent<ARSceneSlam>();
        }

        if (mLoadTarget != null)
        {
            mSlamTarget.init(mLoadTarget);
        }
    }

    /// <summary>
    /// Encodes at the default JPG quality into a single fixed file one folder above
    /// persistentDataPath, so each call overwrites the previous one before it is turned into a
    /// target.
    /// </summary>
    public void CreateTarget(Texture2D tex)
    {
        string targetPath = UnityEngine.Application.persistentDataPath + "/../bd.jpg";
        byte[] data = tex.EncodeToJPG();
        File.WriteAllBytes(targetPath, data);

        CreateTarget(targetPath);

    }

    /// <summary>
    /// Ignored while SLAM is active (trackFlag 2). Otherwise it enters photo-target mode, which
    /// hides the SLAM toggle, and forwards the path to TargetLoad.CreatTarget.
    /// </summary>
    public void CreateTarget(string filePath)
    {
        if (trackFlag == 2)
        {
            return;
        }
        trackFlag = 1;
        UpdateSlamAndPicBtn();
        if (mLoadTarget != null)
        {
            mLoadTarget.CreatTarget(filePath);
        }
    }

    public bool IsSlarm() {
        return trackFlag == 2;
    }

    /// <summary>
    /// Recording does not start here: RecHelp shows its prompt in the given orientation and runs
    /// the callback that starts MyRecording and sets inRecVcr.
    /// </summary>
    public void beginVic(ScreenOrientation dir)
    {
        ShowBtnPanel(false);
        mRecHelp.show(true, () =>
        {
            MyRecording.instance.StartRecord(mProductInfo.ID);
            inRecVcr = true;
        }
        , dir);
    }

    public void onClickVcr()
    {
        beginVic(ScreenOrientation.Portrait);
    }

    /// <summary>
    /// Dismisses the recording prompt without recording and restores the button panel.
    /// </summary>
    public void onClickCloseVcr()
    {
        mRecHelp.show(false);
        instance.isOpenInitFullScreen = true;
        ShowBtnPanel(true);
    }

    public void onClickStopVcr()
    {
        if (!inRecVcr)
        {
            return;
        }

        MyRecording.instance.StopRecord();

        inRecVcr = false;
        mRecHelp.show(false);
        ShowBtnPanel(true);
    }

    /// <summary>
    /// Switches to full screen. The player gets its full-screen layout, model products start
    /// auto-rotating, the buttons hide with the lock shown as locked, and the AR camera and render
    /// camera are closed. onClickFullScreenBack reverses these steps.
    /// </summary>
    public void onClickFullScreen()
    {
        mScanType = ScanType.FullMovie;
        isOpenInitFullScreen = true;
        onClickFullScreenReset();
        beginAutoRotation();
        ShowBtnPanel(false);
        mFullscreenBackBtn.SetActive(false);
        onClickLockFull(true);
        AppDefine.CloseCamera();
        EasyAR.ARBuilder.Instance.SetRenderCamera(false);
    }

    /// <summary>
    /// Both rotation helpers act only for model products whose model player exists; video products
    /// are left untouched.
    /// </summary>
    public void StopAutoRotation()
    {
        if (mProductInfo != null)
        {
            if (mProductInfo.FileType == (int)AppDefine.ELocalType.Model && mLoadTarget.mModelPlayer != null)
            {
                AutoRotate.deleteAutoRotate(mLoadTarget.mModelPlayer.rotationObj);
            }
        }
    }

    public void beginAutoRotation()
    {
        if (mProductInfo != null)
        {
            if (mProductInfo.FileType == (int)AppDefine.ELocalType.Model && mLoadTarget.mModelPlayer != null)
            {
                AutoRotate.AddAutoRotate(mLoadTarget.mModelPlayer.rotationObj);
            }
        }
    }

    /// <summary>
    /// Falls back to Model when no product is loaded, as in the record-panel case.
    /// </summary>
    public AppDefine.ELocalType getProductType()
    {
        if (mProductInfo != null)
        {
            return (AppDefine.ELocalType)mProductInfo.FileType;
        }
        return AppDefine.ELocalType.Model;
    }

    public void onClickResetPos()
    {
        mLoadTarget.resetPos();
    }

    /// <summary>
    /// Back steps out one level per press. If the gyro full-cam view is on, only that is closed.
    /// Otherwise full-screen mode ends, the player is shown again, and the camera and AR render
    /// camera reopen.
    /// </summary>
    public void onClickFullScreenBack()
    {
        //全景模式
        if (GyroController.inst != null && GyroController.inst.IsFullCam())
        {
            toggleFullScreenDir.gameObject.SetActive(false);
            mBtnFullCam.gameObject.SetActive(true);

            GyroController.inst.EnableFullCam(false);
            return;
        }

        mScanType = ScanType.CommonMovie;
        instance.isOpenInitFullScreen = true;
        ShowBtnPanel(true);
        mFullscreenBackBtn.SetActive(false);
        // Any case that is not a video goes to the model player. With no player (a failed download
        // or a missing prefab) nothing is shown.
        if (mProductInfo.FileType != (int)AppDefine.ELocalType.Model && mLoadTarget != null && mLoadTarget.mVideoPlayer != null)
        {
            mLoadTarget.mVideoPlayer.show();
        }
        else if (mLoadTarget != null && mLoadTarget.mModelPlayer != null)
        {
            mLoadTarget.mModelPlayer.DelayShow();
        }
        InitDevice();
        EasyAR.ARBuilder.Instance.SetRenderCamera(true);
    }

    public void onClickFullScreenHide()
    {
        mFullscreenBackBtn.SetActive(false);
    }

    /// <summary>
    /// Positive file types use the video player and all others the model player; either call is
    /// skipped when that player is null.
    /// </summary>
    public void onClickFullScreenReset()
    {
        if (mProductInfo.FileType > 0)
        {
            if (mLoadTarget.mVideoPlayer != null)
            {
                mLoadTarget.mVideoPlayer.fullScreen();
            }
        }
        else if (mLoadTarget.mModelPlayer != null)
        {
            mLoadTarget.mModelPlayer.fullScreen();
        }
    }

    /// <summary>
    /// Always creates a fresh TargetLoad; Init immediately opens the loading UI and starts the
    /// load.
    /// </summary>
    void LoadTarget(GameConfigInfo.ProductInfo productInfo)
    {
        mLoadTarget = new TargetLoad();
        mLoadTarget.Init(productInfo);
    }

    /// <summary>
    /// Mobile builds always restart on the back camera through SwitchCamera, which also updates the
    /// video player. Other platforms open the default device.
    /// </summary>
    void InitDevice()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            mDevice = CameraDeviceBaseBehaviour.DeviceType.Back;
            SwitchCamera(mDevice);
        }
        else
        {
            mDevice = CameraDeviceBaseBehaviour.DeviceType.Default;
            AppDefine.OpenCamera();
        }
    }

    /// <summary>
    /// The video player is told about the new device as well; model players are not.
    /// </summary>
    private void SwitchCamera(CameraDeviceBaseBehaviour.DeviceType device)
    {
        AppDefine.SwitchCamera(device);
        if (mLoadTarget != null)
        {
            if (mLoadTarget.mVideoPlayer != null)
            {
                mLoadTarget.mVideoPlayer.SwitchCamera(device);
            }
        }
    }

    public void showTarget(bool flag)
    {
        if (mLoadTarget !=null)
        {
            mLoadTarget.showHideTarget(flag);
        }
    }

    /// <summary>
    /// Writes a global lock flag held in AppDefine.
    /// </summary>
    void SetLockModelState(bool isLock)
    {
        AppDefine.LockModel = isLock;
    }

    /// <summary>
    /// Shows the opposite icon of the state passed in: a locked state shows mUnlock and hides
    /// mLock.
    /// </summary>
    public void onClickLockFull(bool isLock)
    {
        mLock.SetActive(!isLock);
        mUnlock.SetActive(isLock);
    }

    /// <summary>
    /// Owns the content of one product: the loaded asset bundle, the single video or model player
    /// created from it, the photo and local image targets, and a SLAM anchor. It loads through
    /// Init, OnLoadEnd builds the player, the tracking callbacks move the player onto and off
    /// tracked objects, and Hide releases it all.
    /// </summary>
    public class TargetLoad
    {
        AssetInfo mAssetlInfo = null;
        GameConfigInfo.ProductInfo mProductInfo = null;
        public MyVideoPlayer mVideoPlayer = null;
        public MyModelPlayer mModelPlayer = null;
        public Action<float> downLoadProcess = null;
        ARSceneSlam mSlamTarget = null;
        /// <summary>
        /// Photo image targets, capped at three by CreatTarget with the oldest removed first.
        /// </summary>
        List<EasyImageTargetBehaviour> mImageTargetList = new List<EasyImageTargetBehaviour>();
        /// <summary>
        /// Targets added by CreateLocalTarget; this list has no cap and is cleared only by Hide.
        /// </summary>
        List<EasyImageTargetBehaviour> mImageTargetLocalList = new List<EasyImageTargetBehaviour>();
        /// <summary>
        /// True when idle; Init sets it false and OnLoadEnd sets it true, so OnClickReturn can tell
        /// a load is still running.
        /// </summary>
        public bool mOnLoadComplete = true;

        public void showHideTarget(bool flag)
        {
            if (mVideoPlayer != null)
            {
                mVideoPlayer.gameObject.SetActive(flag);
            }
            if (mModelPlayer != null)
            {
                mModelPlayer.gameObject.SetActive(flag);
            }
        }

        /// <summary>
        /// Local products skip the download: OnLoadEnd gets a non-null AssetBundleInfo with no
        /// bundle, so it passes the failure check but the model branch then does nothing. Remote
        /// loads report progress to the loading UI, and the returned AssetInfo is kept so Hide can
        /// unload it.
        /// </summary>
        public void Init(GameConfigInfo.ProductInfo productInfo)
        {
            isFirstScan = true;
            isFirstTakePhotoScan = true;
            mOnLoadComplete = false;
            mProductInfo = productInfo;
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Loading);
            if (productInfo.IsLocal)
            {
                OnLoadEnd(new AssetBundleInfo(null, null));
                return;
            }
            mAssetlInfo = GameManager.Instance.ResMgr.LoadProductInfo(productInfo, OnDownLoadProcess, OnLoadEnd);
        }

        /// <summary>
        /// Destroys every image target and the SLAM anchor, unloads both players and returns the
        /// asset bundle to the resource manager. All references are cleared, so calling Hide twice
        /// does nothing the second time.
        /// </summary>
        public void Hide(bool clearAb)
        {
            if(mImageTargetList.Count > 0)
            {
                for (int i = 0; i < mImageTargetList.Count; i++)
                {
                    GameObject.Destroy(mImageTargetList[i].gameObject);
                }
            }
           
            for (int i = 0; i < mImageTargetLocalList.Count; i++)
            {
                GameObject.Destroy(mImageTargetLocalList[i].gameObject);
            }

            if (mSlamTarget != null)
            {
                GameObject.Destroy(mSlamTarget.gameObject);
                mSlamTarget = null;
            }

            mImageTargetLocalList.Clear();
            mImageTargetList.Clear();
            
            if (mVideoPlayer != null)
            {
                
                mVideoPlayer.unload();
                mVideoPlayer = null;
            }

            if (mModelPlayer != null)
            {
                mModelPlayer.unload();
                mModelPlayer = null;
            }

            if (mAssetlInfo != null)
            {
                GameManager.Instance.ResMgr.UnloadAssetBundle(mAssetlInfo);
            }
            mAssetlInfo = null;
        }

        /// <summary>
        /// Returns true when nobody is logged in, when the cached session user is missing, or when
        /// that user does not own this product. It returns false when a logged-in, cached user owns
        /// the product, or when there is no product info to check.
        /// </summary>
        bool NeedDelete()
        {
            bool hasInfo = false;
            if (AppDefine.HasLogin())
            {
                CacheUser cacheUser = GameManager.Instance.CacheConfig.GetUser(GameManager.Instance.DataMgr.SessionID);
                if (cacheUser != null)
                {
                    if (mProductInfo != null)
                    {
                        if (!cacheUser.HasProduct(mProductInfo.ID))
                        {
                            hasInfo = true;
                        }
                    }
                }
                else
                {
                    hasInfo = true;
                }
            }
            else
            {
                hasInfo = true;
            }
            return hasInfo;
        }

        public void SetVolume(bool flag)
        {
            if (mVideoPlayer != null)
            {
                mVideoPlayer.SetVolume(flag);
            }
            if (mModelPlayer != null)
            {
                mModelPlayer.SetVolume(flag);
            }
        }

        void OnDownLoadProcess(float value)
        {
            GameManager.Instance.UIMgr.tipLoading().setProcess(value);
        }

		/// <summary>
		/// Runs once the download finishes, or at once for local products. A null result means
		/// failure and shows a tip. Otherwise the product is cached and the player is built by file
		/// type, each branch creating its own GyroCam rig and replacing GyroController.inst.
		/// AppDefine.ScanPlayerType records the kind: 0 for video and panorama types, 1 picture, 3
		/// green-screen picture, 2 model.
		/// </summary>
		void OnLoadEnd(AssetBundleInfo abInfo)
        {
            mOnLoadComplete = true;

            GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
            if (abInfo == null)
            {
                GameManager.Instance.UIMgr.tipInfo().showTip("下载资源失败！");
                return;
            }

            AppDefine.ScanPlayerType = 0;

            GameManager.Instance.CacheConfig.AddCache(GameManager.Instance.CacheConfig.CacheSessionID, mProductInfo.ID);
            VoiceControl.instance.PlayVoice(VoiceType.download);

            Debug.Log("OnLoadEnd1");
            // Any non-model type goes through the video-player branches; the model branch runs
            // only when a real asset bundle is loaded.
            if (mProductInfo.FileType != (int)AppDefine.ELocalType.Model)
            {
                if (mProductInfo.FileType == (int)AppDefine.ELocalType.Bd2d)
                {
                    GameObject tlObj = GameObject.Instantiate(Resources.Load("GyroCam")) as GameObject;
                    GyroController.inst = tlObj.GetComponentInChildren<GyroController>();

                    GameObject video = GameObject.Instantiate(Resources.Load("BD2d")) as GameObject;
                    setLayer(video.gameObject, "Video");

                    GyroController.inst.target = video.transform;

                    mVideoPlayer = video.GetComponent<MyPicBd2d>();
                    mVideoPlayer.setCam(tlObj);
                    mVideoPlayer.play(mProductInfo);

                    UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam(GyroController.inst.targetCam);
                }
                else if (mProductInfo.FileType == (int)AppDefine.ELocalType.Bd3d)
                {
                    GameObject tlObj = GameObject.Instantiate(Resources.Load("GyroCam")) as GameObject;
                    GyroController.inst = tlObj.GetComponentInChildren<GyroController>();

                    GameObject video = GameObject.Instantiate(Resources.Load("BD3d")) as GameObject;
                    setLayer(video.gameObject, "Video");

                    GyroController.inst.target = video.transform;

                    mVideoPlayer = video.GetComponent<MyPicBd>();
                    mVideoPlayer.setCam(tlObj);
                    mVideoPlayer.play(mProductInfo);

					UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam (GyroController.inst.targetCam);
                }
                else
                {
                    // The prefab name is built from the file type; for example file type 5 loads
                    // "VideoPrefab/video5". If no such prefab exists, no player is created and
                    // nothing is shown.
                    GameObject prefab = Resources.Load(string.Format("VideoPrefab/video{0}", mProductInfo.FileType)) as GameObject;
					bool isPic = mProductInfo.FileType == (int)AppDefine.ELocalType.PicLeftRight || mProductInfo.FileType == (int)AppDefine.ELocalType.PicUpDown;
					bool isChoma = mProductInfo.FileType == (int)AppDefine.ELocalType.GreenPic3d;
                    bool isChromaVideo = mProductInfo.FileType == (int)AppDefine.ELocalType.GreenVideo;
					if (prefab)
                    {
                        GameObject tlObj = GameObject.Instantiate(Resources.Load("GyroCam")) as GameObject;
                        GyroController.inst = tlObj.GetComponentInChildren<GyroController>();
                        GameObject video = GameObject.Instantiate(prefab);
                        AssetPath assetPath = new AssetPath();
                        AssetInfo assetInfo = new AssetInfo();
                        GyroController.inst.target = video.transform;
                        assetInfo.FileName = mProductInfo.GetFileName();
                        if (isPic)
                        {
                            AppDefine.ScanPlayerType = 1;
                            mVideoPlayer = video.AddComponent<MyPicPlayer>();
                            MyPicPlayer picPlayer = mVideoPlayer as MyPicPlayer;

                            
                            // Pictures are read from the downloaded file's local path, not from
                            // LocalVideoUrl.
                            picPlayer.SetInfo(mProductInfo.Width, mProductInfo.Height, assetPath.GetLocalPath(assetInfo),(int)mProductInfo.ID);

                        }
                        else if (isChoma)
                        {
                            AppDefine.ScanPlayerType = 3;
                            mVideoPlayer = video.AddComponent<MyChromaPlayer>();
                            MyChromaPlayer chromaPlayer = mVideoPlayer as MyChromaPlayer;
                            if (mProductInfo.IsLocal)
                            {
                                // Local green-screen pictures first drop the cached texture stored
                                // under this product's ID so the local file is read again.
                                MyPicPlayer.DeleteTex(mProductInfo.ID.ToString());
                                chromaPlayer.SetInfo(mProductInfo.Width, mProductInfo.Height, AppDefine.LocalVideoUrl, (int)mProductInfo.ID);
                            }
                            else
                            {
                                chromaPlayer.SetInfo(mProductInfo.Width, mProductInfo.Height, assetPath.GetLocalPath(assetInfo),(int)mProductInfo.ID);
                            }

                        }
						else if (isChromaVideo)
						{
							mVideoPlayer = video.AddComponent<MyChromaVideoPlayer>();
							MyChromaVideoPlayer chromaPlayer = mVideoPlayer as MyChromaVideoPlayer;
							if (mProductInfo.IsLocal)
							{
								chromaPlayer.setVideoPath(AppDefine.LocalVideoUrl);
							}
							else
							{
								chromaPlayer.setVideoPath(assetPath.GetLocalPath(assetInfo));
							}
							// The pending point action is forwarded only in the green video, plain
							// video and model branches; the picture and panorama branches never
							// call it.
							UIScan_Ctrl.OnUsePtTypeSucess();
						}
						else
                        {
                            // Plain video uses the MyVideoPlayer already on the prefab, while the
                            // other branches add their player component.
                            mVideoPlayer = video.GetComponent<MyVideoPlayer>();
                            if (mProductInfo.IsLocal)
                            {
                                mVideoPlayer.setVideoPath(AppDefine.LocalVideoUrl);
                            }
                            else
                            {
                                mVideoPlayer.setVideoPath(assetPath.GetLocalPath(assetInfo));
                            }
                            
                            UIScan_Ctrl.OnUsePtTypeSucess();
                        }
                        Debug.Log("OnLoadEnd2");
                        // Shared tail for every prefab branch: bind the gyro rig, start playback
                        // and let touch gestures drive the gyro target camera.
                        mVideoPlayer.setCam(tlObj);
                        Debug.Log("OnLoadEnd3");
                        mVideoPlayer.play(mProductInfo);
                        Debug.Log("OnLoadEnd4");
                        UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam(GyroController.inst.targetCam);
                        Debug.Log("OnLoadEnd5");
                    }
                }
            }
            else if (abInfo.m_AssetBundle != null)
            {
                AppDefine.ScanPlayerType = 2;
                GameObject tlObj = GameObject.Instantiate(Resources.Load("GyroCam")) as GameObject;
                GyroController.inst = tlObj.GetComponentInChildren<GyroController>();

                GameObject assetObj = GameObject.Instantiate(abInfo.m_AssetBundle.mainAsset) as GameObject;
                setLayer(assetObj.gameObject, "Video");
                // The model is not attached to the gyro as its target, unlike the video branches.
                GyroController.inst.target = null;
                mModelPlayer = assetObj.AddComponent<MyModelPlayer>();
                mModelPlayer.setCam(tlObj);
                mModelPlayer.DelayShow();

                UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam(GyroController.inst.targetCam);

                UIScan_Ctrl.OnUsePtTypeSucess();
            }

            Debug.Log("OnLoadEnd10");
        }

        /// <summary>
        /// Creates the SLAM anchor once per TargetLoad and passes this instance in so its found and
        /// lost events come back here.
        /// </summary>
        public void CreateSlam()
        {
            if (mSlamTarget == null)
            {
                GameObject SlamObj = new GameObject("ARSceneSlam");
                SlamObj.layer = LayerMask.NameToLayer("target");
                SlamObj.transform.localPosition = Vector3.zero;
                SlamObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                mSlamTarget = SlamObj.AddComponent<ARSceneSlam>();
                mSlamTarget.init(this);
            }
        }

        bool isFirstScan = true;
        bool isFirstTakePhotoScan = true;
        /// <summary>
        /// Adds a tracked image from an absolute file path, destroying the oldest one once three
        /// exist. isFirstScan is reset so the next recognition plays the sound again. Each target
        /// is 10×15 in size and bound to the first image tracker. The name suffix comes from
        /// Random.Range(0, 10), so names can repeat.
        /// </summary>
        public void CreatTarget(string targetName)
        {
            if (isFirstTakePhotoScan)
            {
                isFirstTakePhotoScan = false;
            }
            isFirstScan = true;
            if (mImageTargetList.Count >= 3)
            {
                GameObject.Destroy(mImageTargetList[0].gameObject);
                mImageTargetList.RemoveAt(0);
            }

            GameObject imageTargetObj = new GameObject("ImageTarget");
            imageTargetObj.layer = LayerMask.NameToLayer("target");
            imageTargetObj.transform.localPosition = Vector3.zero;
            

            EasyImageTargetBehaviour imageTarget = imageTargetObj.AddComponent<EasyImageTargetBehaviour>();
            imageTarget.Size = new Vector2(10f, 15f);
            imageTarget.init(this);
            imageTarget.Name = "ImageTarget" + UnityEngine.Random.Range(0, 10);
            imageTarget.Path = targetName.Replace("\\", "/");
            imageTarget.Storage = EasyAR.StorageType.Absolute;
            imageTarget.Bind(EasyAR.ARBuilder.Instance.ImageTrackerBehaviours[0]);

            mImageTargetList.Add(imageTarget);
        }

        /// <summary>
        /// Like CreatTarget, except the path is read from the app assets and is used as given;
        /// these targets are kept in their own uncapped list.
        /// </summary>
        public void CreateLocalTarget(string path)
        {
            GameObject imageTargetObj = new GameObject("ImageTargetLocal");
            imageTargetObj.layer = LayerMask.NameToLayer("target");
            imageTargetObj.transform.localPosition = Vector3.zero;

            EasyImageTargetBehaviour imageTarget = imageTargetObj.AddComponent<EasyImageTargetBehaviour>();
            imageTarget.Size = new Vector2(10f, 15f);
            imageTarget.init(this);
            imageTarget.Name = "ImageTargetLocal" + UnityEngine.Random.Range(0, 10);
            imageTarget.Path = path;
            imageTarget.Storage = EasyAR.StorageType.Assets;
            imageTarget.Bind(EasyAR.ARBuilder.Instance.ImageTrackerBehaviours[0]);

            mImageTargetLocalList.Add(imageTarget);
        }

        /// <summary>
        /// Moves the player onto the found object. The sound plays only on the first recognition
        /// since Init or CreatTarget. The video player is checked first, so a model is handled only
        /// when no video player exists. The scale is reset before parenting, and ImageTargetScale
        /// is derived from the local scale after parenting: for SLAM, a local scale of 2 gives 0.1
        /// for video (×0.05) or 0.06 for a model (×0.03). For image targets, video uses ×1.3 and
        /// models keep the scale.
        /// </summary>
        public void OnTargetFound(GameObject go, ARSceneSlam arSlam = null, EasyImageTargetBehaviour imageTarget = null)
        {
            if (isFirstScan)
            {
                isFirstScan = false;

                VoiceControl.instance.PlayVoice(VoiceType.shibie);
            }
            UIScan_Ctrl.instance.mScanType = ScanType.ImageTarget;

            if (mVideoPlayer != null)
            {
                Vector3 orgScale = mVideoPlayer.transform.localScale;

                mVideoPlayer.transform.localScale = mVideoPlayer.initTargetScale;
                Debug.Log("OnTargetFound1" + mVideoPlayer.transform.localScale);
                MyPicPlayer pic = mVideoPlayer as MyPicPlayer;
                if (arSlam!=null)
                {
                    arSlam.child = mVideoPlayer.transform;
                    Debug.Log("OnTargetFound2" + mVideoPlayer.transform.localScale);
                }
                if (imageTarget != null)
                {
                    imageTarget.child = mVideoPlayer.transform;
                }

                Debug.Log("tomas scale1:" + mVideoPlayer.transform.localScale);

                // The parent setter keeps the world transform, so the local scale read afterwards
                // is relative to the tracked object.
                mVideoPlayer.transform.parent = go.transform;
                
                

                Debug.Log("tomas scale2:" + go.transform.localScale + ";" + mVideoPlayer.transform.localScale);
                if (arSlam != null)
                {
                    mVideoPlayer.ImageTargetScale = mVideoPlayer.transform.localScale * 0.05f;
                }
                else
                {
                    mVideoPlayer.ImageTargetScale = mVideoPlayer.transform.localScale * 1.3f;
                }

                
                mVideoPlayer.resetPos();

                setLayer(mVideoPlayer.gameObject, "target");
                mVideoPlayer.switchImagetargetRotation(true);
                mVideoPlayer.OnTrack(true);
                
                // Touch gestures now act through the AR render camera instead of the gyro camera.
                UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam(EasyARBehaviour.instance.renderCam);
            }
            else if (mModelPlayer != null)
            {
                UIScan_Ctrl.instance.showPrefabRotiationBtn(true);
                Vector3 orgScale = mModelPlayer.transform.localScale;
                mModelPlayer.transform.localScale = mModelPlayer.initTargetScale;
                if (arSlam != null)
                {
                    arSlam.child = mModelPlayer.transform;
                }
                if (imageTarget != null)
                {
                    imageTarget.child = mModelPlayer.transform;
                }
                

                Debug.Log("tomas scale1:" + mModelPlayer.transform.localScale);

                mModelPlayer.transform.parent = go.transform;

                Debug.Log("tomas scale2:" + go.transform.localScale + ";" + mModelPlayer.transform.localScale);

                if (arSlam != null)
                {
                    mModelPlayer.ImageTargetScale = mModelPlayer.transform.localScale * 0.03f;
                }
                else
                {
                    mModelPlayer.ImageTargetScale = mModelPlayer.transform.localScale;
                }

                mModelPlayer.resetPos();
                 
                mModelPlayer.OnTrack(true);

                setLayer(mModelPlayer.gameObject, "target");

                UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam(EasyARBehaviour.instance.renderCam);
            }
        }

        /// <summary>
        /// Leaves full-screen mode as it is and otherwise returns to CommonMovie. The player is
        /// detached, placed at the world origin and moved back to the Video layer, and touch
        /// control returns to the gyro camera. Video also re-applies the window's current camera
        /// device; models also get their initial scale back.
        /// </summary>
        public void OnTargetLost()
        {
            if (UIScan_Ctrl.instance.mScanType != ScanType.FullMovie)
            {
                UIScan_Ctrl.instance.mScanType = ScanType.CommonMovie;
            }
            
            Debug.Log("OnTargetLost");
            if (mVideoPlayer != null)
            {
                mVideoPlayer.switchImagetargetRotation(false);
                UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam(GyroController.inst.targetCam);
                mVideoPlayer.transform.parent = null;
                mVideoPlayer.transform.localPosition = Vector3.zero;
                setLayer(mVideoPlayer.gameObject, "Video");
                mVideoPlayer.SwitchCamera(UIScan_Ctrl.instance.mDevice);
                mVideoPlayer.OnTrack(false);
                mVideoPlayer.show();
            }
            else if (mModelPlayer != null)
            {
                UIScan_Ctrl.instance.showPrefabRotiationBtn(false);
                UIScan_Ctrl.instance.m_moveTouch.setMoveTouchCam(GyroController.inst.targetCam);
                mModelPlayer.transform.parent = null;
                mModelPlayer.transform.localPosition = Vector3.zero;
                mModelPlayer.transform.localScale = mModelPlayer.initTargetScale;
                mModelPlayer.OnTrack(false);
                setLayer(mModelPlayer.gameObject, "Video");
                mModelPlayer.show();
            }
        }

        /// <summary>
        /// Restores both players to their initial scale before their own resetPos runs.
        /// </summary>
        public void resetPos()
        {
            if (mVideoPlayer != null)
            {
                mVideoPlayer.transform.localScale = mVideoPlayer.initTargetScale;
                mVideoPlayer.resetPos();
            }

            if (mModelPlayer != null)
            {
                mModelPlayer.transform.localScale = mModelPlayer.initTargetScale;
                mModelPlayer.resetPos();
            }
        }

        /// <summary>
        /// GetComponentsInChildren includes obj itself but by default skips inactive children, so
        /// objects that are inactive keep their old layer.
        /// </summary>
        void setLayer(GameObject obj, string layer)
        {
            obj.gameObject.layer = LayerMask.NameToLayer(layer);
            Transform[] transformList = obj.GetComponentsInChildren<Transform>();
            foreach (var trans in transformList)
            {
                trans.gameObject.layer = LayerMask.NameToLayer(layer);
            }
        }
    }

    public void showSaveVideoTip()
    {
        mSaveVideoSucess.SetActive(true);
        // The saved-video tip hides itself after 1 s.
        Invoke("hideSaveVideoTip", 1);
    }

    void hideSaveVideoTip()
    {
        mSaveVideoSucess.SetActive(false);
    }

    /// <summary>
    /// Both controls are shown first and then one is hidden by mode: SLAM hides the photo-target
    /// button, photo mode hides the SLAM toggle, and mode 0 keeps both.
    /// </summary>
    private void UpdateSlamAndPicBtn()
    {
        mBtnPlaySlam.gameObject.SetActive(true);
        mBtnPhotoTarget.gameObject.SetActive(true);
        if (trackFlag == 2)
        {
            mBtnPhotoTarget.gameObject.SetActive(false);
        }
        else if (trackFlag == 1)
        {
            mBtnPlaySlam.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turning on is refused in photo mode. The first time it runs, it creates the SLAM anchor on
    /// the current TargetLoad and adds a scene tracker to the "Mine_EasyAR/ARSceneTracker" object,
    /// bound to the first camera device; later calls only restart tracking. Turning off destroys
    /// the tracker at once but leaves trackFlag at 2, so photo targets stay blocked until OnShowWnd
    /// resets it.
    /// </summary>
    public void EnableSlam(bool val)
    {
        if (val)
        {
            if (trackFlag == 1)
            {
                return;
            }
            trackFlag = 2;
            UpdateSlamAndPicBtn();
            if (arSceneBaseBehaviour != null)
            {
                arSceneBaseBehaviour.StartTrack();
            }
            else
            {
                mLoadTarget.CreateSlam();
                arSceneBaseBehaviour = GameObject.Find("Mine_EasyAR/ARSceneTracker").AddComponent<EasyAR.ARSceneTrackerBehaviour>();
                arSceneBaseBehaviour.Bind(EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0]);
                arSceneBaseBehaviour.StartTrack();
            }
        }
        else
        {
            if (arSceneBaseBehaviour != null)
            {
                DestroyImmediate(arSceneBaseBehaviour);
                arSceneBaseBehaviour = null;
            }
        }
    }

    /// <summary>
    /// Opens the colour panel and hides the picture play button.
    /// </summary>
    public void EnableColorChoose()
    {
        colorPanel.SetActive(true);
        mBtnPlayPic.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes the chosen colour to the watermark UI along with the request to show its colour
    /// panel.
    /// </summary>
    public void SetColorChoose(Color c)
    {
        UIShuiYin.instance.showColorPanel(true, c);
    }
}
