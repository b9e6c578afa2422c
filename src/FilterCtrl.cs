/*
 * Drives a filtered product page in which each toggle in m_ToggleArray picks the
 * ProductTypeItemDataSeed shown by the shared UIItemListCtrl. Horizontal drags step through the
 * toggles and wrap around at either end. mProductType holds the type currently listed and
 * m_FiterIndex holds its toggle position. ShowList reloads only when the type changes.
 * FilterToggleBtn calls back into InitList when its toggle turns on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FilterCtrl : MonoBehaviour, IPage, IFilterItemDragHandler
{
    [SerializeField]
    private UIItemListCtrl m_ItemListCtrl;

    [SerializeField]
    private UI_MainMenuCtrl m_MainMenuCtrl;

    [SerializeField]
    private FilterToggleBtn[] m_ToggleArray;

    [SerializeField]
    private FilterBack m_FilterBack;

    private EProductType mProductType;

    /// <summary>
    /// Position in m_ToggleArray of the type last listed; MoveLeft and MoveRight step from it.
    /// </summary>
    private int m_FiterIndex;

    void Awake()
    {
        // Registers this controller with m_FilterBack as its IFilterItemDragHandler; OnDragItem
        // below is that handler's member.
        m_FilterBack.InitHandler(this);
    }

    public void Show(bool refresh)
    {
        gameObject.SetActive(true);
        // Saving the old type and resetting mProductType to None makes a non-refresh ShowList
        // reload even for an unchanged type. On refresh it stays None, so the next type change
        // always reloads.
        EProductType lastType = mProductType;
        mProductType = EProductType.None;
        // A fresh show selects the first toggle, and that toggle's type replaces the saved one.
        if (!refresh)
        {
            FilterToggleBtn defaultBtn = GetDefaultFilter();
            if (defaultBtn != null)
            {
                defaultBtn.SetToggle(true);
                lastType = defaultBtn.ProductType;
            }
        }
        // The main menu and this controller become the items' attach data, in that order, and
        // UIItemListCtrl appends its scroll rect after them.
        m_ItemListCtrl.InitList(new List<object>() { m_MainMenuCtrl, this });
        ShowList(lastType, refresh);        
    }

    /// <summary>
    /// Returns the first toggle, or null when the array is unset or empty.
    /// </summary>
    private FilterToggleBtn GetDefaultFilter()
    {
        FilterToggleBtn fBtn = null;
        if (m_ToggleArray != null && m_ToggleArray.Length > 0)
        {
            fBtn = m_ToggleArray[0];
        }
        return fBtn;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        m_ItemListCtrl.Hide();
    }

    public void InitList(EProductType productType)
    {
        ShowList(productType, false);
    }

    /// <summary>
    /// Wraps from index 0 to the last toggle; with 4 toggles, 0 becomes 3.
    /// </summary>
    private void MoveLeft()
    {
        int index = m_FiterIndex;
        index--;
        if (index < 0)
        {
            index = m_ToggleArray.Length - 1;
        }
        ShowFilter(index);
    }

    /// <summary>
    /// Wraps past the last toggle back to 0; with 4 toggles, 3 becomes 0.
    /// </summary>
    private void MoveRight()
    {
        int index = m_FiterIndex;
        index++;
        if (index > m_ToggleArray.Length - 1)
        {
            index = 0;
        }
        ShowFilter(index);
    }

    private void ShowFilter(int index)
    {
        if (index < m_ToggleArray.Length)
        {
            FilterToggleBtn fBtn = m_ToggleArray[index];
            if (fBtn != null)
            {
                fBtn.SetToggle(true);
                ShowList(fBtn.ProductType, false);
            }
        }
    }

    /// <summary>
    /// refresh only redraws the current cells. Otherwise a new seed is built only when the type
    /// differs, so asking for the current type does nothing.
    /// </summary>
    private void ShowList(EProductType productType, bool refresh)
    {
        if (refresh)
        {
            m_ItemListCtrl.RefreshList();
        }
        else
        {
            if (mProductType != productType)
            {
                mProductType = productType;
                m_FiterIndex = GetIndex(productType);
                m_ItemListCtrl.ShowList(new ProductTypeItemDataSeed(productType));
            }
        }
    }

    /// <summary>
    /// Linear search for the toggle that carries the given type; a type with no toggle falls back
    /// to index 0.
    /// </summary>
    private int GetIndex(EProductType productType)
    {
        int index = 0;
        for (int i = 0; i < m_ToggleArray.Length; i++)
        {
            if (productType == m_ToggleArray[i].ProductType)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Acts only on drags that are mostly horizontal and longer than 30 on x. A delta of (40, 10)
    /// steps left, (-40, 10) steps right, and (40, 50) is ignored.
    /// </summary>
    public void OnDragItem(Vector2 delta)
    {
        float deltaX = Mathf.Abs(delta.x);
        float deltaY = Mathf.Abs(delta.y);

        if (deltaY < deltaX && deltaX > 30.0f)
        {
            if (delta.x > 0)
            {
                MoveLeft();
            }
            else
            {
                MoveRight();
            }
        }
    }

    public void OnClickAddLocal()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_ChooseLocal, m_MainMenuCtrl);
    }
}
