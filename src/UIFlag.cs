/// <summary>
/// 界面标识。UIMgr loads each window from Resources by the member's name in lower case.
/// </summary>
public enum UIFlag
{
    UI_MainMenu,
    UI_TipInfo,
    UI_Loading,
    UI_TipReward,
    UI_SharePic,
    UI_Pt,
    UI_PtCheckBox,
    UI_Login,
    UI_Search,
    UI_Find_Detail,
    UI_scanTwoCode,
    UI_CommonList,
    UI_ChooseLocal,
    UI_Webview,
    UI_Setting,
    UI_Scan,
    UI_UploadProduct,
    UI_Vip,
    UI_User,
    UI_First,
    UI_Find,
    UI_Menu,
}
