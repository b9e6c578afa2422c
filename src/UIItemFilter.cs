/*
 * Filter list item that passes every drag on to the LoopScrollRect holding it, so dragging over an
 * item still scrolls the list. It also reports the drag distance to a drag handler. Clicks open
 * the item only when no drag is in progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIItemFilter : UIItem,IBeginDragHandler, IDragHandler, IEndDragHandler ,IPointerClickHandler
{
    IFilterItemDragHandler m_DragHandler;
    Vector2 m_PressPos = Vector2.zero;
    LoopScrollRect m_scrollView;
    bool mIsDrag;
    // Use this for initialization
    void Awake()
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        mIsDrag = false;
        if (m_DragHandler != null)
        {
            // The distance runs from the press point to the release point, e.g. a press at
            // (100,200) and a release at (40,210) give (-60,10).
            m_DragHandler.OnDragItem(eventData.position - m_PressPos);
        }
        if (m_scrollView != null)
        {
            m_scrollView.OnEndDrag(eventData);
        }
    }

    public override void OnInitItem(List<object> attachDataList)
    {
        // Expects the window at 0, the drag handler at 1 and the scroll view at 2; an entry of the
        // wrong type sets its field to null, and a missing one leaves it unchanged.
        if (attachDataList != null)
        {
            if (attachDataList.Count > 0)
            {
                m_Window = attachDataList[0] as UIWindowBase;
            }
            if (attachDataList.Count > 1)
            {
                m_DragHandler = attachDataList[1] as IFilterItemDragHandler;
            }
            if (attachDataList.Count > 2)
            {
                m_scrollView = attachDataList[2] as LoopScrollRect;
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        mIsDrag = true;
        m_PressPos = eventData.pressPosition;
        if (m_scrollView != null)
        {
            m_scrollView.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_scrollView != null)
        {
            m_scrollView.OnDrag(eventData);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!mIsDrag)
        {
            OnClickItem();
        }
    }

   
}
