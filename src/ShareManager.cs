/*
 * Wraps the ShareSDK component on the same GameObject to share text, pictures and video to social
 * platforms. Start publishes the instance in the static inst field and wires the SDK's auth, share
 * and user-info callbacks, so calls made before that Start runs find inst null. The public methods
 * map a platform index with getPlatform, build a ShareContent and hand it to the SDK. The outcome
 * arrives later in OnShareResultHandler, which logs it and shows a tip.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using cn.sharesdk.unity3d;

public class ShareManager : MonoBehaviour {

    public ShareSDK ssdk;

    public static ShareManager inst = null;

    void Start ()
    {
        inst = this;
        ssdk = this.gameObject.GetComponent<ShareSDK>();
        ssdk.authHandler = OnAuthResultHandler;
        ssdk.shareHandler = OnShareResultHandler;
        ssdk.showUserHandler = OnGetUserInfoResultHandler;
    }


    /// <summary>
    /// Indices 1 to 6 pick a platform; any other value falls back to WeChat.
    /// </summary>
    PlatformType getPlatform(int platformIndex)
    {
        PlatformType platform = PlatformType.WeChat;
        switch (platformIndex)
        {
            case 1:
                platform = PlatformType.WeChat;
                break;
            case 2:
                platform = PlatformType.WeChatMoments;
                break;
            case 3:
                platform = PlatformType.Laiwang;
                break;
            case 4:
                platform = PlatformType.QQ;
                break;
            case 5:
                platform = PlatformType.Laiwangmoments;
                break;
            case 6:
                platform = PlatformType.SinaWeibo;
                break;
            default:
                break;
        }
        return platform;
    }
	
    public void shareContentText(int platformIndex, string text)
    {
        PlatformType platform = getPlatform(platformIndex);
        ShareContent content = new ShareContent();
        content.SetText(text);
        // QQ gets a title, a title link and an image link but no explicit share type; every other
        // platform shares plain text.
        if (platform == PlatformType.QQ || platform == PlatformType.QZone)
        {
            content.SetTitle("分享");
            content.SetTitleUrl("http://www.baidu.com");
            content.SetImageUrl("http://ww3.sinaimg.cn/mw690/be159dedgw1evgxdt9h3fj218g0xctod.jpg");
        }
        else
        {
            content.SetShareType((int)ContentType.Text);
        }
        ssdk.ShareContent(platform, content);
    }

    public void shareContentPic(int platformIndex, string text, string picPath)
    {
        // This overload records a share action point before sharing; the PlatformType overload
        // does not, so callers that use that overload directly skip the count.
        ClientStart.instance.ActionPt(ActionUsePt.EType.share);
        shareContentPic(getPlatform(platformIndex), text, picPath);
    }

    public void shareContentPic(PlatformType platform, string text, string picPath)
    {
        ShareContent content = new ShareContent();
        content.SetText(text);
        // The QZone site fields can only be reached through this overload, because getPlatform
        // never returns QZone.
        if (platform == PlatformType.QQ || platform == PlatformType.QZone)
        {
            content.SetTitle("分享图片");
            if (platform == PlatformType.QZone)
            {
                content.SetSite("分享图片");
                content.SetSiteUrl("http://www.mob.com");
            }
        }
        content.SetImagePath(picPath);
        content.SetShareType((int)ContentType.Image);
        ssdk.ShareContent(platform, content);
    }

    /// <summary>
    /// Returns false only when nothing was sent. True means the request was handed to the SDK, not
    /// that the share succeeded. The action point is recorded before that check, so refused shares
    /// are counted too.
    /// </summary>
    public bool shareContentVideo(int platformIndex, string text, string videoPath)
    {
        PlatformType platform = getPlatform(platformIndex);
		
        ClientStart.instance.ActionPt(ActionUsePt.EType.share);
        ShareContent content = new ShareContent();
			
        content.SetText(text);
        if (platform == PlatformType.QQ || platform == PlatformType.QZone)
        {
            content.SetTitle("分享视频");
        }
        content.SetTitle("分享视频");
		
        // On iPhone the video goes out as a per-platform custom file share with an mp4 extension,
        // and Laiwang and Laiwangmoments are refused; on other platforms it is a plain video
        // share.
        if ( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            if (platform == PlatformType.Laiwang || platform == PlatformType.Laiwangmoments)
            {
                return false;
            }
            ShareContent cnt = new ShareContent();
            cnt.SetSourceFileExtension("mp4");
            cnt.SetSourceFilePath(videoPath);
            cnt.SetShareType((int)ContentType.File);
            content.SetShareContentCustomize(platform, cnt);

            ssdk.ShareContent(platform, content);
        }
        else
        {
            content.SetVideoPath(videoPath);
            content.SetShareType((int)ContentType.Video);
            ssdk.ShareContent(platform, content);
        }
        return true;
    }

    /// <summary>
    /// Auth results are only logged; on Fail the handler reads the "stack" and "msg" entries of the
    /// result table.
    /// </summary>
    private void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("authorize success !" + "Platform :" + type);
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    private void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("get user info result :");
            print(MiniJSON.jsonEncode(result));
            print("Get userInfo success !" + "Platform :" + type);
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    /// <summary>
    /// Success and failure each show a tip through the UI manager as well as being logged; a cancel
    /// is only logged.
    /// </summary>
    private void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("share successfully - share result :");
            print(MiniJSON.jsonEncode(result));
            GameManager.Instance.UIMgr.tipInfo().showTip("分享成功！");
            
        }
        else if (state == ResponseState.Fail)
        {
            print("12312312312312321");
            print(MiniJSON.jsonEncode(result));
            GameManager.Instance.UIMgr.tipInfo().showTip("分享失败, 请安装最新的客户端！");
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
}
