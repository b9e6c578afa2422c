

/// <summary>
/// Menu window whose only working action opens the find window; scan does nothing, and show and
/// hide just defer to the base class.
/// </summary>
public class UIMenu_Ctrl : UIWindowBase
{
    public override UIFlag UIID
    {
        get { return UIFlag.UI_Menu; }
    }
    
    public override void OnShowWnd()
    {
        base.OnShowWnd();
    }

    public override void OnHideWnd()
    {
        base.OnHideWnd();
    }

    public void OnClickScan()
    {
    }

    public void OnClickFind()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find);
    }
}
