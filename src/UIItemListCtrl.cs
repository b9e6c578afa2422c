/*
 * Thin wrapper around a LoopVerticalScrollRect that passes it attach data and the product lists
 * produced by seeds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListCtrl : MonoBehaviour
{
    public LoopVerticalScrollRect m_Rect;

    public void InitList(List<object> attachDataList)
    {
        // The scroll rect is appended after the caller's entries, so the caller's list grows by
        // one element.
        attachDataList.Add(m_Rect);
        m_Rect.AttachData(attachDataList);
    }

    public void ShowList(IItemDataSeed seed)
    {
        // A null seed clears the cells instead of loading a list.
        if (seed == null)
        {
            m_Rect.ClearCells();
        }
        else
        {
            m_Rect.InitRect(seed.GetListInfo());
        }
    }

    public void UpdateList(IItemDataSeed seed)
    {
        m_Rect.UpdateRect(seed.GetListInfo());
    }

    public void RefreshList()
    {
        m_Rect.RefreshCells();
    }

    public void Hide()
    {
    }
}
