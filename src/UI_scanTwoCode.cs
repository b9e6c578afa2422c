/*
 * Window that turns on EasyAR rendering when shown. It selects the back camera on Android and iOS,
 * or starts ARBuilder on other platforms. Going back closes the camera and turns rendering off.
 * OnRefreshWnd repeats the show logic, so a refresh applies the camera setup again.
 */
using EasyAR;
using UnityEngine;

public class UI_scanTwoCode : UIWindowBase
{
    public override UIFlag UIID
    {
        get { return UIFlag.UI_scanTwoCode; }
    }

    public void onClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
        AppDefine.CloseCamera();
        ARBuilder.Instance.SetRenderCamera(false);
    }

    public void goToSearch()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Search, this);
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();

        ARBuilder.Instance.SetRenderCamera(true);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SwitchCamera(CameraDeviceBaseBehaviour.DeviceType.Back);
        }
        else
        {
            ARBuilder.Instance.Start();
        }
    }

    public override void OnRefreshWnd()
    {
        base.OnRefreshWnd();
        OnShowWnd();
    }

    private void SwitchCamera(CameraDeviceBaseBehaviour.DeviceType device)
    {
        AppDefine.SwitchCamera(device);
    }
}
