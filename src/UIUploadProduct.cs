/*
 * Two-step upload of the file named in the window's data: ClientStart.UploadToOss first returns
 * the file's server name, and an ActionProduct carrying that name, the title, the intro and the
 * session registers the product. On a reply without error, the custom list from the reply replaces
 * the user's, the game config is reloaded and the window closes if it is still shown. Any error
 * text in the reply is shown as a tip instead.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upload of a member's local product: the file goes to the bucket through a signed URL, then the
/// product is registered with its title and intro and joins the user's own products.
/// </summary>
public class UIUploadProduct : UIWindowBase
{
    public class VipUploadData
    {
        public AppDefine.ELocalType localType;
        public string filePath;
    }

    public InputField inputTitle;
    public InputField inputIntro;

    VipUploadData mData;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_UploadProduct;
        }
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();
        // Data that is not a VipUploadData leaves mData null, and onClickUpload then does nothing.
        mData = Data as VipUploadData;
        inputTitle.text = string.Empty;
        inputIntro.text = string.Empty;
    }

    public void onClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }

    public void onClickUpload()
    {
        if (mData == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(inputTitle.text))
        {
            GameManager.Instance.UIMgr.tipInfo().showTip("请输入标题");
            return;
        }

        // The callbacks use these locals, not the fields, so reopening the window or editing the
        // inputs while the upload runs does not change what gets registered.
        VipUploadData data = mData;
        string title = inputTitle.text;
        string intro = inputIntro.text;
        GameManager.Instance.UIMgr.tipInfo().showTip("正在上传...");
        ClientStart.instance.UploadToOss(data.filePath, (serverFileName) =>
        {
            ActionProduct req = new ActionProduct();
            req.sendUid = GameManager.Instance.DataMgr.SessionID;
            req.sendUser = GameManager.Instance.DataMgr.UserName;
            req.sendTitle = title;
            req.sendIntro = intro;
            req.sendFileType = data.localType;
            req.sendFileName = serverFileName;
            req.sendPreviewTex = string.Empty;
            NetHttp.Instance.Send(req, (action) =>
            {
                if (string.IsNullOrEmpty(req.ackData.error))
                {
                    GameManager.Instance.DataMgr.userData.SetCustom(req.ackData.custom);
                    ClientStart.instance.UpdateGameConfig();
                    GameManager.Instance.UIMgr.tipInfo().showTip("上传成功");
                    // The reply can arrive after the user has already left the window, and Back is
                    // then skipped.
                    if (gameObject.activeSelf)
                    {
                        GameManager.Instance.UIMgr.Back(this);
                    }
                }
                else
                {
                    GameManager.Instance.UIMgr.tipInfo().showTip(req.ackData.error);
                }
            });
        });
    }
}
