/*
 * Controls the main page, made of a recommendation strip fed by RecommandItemDataSeed and an item
 * list fed by BRecommandItemDataSeed. Category buttons open UI_CommonList for one product type.
 * Show either rebuilds both parts from new seeds or, on refresh, only redraws what they hold. The
 * item list is given the main menu once, on the first Show.
 */
using UnityEngine;

public class MainPageCtrl : MonoBehaviour, IPage
{
    [SerializeField]
    private MainPage_RecommandCtrl m_RecommandCtrl;

    [SerializeField]
    private UI_MainMenuCtrl m_MainMenuCtrl;

    [SerializeField]
    private MainItemList m_ItemList;

    private bool m_HasInit;

    public void Show(bool refresh)
    {
        if (!m_HasInit)
        {
            m_ItemList.Init(m_MainMenuCtrl);
            m_HasInit = true;
        }

        if (refresh)
        {
            m_RecommandCtrl.Refresh();
            m_ItemList.RefreshList();
        }
        else
        {
            m_RecommandCtrl.Show(new RecommandItemDataSeed());
            m_ItemList.ShowList(new BRecommandItemDataSeed());
        }
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        m_RecommandCtrl.Hide();
        m_ItemList.Hide();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each category button pairs a product type with a fixed list title; the title is not derived
    /// from the type, so Zhaiwu is shown under 舞蹈.
    /// </summary>
    public void OnClickTX()
    {
        ShowItemList(EProductType.Texiao, "特效");
    }

    public void OnClickZW()
    {
        ShowItemList(EProductType.Zhaiwu, "舞蹈");
    }

    public void OnClickKB()
    {
        ShowItemList(EProductType.Kongbu, "奇幻");
    }

    public void OnClickSL()
    {
        ShowItemList(EProductType.Shengling, "萌物");
    }

    public void OnClickQJ()
    {
        ShowItemList(EProductType.Qijing, "奇境");
    }

    public void OnClickAddLocal()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_ChooseLocal, m_MainMenuCtrl);
    }

    /// <summary>
    /// The list UI receives a title and a seed for the type, not a ready product list.
    /// </summary>
    private void ShowItemList(EProductType productType, string title)
    {
        CommonListParam param = new CommonListParam();
        param.m_Title = title;
        param.m_Seed = new ProductTypeItemDataSeed(productType);
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_CommonList, m_MainMenuCtrl, param);
    }
}
