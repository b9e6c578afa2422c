/*
 * A picture player that puts its main texture into a child MSKBridgeImage instead of the base
 * class's material, skips left/right updates, and mirrors the "player" child according to tracking
 * state.
 */
using System;
using EasyAR;

/// <summary>
/// 图片消除视频播放器
/// </summary>
public class MyChromaPlayer : MyPicPlayer
{
    private UnityEngine.GameObject chromaCameraGo;

    private MSKBridgeImage _bridgeImg;
    /// <summary>
    /// Replaces the base setup; OnTrack depends on the "player" child found here.
    /// </summary>
    public override void Awake()
    {
        _bridgeImg = GetComponentInChildren<MSKBridgeImage>();
        setParent = GetComponent<SetParent>();
        
        mPlayerTrans = transform.Find("player");
    }

    public override void SetMainTex(UnityEngine.Texture2D tex)
    {
        if (_bridgeImg != null)
        {
            _bridgeImg.sourceTexture = tex;
        }
    }

    public override void UpdateLeftRight()
    {
        return;
    }

    public override void OnTrack(bool istrack)
    {
        base.OnTrack(istrack);

        UnityEngine.Vector3 playerScale = mPlayerTrans.localScale;

        // While tracked, the yaw of the AR render camera becomes camYOffset. Non-slam content gets
        // x = 1, y = -1, and slam content gets x = -1 with y unchanged. Untracked, it resets to x
        // = -1, y = 1.
        if (istrack)
        {
            camYOffset = EasyARBehaviour.instance.renderCam.transform.rotation.eulerAngles.y;
            
            
            
            if (UIScan_Ctrl.instance.IsSlarm()==false)
            {
                playerScale.x = 1;
                playerScale.y = -1;
            }
            else
            {
                playerScale.x = -1;
            }
        }
        else
        {
            camYOffset = 0f;
            playerScale.x = -1;
            playerScale.y = 1;
        }
        
        mPlayerTrans.localScale = playerScale;
    }

    public override void unload()
    {
        // After the base unload, destroys the extra camera object if one exists and hides the
        // loading UI.
        base.unload();

        if (chromaCameraGo != null)
        {
            UnityEngine.Object.Destroy(chromaCameraGo);
        }
        GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
    }

}
