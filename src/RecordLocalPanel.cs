/*
 * Lets the user capture or pick a local picture or video and hands it to UIScan_Ctrl as a local
 * target. SetRecordType picks a panel state from the use type, and UpdatePanelType shows the
 * matching sub-panels. Recording a picture grabs a screenshot, while recording a video runs
 * MyRecording with a timer that ticks once per second. Both end in confirmRecord, where confirming
 * reuses the gallery handlers. Show clears the captured paths and toggles AppDefine.IsRecordLocal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class RecordLocalPanel : MonoBehaviour
{
    /// <summary>
    /// Panel states. UpdatePanelType maps each state to the visible sub-panels and choose buttons,
    /// and confirmRecord keeps mainPanel visible under checkPanel.
    /// </summary>
    public enum EPanelType
    {
        superVip,
        recordVideo,
        recordPic,
        confirmRecord,
    }

    public Button btnBack;

    //超级会员:输入抽帧数
    public GameObject frameInputPanel;
    public Button btnConfirmFrame;
    public InputField inputFrame;
    //录制图片 录制视频(抽帧数大于1) 录制视频(抽帧数等于1)
    public GameObject mainPanel;
    public Button btnRecord;
    public Button stopRecord;
    public Button btnChoosePic;
    public Button btnChooseVideo;
    public Text txtRecordTime;

    //确认录制内容
    public GameObject checkPanel;

    public Button btnConfirm;
    public Button btnCancel;

    //斗破按钮（只有绿幕有超链接）
    public Button btnDouPai;

    ActionUsePt.EType useType;

    bool isInit = false;

    /// <summary>
    /// Wires the button listeners once. The isInit guard stops repeated Show(true) calls from
    /// adding duplicate listeners, which would make a single click run a handler several times.
    /// </summary>
    void Init()
    {
        if (isInit)
            return;

        isInit = true;

        btnBack.onClick.AddListener(() =>
        {
            Show(false);
            UIScan_Ctrl.instance.OnClickReturn();
        });

        btnDouPai.onClick.AddListener(() =>
        {
            string douPaiUrl = GameManager.Instance.DataMgr.Config.GetUrl(GameConfigInfo.EUrlType.doupai);
            Application.OpenURL(douPaiUrl);
        });

        btnConfirmFrame.onClick.AddListener(OnClickConfirmFrame);
        btnRecord.onClick.AddListener(OnClickRecord);
        stopRecord.onClick.AddListener(OnClickStopRecord);
        btnChoosePic.onClick.AddListener(OnClickChoosePic);
        btnChooseVideo.onClick.AddListener(OnClickChooseVideo);
        btnConfirm.onClick.AddListener(OnClickConfirmChoose);
        btnCancel.onClick.AddListener(OnClickCancelChoose);
    }

    /// <summary>
    /// Clears both captured paths on open and on close, so a confirm can only use a capture made
    /// during this showing. Opening resets AppDefine.bdSplitFrameCount to 16, which the frame-count
    /// input may later override. Closing clears isSuperVip.
    /// </summary>
    public void Show(bool val)
    {
        takePhotoPath = string.Empty;
        takeVideoPath = string.Empty;
        if (val)
        {
            AppDefine.IsRecordLocal = true;
            AppDefine.bdSplitFrameCount = 16;
            Init();
        }
        else
        {
            AppDefine.IsRecordLocal = false;
            isSuperVip = false;
        }
        btnRecord.gameObject.SetActive(true);
        stopRecord.gameObject.SetActive(false);
        gameObject.SetActive(val);
    }

    bool isSuperVip = false;

    /// <summary>
    /// Only a super-VIP using bd3d while AppDefine.IsMatchTime() is false gets the frame-count
    /// input. Every other case goes through GetByUseType. The link button is shown only for the two
    /// green types.
    /// </summary>
    public void SetRecordType(ActionUsePt.EType eType)
    {
        useType = eType;

        if (GameManager.Instance.DataMgr.IsSuperVip)
        {
            if (eType == ActionUsePt.EType.bd3d)
            {
                if (!AppDefine.IsMatchTime())
                {
                    panelType = EPanelType.superVip;
                    isSuperVip = true;
                }
                else
                {
                    GetByUseType();
                }
            }
            else
            {
                GetByUseType();
            }
        }
        else
        {
            GetByUseType();
        }

        UpdatePanelType();

        //绿幕支持斗破
        if (useType == ActionUsePt.EType.greenPic3d || useType == ActionUsePt.EType.greenVideo)
        {
            btnDouPai.gameObject.SetActive(true);
        }
        else
        {
            btnDouPai.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// bdPic maps to picture capture, and greenPic3d, greenVideo and bd3d map to video. Any other
    /// type leaves panelType at its previous value.
    /// </summary>
    void GetByUseType()
    {
        if (useType == ActionUsePt.EType.bdPic)//桌游模式，只录制图片
        {

            panelType = EPanelType.recordPic;
        }
        else if (useType == ActionUsePt.EType.greenPic3d || useType == ActionUsePt.EType.greenVideo || useType == ActionUsePt.EType.bd3d)//绿幕模式，只录制视频，
        {

            panelType = EPanelType.recordVideo;
        }
    }

    /// <summary>
    /// Converts the use type into the AppDefine.ELocalType byte that is stored in
    /// ProductInfo.FileType. Unmatched types give 0.
    /// </summary>
    byte GetVideoType()
    {
        switch (useType)
        {
            case ActionUsePt.EType.greenPic3d:
                return (byte)AppDefine.ELocalType.GreenPic3d;
            case ActionUsePt.EType.greenVideo:
                return (byte)AppDefine.ELocalType.GreenVideo;
            case ActionUsePt.EType.bdPic:
                return (byte)AppDefine.ELocalType.Bd2d;//bdsolo源文件为55，转换为本地的这个值代表，转换后的图片
            case ActionUsePt.EType.bd3d:
                return (byte)AppDefine.ELocalType.Bd3d;
            default:
                return 0;
        }
    }

    EPanelType panelType;

    /// <summary>
    /// Every state change also resets the record and stop buttons to idle, so Record is shown again
    /// after a capture or a cancel.
    /// </summary>
    void UpdatePanelType()
    {
        frameInputPanel.SetActive(panelType == EPanelType.superVip);
        mainPanel.SetActive(panelType == EPanelType.recordPic || panelType == EPanelType.recordVideo || panelType == EPanelType.confirmRecord);
        checkPanel.SetActive(panelType == EPanelType.confirmRecord);
        btnRecord.gameObject.SetActive(true);
        stopRecord.gameObject.SetActive(false);

        btnChoosePic.gameObject.SetActive(panelType == EPanelType.recordPic);
        btnChooseVideo.gameObject.SetActive(panelType == EPanelType.recordVideo);
    }

    /// <summary>
    /// Accepts any integer that int.TryParse reads, including zero or a negative number, and then
    /// moves to the type's normal state. On a parse failure the input panel stays and the count is
    /// unchanged.
    /// </summary>
    void OnClickConfirmFrame()
    {
        int frameCount = 0;
        if (int.TryParse(inputFrame.text, out frameCount))
        {
            AppDefine.bdSplitFrameCount = frameCount;

            GetByUseType();
            UpdatePanelType();
        }
    }

    /// <summary>
    /// Swaps to the stop button, then either captures a screenshot or starts the timer and the
    /// video recorder. bd3d records with the QVGA480_480 profile and other types use VGA640_480.
    /// OnRecordVideoSucess is passed as the callback that receives the video path.
    /// </summary>
    void OnClickRecord()
    {
        btnRecord.gameObject.SetActive(false);
        stopRecord.gameObject.SetActive(true);
        if (panelType == EPanelType.recordPic)
        {
            BeginCapture();
        }
        else if (panelType == EPanelType.recordVideo)
        {
            //录制视频啦
            timeCount = 0;
            UpdateTimeCount();
            InvokeRepeating("InvokeTimeCount", 1, 1);

            if (useType == ActionUsePt.EType.bd3d)
            {
                MyRecording.instance.StartRecord(100000000, OnRecordVideoSucess
                , EasyAR.RecorderBaseBehaviour.RecorderProfile.QVGA480_480_P_Mid);
            }
            else
            {
                MyRecording.instance.StartRecord(100000000, OnRecordVideoSucess
                , EasyAR.RecorderBaseBehaviour.RecorderProfile.VGA640_480_P_Low);
            }
        }

    }

    /// <summary>
    /// Receives the recorded file path and moves to confirmRecord, so checkPanel asks before the
    /// video is used.
    /// </summary>
    void OnRecordVideoSucess(string vPath)
    {
        takeVideoPath = vPath;
        panelType = EPanelType.confirmRecord;
        UpdatePanelType();
    }

    /// <summary>
    /// CancelInvoke stops the InvokeTimeCount repeat that OnClickRecord started, before the
    /// recorder is stopped.
    /// </summary>
    void OnClickStopRecord()
    {
        btnRecord.gameObject.SetActive(true);
        stopRecord.gameObject.SetActive(false);
        CancelInvoke();
        MyRecording.instance.StopRecord();
    }

    int timeCount;

    void InvokeTimeCount()
    {
        timeCount++;
        UpdateTimeCount();
    }

    /// <summary>
    /// Formats mm:ss the same way as the count display. bd3d stops itself once the counter passes
    /// 3, on the 4th tick. greenVideo stops non-VIPs past 15 seconds while inRecVcr is set, and
    /// other types have no limit here.
    /// </summary>
    void UpdateTimeCount()
    {
        int m = timeCount / 60;
        int s = timeCount - m * 60;
        txtRecordTime.text = string.Format("{0:D2}:{1:D2}", m, s);

        if (useType == ActionUsePt.EType.bd3d)//背投秀,限制3秒
        {
            if (timeCount > 3)
                OnClickStopRecord();
        }
        else if (useType == ActionUsePt.EType.greenVideo)//绿幕,非会员无法录超过15秒
        {
            if (!AppDefine.IsVip())
            {
                //时间限制
                if (timeCount > 15 && UIScan_Ctrl.instance.inRecVcr)
                {
                    GameManager.Instance.UIMgr.tipInfo().showTip("非会员只能录制15秒视频!");
                    OnClickStopRecord();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// In the Windows editor a fixed path beside the Assets folder goes straight to OnPicChoose.
    /// Elsewhere NativeGallery opens the image picker with OnPicChoose as the callback.
    /// </summary>
    void OnClickChoosePic()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            OnPicChoose(Application.dataPath + "/../BDTestmp4.mp4-1.jpg");
        }
        else
        {
            NativeGallery.GetImageFromGallery(OnPicChoose, "请选择一张图片", "image/*", -1);
        }
    }

    /// <summary>
    /// A null or empty path is ignored. Otherwise the path is stored in AppDefine.LocalVideoUrl,
    /// the use type is set on UIScan_Ctrl, and a local ProductInfo carrying the GetVideoType byte
    /// is passed to InitTarget. The panel then closes and the button panel is shown.
    /// </summary>
    void OnPicChoose(string picPath)
    {
        if (string.IsNullOrEmpty(picPath))
            return;

        AppDefine.LocalVideoUrl = picPath;
        GameConfigInfo.ProductInfo info = new GameConfigInfo.ProductInfo();
        info.IsLocal = true;
        info.FileType = GetVideoType();
        UIScan_Ctrl.SetUsePtType(useType);
        UIScan_Ctrl.instance.InitTarget(info);

        Show(false);
        UIScan_Ctrl.instance.ShowBtnPanel(true);
    }

    void OnClickChooseVideo()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            OnVideoChoose(Application.dataPath + "/../test.mp4");

        }
        else
        {
            var permission = NativeGallery.GetVideoFromGallery(OnVideoChoose, "请选择视频", "video/*");
        }
    }

    /// <summary>
    /// Follows the same steps as OnPicChoose and also enables color choice for the super-VIP state.
    /// That check has to come before Show(false), which clears isSuperVip.
    /// </summary>
    void OnVideoChoose(string videoPath)
    {
        if (string.IsNullOrEmpty(videoPath))
            return;

        AppDefine.LocalVideoUrl = videoPath;
        GameConfigInfo.ProductInfo info = new GameConfigInfo.ProductInfo();
        info.IsLocal = true;
        info.FileType = GetVideoType();
        UIScan_Ctrl.SetUsePtType(useType);
        UIScan_Ctrl.instance.InitTarget(info);

        if (isSuperVip)
        {
            UIScan_Ctrl.instance.EnableColorChoose();
        }

        Show(false);
        UIScan_Ctrl.instance.ShowBtnPanel(true);
    }

    /// <summary>
    /// The photo path is checked first, and the video path is used only when no photo path is set.
    /// </summary>
    void OnClickConfirmChoose()
    {
        if (!string.IsNullOrEmpty(takePhotoPath))
        {
            OnPicChoose(takePhotoPath);
        }
        else if (!string.IsNullOrEmpty(takeVideoPath))
        {
            OnVideoChoose(takeVideoPath);
        }
    }

    /// <summary>
    /// Returns to the type's recording state and drops both captured paths.
    /// </summary>
    void OnClickCancelChoose()
    {
        GetByUseType();
        UpdatePanelType();
        takePhotoPath = string.Empty;
        takeVideoPath = string.Empty;
    }


    string takePhotoPath;
    string takeVideoPath;

    //=============================================================================
    //拍照
    //=============================================================================
    public void BeginCapture()
    {
        VoiceControl.instance.PlayVoice(VoiceType.takecam);
        ScanUICam.s_scanCam.gameObject.SetActive(false);
        StartCoroutine(CaptureCoroutine());
    }

    /// <summary>
    /// Waits for the end of the frame so that ReadPixels reads the fully rendered screen. The scan
    /// UI camera, disabled in BeginCapture, is re-enabled only after the read, which keeps its
    /// output out of the shot. The file name uses Time.frameCount, for example record1234.png in
    /// persistentDataPath. The texture is destroyed once it has been encoded.
    /// </summary>
    private IEnumerator CaptureCoroutine()
    {
        yield return new WaitForEndOfFrame();
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        ScanUICam.s_scanCam.gameObject.SetActive(true);
        takePhotoPath = UnityEngine.Application.persistentDataPath + "/record" + Time.frameCount + ".png";
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        File.WriteAllBytes(takePhotoPath, bytes);
        panelType = EPanelType.confirmRecord;
        UpdatePanelType();
    }
}
