/*
 * Sends ActionBase requests over HTTP and routes the replies. Send calls pack, then starts a
 * coroutine that posts the action's Param to AppDefine.m_gameUrl plus its ActionID. When the
 * transfer ends, the elapsed time is checked. OnHttpRespond then reports a connection error or a
 * timeout through NetErrorCallback. Otherwise it parses the reply, marks success and calls unPack
 * and the request's callback. HttpPackage carries one request's state between these steps.
 */
using System;
using System.Collections;
using UnityEngine;
using LitJson;

public class HttpPackage
{
    public ActionBase gameAction;
    public bool IsOverTime;
    public RespondCallBack Callback;
    public WWW wwwObj;
}

public class NetHttp : MonoBehaviour
{
    /// <summary>
    /// In seconds, and checked only after the reply arrives: the request is never aborted. A reply
    /// that took 31 seconds is reported as eTimeOut even when it succeeded.
    /// </summary>
    protected static readonly int OVER_TIME = 30;//超时时间

    //网络连接错误类型
    public enum ENetError
    {
        eConnectFailed,
        eTimeOut,
    };
    public enum Status
    {
        eStartRequest,
        eEndRequest,
    };

    public delegate void NetError(ENetError nType, string actionId, string strMsg);

    public NetError NetErrorCallback { get; set; }

    //网络返回错误码定义
    private const int NETSUCCESS = 0; //网络返回成功

    private static NetHttp s_instance = null;
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    public static NetHttp Instance
    {
        get
        {
            // Searches the scene on every access. Only an object created here gets the default
            // logging NetErrorCallback; one already placed in the scene has none until it is
            // assigned.
            s_instance = FindObjectOfType(typeof(NetHttp)) as NetHttp;
            if (s_instance == null)
            {
                var obj = new GameObject("nethttp");
                s_instance = obj.AddComponent(typeof(NetHttp)) as NetHttp;
                if (s_instance != null)
                {
                    s_instance.NetErrorCallback = (type, id, msg) =>
                    {
                        Debug.LogError(string.Format("Net error:{0}-{1}", id, msg));
                    };
                }
            }
            return NetHttp.s_instance;
        }
    }

    static NetError lz;

    public void Send(ActionBase gameAction, RespondCallBack callBack)
    {
        // pack has to run before the coroutine starts, because the WWW object reads Param when it
        // is built.
        gameAction.pack();
        var httpPackage = new HttpPackage();
        httpPackage.gameAction = gameAction;
        httpPackage.Callback = callBack;
        StartCoroutine(HttpGetRequest(httpPackage));
    }

    IEnumerator HttpGetRequest(HttpPackage httpPackage)
    {
        string url = AppDefine.m_gameUrl + httpPackage.gameAction.ActionID;
        DateTime start = DateTime.Now;
        Debug.Log("request:" + url);

        // A WWW built with a form sends a POST.
        httpPackage.wwwObj = new WWW(url, httpPackage.gameAction.Param);
        yield return httpPackage.wwwObj;
        TimeSpan tsStart = new TimeSpan(start.Ticks);
        TimeSpan tsEnd = new TimeSpan(DateTime.Now.Ticks);
        // Duration makes the difference positive, so a clock moving backwards still gives a
        // non-negative elapsed time.
        TimeSpan ts = tsEnd.Subtract(tsStart).Duration();
        httpPackage.IsOverTime = false;
        if (ts.TotalSeconds > OVER_TIME)
        {
            httpPackage.IsOverTime = true;
        }
        OnHttpRespond(httpPackage);
    }
    public void OnHttpRespond(HttpPackage httpPackage)
    {

        // The error is checked before the time, so a slow request that failed is reported as
        // eConnectFailed, not eTimeOut.
        if (!string.IsNullOrEmpty(httpPackage.wwwObj.error))
        {
            NetErrorCallback.Invoke(ENetError.eConnectFailed, httpPackage.gameAction.ActionID, httpPackage.wwwObj.error);
        }
        else if (httpPackage.IsOverTime)
        {
            NetErrorCallback.Invoke(ENetError.eTimeOut, httpPackage.gameAction.ActionID, "超时");
        }
        else
        {
            RespondBase respond = JsonMapper.ToObject<RespondBase>(httpPackage.wwwObj.text);
            httpPackage.gameAction.unPackData = respond;
            // Success means the reply's code string equals "0"; unPack and the callback still run
            // when it does not.
            httpPackage.gameAction.respondSucess = respond.code == NETSUCCESS.ToString();
            // Subclasses get the raw text and map the full reply themselves, as ActionCheckUpdate
            // does.
            httpPackage.gameAction.unPack(httpPackage.wwwObj.text);
            Debug.Log(string.Format("{0}:{1}",httpPackage.gameAction.ActionID, httpPackage.wwwObj.text));
            // The callback runs only on this path; connection errors and timeouts reach only
            // NetErrorCallback.
            if (httpPackage.Callback != null)
            {
                httpPackage.Callback(httpPackage.gameAction);
            }
        }
    }
}
