/*
 * Holds the app's fixed asset file names, server URL constants and directory paths, and shared
 * static flags and helpers. AppDir is worked out once from Unity's application paths and cached,
 * and ResDir, TempDir and LogDir are each built from it through GetTargetPlatformDir on every
 * read. IsVip and ShowPtCast decide access from IsMatchTime first, then the login and VIP state
 * held in GameManager's data manager. The camera helpers act on every camera behaviour that
 * EasyAR's ARBuilder exposes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class AppDefine
{
    #region common
    public const int VersionNum = 1;

    /// <summary>
    /// 资源目录
    /// </summary>
    public const string AssetDir = "res";

    /// <summary>
    /// 临时目录
    /// </summary>
    public const string AssetTemp = "temp";

    /// <summary>
    /// 资源配置文件名
    /// </summary>
    public const string AssetConfig = "assetconfig.bytes";

    /// <summary>
    /// 产品配置文件
    /// </summary>
    public const string ProductByteFie = "product.bytes";

    /// <summary>
    /// 校验网络时间文件
    /// </summary>
    public const string CheckNetFile = "checkNet.bytes";

    /// <summary>
    /// 验证key保存文件名
    /// </summary>
    public const string VerifyConfig = "verifyConfig.txt";

    /// <summary>
    /// md5文件名
    /// </summary>
    public const string MD5File = "md5.txt";

    /// <summary>
    /// 缓存文件名
    /// </summary>
    public const string CacheFile = "cache.txt";

    public const string GameConfig = "/gameres";

    public const string LocalProductFile = "product.json";

    public const int VipMaxUploadTime = 10;
    #endregion

    #region 网络相关
    public const string m_gameUrl = "http://203.0.113.10:8080";
    public const string m_URL = "https://res-bucket.oss.example/";
    public const string m_iosCheckUrl = "https://res-bucket.oss.example/ioscheck0321.txt";

    private static string m_ResURL = null;
    public const string m_ossUrl = "https://res-bucket.oss.example/";

    public const string ServerUploadPath = "http://203.0.113.10:8080/upload";

    /// <summary>
    /// Filled from m_URL on the first read and cached in m_ResURL; the shown code sets m_ResURL
    /// nowhere else, so this returns m_URL.
    /// </summary>
    public static string ResURL
    {
        get
        {
            if (m_ResURL == null)
            {
                m_ResURL = m_URL;
            }
            return m_ResURL;
        }
    }
    #endregion

    #region 资源平台相关
    private static string m_ResPlatformURL = null;
    /// <summary>
    /// Returns ResURL as it is, so platform-specific and platform-free network paths share one base
    /// URL.
    /// </summary>
    public static string ResPlatformURL
    {
        get
        {
            return ResURL;
        }
    }

    public static string s_AppDir = null;
    /// <summary>
    /// Computed only while s_AppDir is null. On Android and iOS it is persistentDataPath plus "/",
    /// and elsewhere it is the folder above dataPath. Because s_AppDir is public, setting it to
    /// null forces a recompute on the next read.
    /// </summary>
    public static string AppDir
    {
        get
        {
            if (s_AppDir == null)
            {
                string strReturn = string.Empty;
                if (Application.platform == RuntimePlatform.Android)
                {
                    strReturn = Application.persistentDataPath + "/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    strReturn = Application.persistentDataPath + "/";
                }
                else
                {
                    strReturn = Application.dataPath + "/../";
                }
                s_AppDir = strReturn;
            }
            return s_AppDir;
        }
    }
    public static string ResDir
    {
        get
        {
            return GetTargetPlatformDir(AssetDir);
        }
    }

    public static string TempDir
    {
        get
        {
            return GetTargetPlatformDir(AssetTemp);
        }
    }

    public static string LogDir
    {
        get
        {
            return GetTargetPlatformDir("log");
        }
    }

    public static string AppURLPath()
    {
        if (DebugMode)
        {
            return "file://" + ResDir;
        }
        return ResURL;
    }
    #endregion

    #region 
    /// <summary>
    /// All three branches build the same string, so "log" gives AppDir + "log/" on every platform,
    /// with the trailing slash included.
    /// </summary>
    public static string GetTargetPlatformDir(string sourceDir)
    {
        string strReturn = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            strReturn = AppDir + sourceDir + "/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            strReturn = AppDir + sourceDir + "/";
        }
        else
        {
            strReturn = AppDir + sourceDir + "/";
        }
        return strReturn;
    }
    #endregion 

    /// <summary>
    /// Defaults to true, so AppURLPath points at the local res folder unless this is cleared.
    /// </summary>
    public static bool DebugMode = true;  
    /// <summary>
    /// Seconds since the Unix epoch in UTC. Convert.ToUInt32 rounds the fractional seconds to the
    /// nearest whole number and throws OverflowException once the count passes uint.MaxValue.
    /// </summary>
    public static uint TimeNowStamp
    {
        get
        {
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
            var span = DateTime.UtcNow - time;
            return Convert.ToUInt32(span.TotalSeconds);
        }
    }

    public static bool LockModel = false;

    public static bool isIosCheck = false;
    /// <summary>
    /// The length check runs first, so a null argument throws. The pattern needs eleven digits that
    /// begin with 1 followed by one of 3, 4, 5, 7 or 8; a number such as "16000000000" fails on its
    /// second digit.
    /// </summary>
    public static bool IsTelephone(string str_telephone)
    {
        if(str_telephone.Length != 11)
        {
            return false;
        }
        return Regex.IsMatch(str_telephone, @"^1[34578]\d{9}$");
    }

    public static bool HasLogin()
    {
        return GameManager.Instance.DataMgr.userData.IsLogin;
    }

    /// <summary>
    /// Checks run in order. IsMatchTime alone makes the result true even without a login, a
    /// logged-out user is false, and otherwise either the IsVip or the IsSuperVip flag is enough.
    /// </summary>
    public static bool IsVip()
    {
        if (IsMatchTime())
        {
            return true;
        }

        if (!HasLogin())
        {
            return false;
        }

        return GameManager.Instance.DataMgr.IsVip || GameManager.Instance.DataMgr.IsSuperVip;
    }

    /// <summary>
    /// Runs ac at once when IsMatchTime is true or a logged-in user is VIP. Otherwise it opens the
    /// UI_Pt window for a logged-in non-VIP user, or the login window for a logged-out one, and ac
    /// is not called in either of those cases.
    /// </summary>
    public static void ShowPtCast(UIWindowBase win, ActionUsePt.EType eType, Action ac)
    {
        if (IsMatchTime())
        {
            ac();
            return;
        }

        if (HasLogin())
        {
            if (!IsVip())
            {
                GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Pt, win);
            }
            else
            {
                ac();
            }
        }
        else
        {
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Login, win);
        }
    }

    /// <summary>
    /// vipRes, greenPic3d and greenVideo each cost VipMaxUploadTime, which is 10, and any type not
    /// listed costs 0.
    /// </summary>
    public static int GetUseTypeCastPt(ActionUsePt.EType eType)
    {
        switch (eType)
        {
            case ActionUsePt.EType.vipRes:
                return VipMaxUploadTime;
            case ActionUsePt.EType.greenPic3d:
                return VipMaxUploadTime;
            case ActionUsePt.EType.greenVideo:
                return VipMaxUploadTime;
            case ActionUsePt.EType.bdPic:
                return 5;
            case ActionUsePt.EType.bd3d:
                return 0;
            case ActionUsePt.EType.changeVipMonth:
                return 1000;
            case ActionUsePt.EType.changeVipYear:
                return 10000;
            default:
                return 0;
        }
    }
    #region Local
    public enum ELocalType
    {
        Model = 0,
        VideoCommon = 1,
        VideoLeftRight = 2,
        VideoUpdown = 3,
        PicLeftRight = 4,
        PicUpDown = 5,
        GreenPic3d = 8,
        GreenVideo = 9,
        Bd2d = 101,
        Bd3d = 102,
        slam = 103,
    }

    public static uint LocalVideoId = 99999;
    public static string LocalVideoUrl = @"D:/unityProj/qipai/Program/Client/res/96.mp4";
    public static float LocalVideoLen = 0;

    public static int bdSplitFrameCount = 16;
    public static Texture LocalTex = null;

    public static List<Texture2D> LocalTexList = null;

    public static int LocalTexW = 0;
    public static int LocalTexH = 0;

    public static bool IsRecordLocal = false;

    public static int ScanPlayerType = 0;

    public static bool IsInMyView = false;
    #endregion
    public static string FirstLaunch = "FirstLaunch";
    public static DateTime CheckErrTime = new DateTime(2020, 3, 23);

    /// <summary>
    /// The first pass closes and retargets only the behaviours on a different device, and closing
    /// comes before the type change. The second pass then opens and starts capture on all of them,
    /// including those already on the requested device.
    /// </summary>
    public static void SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType device)
    {
        var arBehaviours = EasyAR.ARBuilder.Instance.CameraDeviceBehaviours;

        for (int i = 0; i < arBehaviours.Count; i++)
        {
            if (arBehaviours[i].CameraDeviceType != device)
            {
                arBehaviours[i].Close();
                arBehaviours[i].CameraDeviceType = device;
            }
        }

        for (int i = 0; i < arBehaviours.Count; i++)
        {
            arBehaviours[i].OpenAndStart();
            arBehaviours[i].StartCapture();
        }
    }

    public static void OpenCamera()
    {
        var arBehaviours = EasyAR.ARBuilder.Instance.CameraDeviceBehaviours;
        for (int i = 0; i < arBehaviours.Count; i++)
        {
            arBehaviours[i].OpenAndStart();
            arBehaviours[i].StartCapture();
        }
    }

    /// <summary>
    /// Stops capture before closing, the reverse of the order OpenCamera uses.
    /// </summary>
    public static void CloseCamera()
    {
        var arBehaviours = EasyAR.ARBuilder.Instance.CameraDeviceBehaviours;
        for (int i = 0; i < arBehaviours.Count; i++)
        {
            arBehaviours[i].StopCapture();
            arBehaviours[i].Close();
        }
    }

    public static int isVerify = 1;
    /// <summary>
    /// Returns isIosCheck. When it is true, IsVip returns true and ShowPtCast runs its action
    /// without checking login.
    /// </summary>
    public static bool IsMatchTime()
    {
        if (isIosCheck)
        {
            return true;
        }

        return false;
    }
}
