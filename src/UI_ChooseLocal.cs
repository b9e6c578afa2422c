using UnityEngine;

/// <summary>
/// Choice of the kind of local product to create. The chosen kind is charged through ShowPtCast,
/// then the scan view opens with no product, which shows its recording panel for that kind.
/// </summary>
public class UI_ChooseLocal : UIWindowBase
{
    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_ChooseLocal;
        }
    }

    public void onClickBack()
    {
        GameManager.Instance.UIMgr.Back(this);
    }

    //绿幕3D
    public void onClickGreenPic3d()
    {
        Choose(ActionUsePt.EType.greenPic3d);
    }

    //绿幕视频
    public void onClickGreenVideo()
    {
        Choose(ActionUsePt.EType.greenVideo);
    }

    //背景贴图
    public void onClickBdPic()
    {
        Choose(ActionUsePt.EType.bdPic);
    }

    //背景3D
    public void onClickBd3d()
    {
        Choose(ActionUsePt.EType.bd3d);
    }

    void Choose(ActionUsePt.EType eType)
    {
        AppDefine.ShowPtCast(this, eType, () =>
        {
            UIScan_Ctrl.SetUsePtType(eType);
            GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Scan, this);
        });
    }
}
