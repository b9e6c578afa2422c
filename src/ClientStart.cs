/*
 * Bootstraps the app from one scene object. Awake derives a scaled screen width, keeps the device
 * awake, starts file logging, instantiates the VoiceControl resource, schedules a session check
 * and records thrown exceptions for on-screen display. Start chains timed Invokes that show the
 * splash background, download the game config and then open the main menu, and it also runs an
 * iPhone-only flag check and an auto-login. The other public methods send requests through NetHttp
 * and, in their callbacks, either copy the returned user data into DataMgr or show the server
 * error as a tip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Aliyun.OSS;
using Aliyun.OSS.Common;

public class ClientStart : MonoBehaviour
{
    public GameObject bg;

    public static ClientStart instance;
    private static RespondCallBack loginCallBack;
    private static Application.LogCallback logCallBack;

    List<string> exceptionList = new List<string>();
    public string testT = "23232131";

    private void Awake()
    {
        if (AppDefine.IsTelephone(testT))
        {
            Debug.LogError("tel true");
        }
        else
        {
            Debug.LogError("tel false");
        }
        instance = this;

        float screenW = Screen.width;
        float screenH = Screen.height;

        // Swap so that screenW is the shorter side and screenH the longer one, which makes the
        // result independent of orientation.
        if (screenW> screenH)
        {
            screenW = Screen.height;
            screenH = Screen.width;
        }

        // The two lines reduce to screenW * 1334 / screenH. For example, 1080 x 2340 gives 750 *
        // 2340 / 1334 ≈ 1315.6, and then 1080 * 750 / 1315.6 ≈ 615.7.
        float screenWallsScaleW = 750 * screenH / 1334;
        float newScaleW = screenW * 750 / screenWallsScaleW;


         UI_MainMenuCtrl.s_ScreenW = newScaleW;

        DateTime d = DateTime.UtcNow;
        TimeSpan ts = d - new DateTime(1970, 1, 1, 0, 0, 0);
        
        
        
        Debug.Log("yuun:" + screenW + ";" + screenH + ";" + (long)ts.TotalSeconds);
        Debug.Log("UI_MainMenuCtrl.s_ScreenW:" + UI_MainMenuCtrl.s_ScreenW);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Registers the file log handler; messages logged earlier in Awake, such as the screen
        // size lines, are not written to the file.
        RedirectionLog();

        UnityEngine.Object.Instantiate(Resources.Load("VoiceControl"));

        // Invoke and InvokeRepeating find methods by name, so renaming CheckLogin, RotationScreen,
        // startUpdate or _gotoMainMenu breaks the schedule without a compile error. The first
        // check runs after 10 s and then every 60 s.
        InvokeRepeating("CheckLogin", 10, 60);
        Application.logMessageReceived += (string condition, string stackTrace, LogType type)=>
        {
            // Only LogType.Exception entries are kept, as message plus stack trace; Debug.LogError
            // messages are not kept.
            if(type == LogType.Exception)
            {
                exceptionList.Add(condition + "\n" + stackTrace);
            }
        };
    }

    private void OnGUI()
    {
        for (int i = 0; i < exceptionList.Count; i++)
        {
            GUI.color = Color.red;
            GUILayout.Label(exceptionList[i]);
        }
    }

    /// <summary>
    /// Re-validates the stored session id. A non-empty error logs the user out and shows the error;
    /// otherwise the reply's user data overwrites the local copy.
    /// </summary>
    void CheckLogin()
    {
        Debug.Log("checklogin");
        if (AppDefine.HasLogin())
        {
            ActionVerify req = new ActionVerify();
            req.sendSessionId = GameManager.Instance.DataMgr.userData.ackData.ID;
            NetHttp.Instance.Send(req, (ActionBase action) =>
            {
                ActionVerify verifyReq = action as ActionVerify;
                if (!string.IsNullOrEmpty(verifyReq.ackData.error))
                {
                    GameManager.Instance.DataMgr.OnLoginOut();
                    GameManager.Instance.UIMgr.tipInfo().showTip(verifyReq.ackData.error);
                }
                else 
                {
                    GameManager.Instance.DataMgr.userData.SetData(verifyReq.ackData.userData);
                }
            });
        }
    }

    
   

    /// <summary>
    /// Start invokes this after 0.2 s. It shows bg and invokes startUpdate 0.1 s later, which
    /// starts DownGameConfig.
    /// </summary>
    void RotationScreen()
    {
        bg.SetActive(true);
        Invoke("startUpdate", 0.1f);
    }

    void Start()
    {
        Invoke("RotationScreen", 0.2f);
        StartCoroutine(IosCheckVal());
        autoLogin();
    }

    IEnumerator IosCheckVal()
    {
        if(Application.platform != RuntimePlatform.IPhonePlayer)
        {
            yield break;
        }
        string tUrl = "https://storage.example/ioscheck0321.txt?t=" + GetTimeStamp();
        WWW www = new WWW("https://storage.example/ioscheck0321.txt?t=" + GetTimeStamp());
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // Only the exact body "1" sets the flag; any other body, including one with trailing
            // whitespace, leaves the flag as it was.
            if(www.text == "1")
            {
                AppDefine.isIosCheck = true;
            }
        }
        else
        {
            // On a failed request the flag is still set while the current UTC time is less than
            // three days past AppDefine.CheckErrTime.
            if(DateTime.UtcNow < AppDefine.CheckErrTime.AddDays(3))
            {
                AppDefine.isIosCheck = true;
            }
            Debug.LogError(www.error + tUrl);
        }
    }
    public static string GetTimeStamp()
    {
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
    }

    void autoLogin()
    {
        // Auto-login needs both gRemember > 0 and a non-empty gUserName.
        if (PlayerPrefs.GetInt("gRemember", 0) <=0)
        {
            return;
        }

        string userName = PlayerPrefs.GetString("gUserName", string.Empty);
        if (!string.IsNullOrEmpty(userName))
        {
            Login(userName, string.Empty, null);
          
        }
    }

    public void Login(string userName, string code, Action sucess)
    {
        ActionLogin req = new ActionLogin();
        req.sendUserName = userName;
        req.sendCode = code;
        // An empty or null code is sent as a fixed placeholder together with sendAuto = 1;
        // autoLogin always takes this path.
        if (string.IsNullOrEmpty(code))
        {
            req.sendCode = "xxx";
            req.sendAuto = 1;
        }
        NetHttp.Instance.Send(req, (ActionBase action) =>
        {
            // sucess runs only when the error is empty; autoLogin passes null, so a successful
            // auto-login only updates user data.
            LoginAck ack = req.ackData;
            if (string.IsNullOrEmpty(ack.error))
            {
                GameManager.Instance.DataMgr.userData.SetData(ack.userData);

                if (sucess != null)
                {
                    sucess();
                }
            }
            else
            {
                GameManager.Instance.UIMgr.tipInfo().showTip(ack.error);
                // Clearing the stored name makes the next autoLogin return without sending
                // anything.
                PlayerPrefs.SetString("gUserName", string.Empty);
            }
        });
    }

    /// <summary>
    /// Loads the config with an offline fallback. If the download fails and a cached
    /// LocalProductFile exists under ResDir, that copy is loaded; if no copy exists, nothing is
    /// loaded, but the tip and the rest of the sequence still run.
    /// </summary>
    private IEnumerator DownGameConfig()
    {
        if (!System.IO.Directory.Exists(AppDefine.ResDir))
        {
            System.IO.Directory.CreateDirectory(AppDefine.ResDir);
        }

        yield return null;

        WWW www = new WWW(AppDefine.m_gameUrl + AppDefine.GameConfig);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            GameManager.Instance.DataMgr.LoadConfig(www.text);
            System.IO.File.WriteAllText(AppDefine.ResDir + AppDefine.LocalProductFile, www.text);
        }
        else
        {
            if (System.IO.File.Exists(AppDefine.ResDir + AppDefine.LocalProductFile))
            {
                GameManager.Instance.DataMgr.LoadConfig(System.IO.File.ReadAllText(AppDefine.ResDir + AppDefine.LocalProductFile));
            }

            GameManager.Instance.UIMgr.tipInfo().showTip("连接服务器失败，将使用本地配置！");
        }

        www.Dispose();

        // Stops the splash animation and resets both images to white before the main menu opens.
        bg.transform.Find("Canvas/bg").GetComponent<Animator>().enabled = false;
        bg.transform.Find("Canvas/bg").GetComponent<Image>().color = Color.white;
        bg.transform.Find("Canvas/bg/icon").GetComponent<Image>().color = Color.white;

        // This only schedules _gotoMainMenu 0.01 s ahead, so CacheConfig.Load below runs before
        // the main menu is shown.
        gotoMainMenu();

        GameManager.Instance.CacheConfig.Load();
    }

    public void UpdateGameConfig()
    {
        StartCoroutine(_updateGameConfig());
    }

    /// <summary>
    /// Performs the same download as DownGameConfig but with no fallback, tip or menu change; a
    /// failed request leaves the loaded config unchanged.
    /// </summary>
    private IEnumerator _updateGameConfig()
    {
        WWW www = new WWW(AppDefine.m_gameUrl + AppDefine.GameConfig);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            GameManager.Instance.DataMgr.LoadConfig(www.text);
            System.IO.File.WriteAllText(AppDefine.ResDir + AppDefine.LocalProductFile, www.text);
        }

        www.Dispose();
    }

    void SaveFile(byte[] bytes, string path)
    {
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
        System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
        stream.Write(bytes, 0, bytes.Length);
        stream.Close();
    }

    void startUpdate()
    {
        StartCoroutine(DownGameConfig());
    }

    public void onClickJump()
    {
        Debug.Log("onClickJump");
    }

    void RedirectionLog()
    {
         
        if (!System.IO.Directory.Exists(AppDefine.LogDir))
        {
            System.IO.Directory.CreateDirectory(AppDefine.LogDir);
        }
        // Keeps two generations of the log: an existing DebugLog.txt becomes DebugLog_1.txt,
        // replacing the older copy, and a new DebugLog.txt is started.
        string path = AppDefine.LogDir + "DebugLog.txt";

        if (System.IO.File.Exists(path))
        {
            string path2 = AppDefine.LogDir + "DebugLog_1.txt";
            if (System.IO.File.Exists(path2))
            {
                System.IO.File.Delete(path2);
            }
            System.IO.File.Move(path, path2);
            System.IO.File.Delete(path);
        }
        DebugUtility.InitLogFile(path);
        Application.logMessageReceived += DebugUtility.HandleLog;
    }

    void gotoMainMenu()
    {
        Invoke("_gotoMainMenu", 0.01f);
    }
    void _gotoMainMenu()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_MainMenu);

        bg.SetActive(false);
    }

    public void Share()
    {
    }

    /// <summary>
    /// Does nothing when the user is not logged in; otherwise it reports useType for the session
    /// and applies the returned user data or shows the error.
    /// </summary>
    public void ActionPt(ActionUsePt.EType useType)
    {
        if (!AppDefine.HasLogin())
        {
            return;
        }
        ActionUsePt req = new ActionUsePt();
        req.sessionid = GameManager.Instance.DataMgr.userData.ackData.ID;
        req.useType = useType;
        NetHttp.Instance.Send(req, (ActionBase action) => {
            if (string.IsNullOrEmpty(req.ackData.error))
            {
                GameManager.Instance.DataMgr.userData.SetData(req.ackData.userData);
            }
            else
            {
                GameManager.Instance.UIMgr.tipInfo().showTip(req.ackData.error);
            }
        });
    }

    private void OnIosIap(string receipt)
    {
        // When isIosCheck is set, the receipt is not sent at all; only an already loaded UI_Pt
        // window is refreshed, because FindUI never loads one.
        if (AppDefine.isIosCheck)
        {
            UIWindowBase baseWindow = GameManager.Instance.UIMgr.FindUI(UIFlag.UI_Pt);
            if (baseWindow != null)
            {
                (baseWindow as UI_Pt).UpdatePay();
            }
            return;
        }
        Debug.Log("OnIosIap:" + receipt);

        // The receipt is Base64-encoded before it is sent with the current user name.
        string revStr = Utility.Util.Base64Encode(receipt);

        if(AppDefine.HasLogin())
        {
            ActionIosIap req = new ActionIosIap();
            req.sendReceipt = revStr;
            req.sendUsrName = GameManager.Instance.DataMgr.UserName;
            NetHttp.Instance.Send(req, (ActionBase action) => {

                // Called before the error check, so it runs on both success and failure.
                PlatformInstance.IosPay(0);

                if (string.IsNullOrEmpty(req.ackData.error))
                {
                    GameManager.Instance.DataMgr.userData.SetData(req.ackData.userData);
                    GameManager.Instance.UIMgr.tipInfo().showTip("充值成功");
                }
                else
                {
                    GameManager.Instance.UIMgr.tipInfo().showTip(req.ackData.error);
                }
            });
        }
        else
        {
            Debug.Log("ios iap 未登录");
        }
    }

    /// <summary>
    /// Uses the iOS fields on iPhone and the Android fields on every other platform, the editor
    /// included. For example, VersionNum 3 against a server version of 5 opens the URL if one is
    /// given; equal versions show the up-to-date tip.
    /// </summary>
    public void CheckUpdate()
    {
        ActionCheckUpdate req = new ActionCheckUpdate();
        NetHttp.Instance.Send(req, (ActionBase action) => {
            int curVersion = 0;
            string url = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                curVersion = req.ackData.iosVersion;
                url = req.ackData.iosUrl;
            }
            else
            {
                curVersion = req.ackData.androidVersion;
                url = req.ackData.androidUrl;
            }

            if (AppDefine.VersionNum < curVersion)
            {
                if (!string.IsNullOrEmpty(url))
                {
                    Application.OpenURL(url);
                }
            }
            else
            {
                GameManager.Instance.UIMgr.tipInfo().showTip("已经是最新了");
            }
        });
    }   

    /// <summary>
    /// Two-step upload: the server returns a signed URL and a server-side name for the file's name,
    /// and then the file is put to that URL. onUploaded gets the server-side name only after a
    /// successful put; an OssException is logged and the callback is skipped.
    /// </summary>
    public void UploadToOss(string filePath, Action<string> onUploaded)
    {

        ActionOssSignUrl req = new ActionOssSignUrl();
        req.sendFileName = System.IO.Path.GetFileName(filePath);
        NetHttp.Instance.Send(req, (ActionBase action) => {

            if (string.IsNullOrEmpty(req.ackData.error))
            {
                var client = new OssClient("http://oss-cn-hangzhou.aliyuncs.com", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");

                try
                {
                    using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                    {
                        client.PutObject(new Uri(req.ackData.signUrl), fs);
                        Debug.LogFormat("Put object by signatrue succeeded. {0} ", filePath);
                        onUploaded(req.ackData.serverFileName);
                    }
                }
                catch (OssException ex)
                {
                    Debug.LogErrorFormat("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                        ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
                }
            }
            else
            {
                GameManager.Instance.UIMgr.tipInfo().showTip(req.ackData.error);
            }
        
        });

    }
}
