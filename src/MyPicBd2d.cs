/*
 * A picture player that segments the single image at AppDefine.LocalVideoUrl through BDToolMgr and
 * shows the result as its renderer's texture. play shows a loading tip and runs delayPlay 0.1 s
 * later. The callback hides the tip and either reports failure or sets the aspect, shows the model
 * and assigns the texture. Orientation overrides fix the player child at -90° about x and x scale
 * -1.
 */
using System.Security.Policy;
using UnityEngine;
using UnityEngine.Networking;

public class MyPicBd2d : MyPicPlayer
{
    public override void play(GameConfigInfo.ProductInfo videoInfo)
    {
        // delayPlay is found by name through Invoke, so it must keep that name.
        base.Invoke("delayPlay", 0.1f);
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Loading, null, true);
        GameManager.Instance.UIMgr.tipLoading().setProcessText("解析中...");

    }

    private void delayPlay()
    {
        resetPos();

        BDToolMgr.instance.BodySeg(AppDefine.LocalVideoUrl, (Texture2D tex, int w, int h) =>
        {
            // The loading UI is hidden whether or not segmentation worked.
            GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
            if (tex == null)
            {
                GameManager.Instance.UIMgr.tipInfo().showTip("分离图片失败!");
                return;
            }
            UIScan_Ctrl.OnUsePtTypeSucess();
            // Aspect is height over width: an 800 × 600 result gives 0.75. show runs before the
            // texture is assigned.
            videoFactor = (float)h / (float)w;
            show();
            _MR.material.mainTexture = tex;
        });
    }

    public override void setCam(GameObject parent)
    {
        soffset = 5f;
        mCam = parent.GetComponent<Camera>();
        maxScaleH = 1F;
        // Example: on a 1080 × 1920 screen, maxScaleW is 0.5625.
        maxScaleW = (float)Screen.width / (float)Screen.height * maxScaleH;
    }

    public override void TouchTurnTex(bool isAdd)
    {
    }

    public override void CorrectDir(bool istrack)
    {
        // x scale is -1 in both states; tracking only changes camYOffset.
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
        // Both camera types give the same rotation.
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
        // Both target states give the same -90° x rotation.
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
