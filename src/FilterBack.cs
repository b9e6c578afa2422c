/*
 * Forwards drag events on a list background to a LoopVerticalScrollRect so the list still scrolls,
 * and on drag end reports the total drag offset to an optional handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>无限循环列表背景事件类</summary>
public class FilterBack : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public LoopVerticalScrollRect scrollView;

    Vector2 m_PressPos = Vector2.zero;
    IFilterItemDragHandler m_DragHandler;

    public void InitHandler(IFilterItemDragHandler handler)
    {
        m_DragHandler = handler;
    }

    #region IPointerHandler implementation

    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_DragHandler != null)
        {
            // The offset is release point minus press point, e.g. press at (100,200) and release
            // at (160,200) gives (60,0).
            m_DragHandler.OnDragItem(eventData.position - m_PressPos);
        }
        scrollView.OnEndDrag(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_PressPos = eventData.pressPosition;
        scrollView.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        scrollView.OnDrag(eventData);
    }

    #endregion
}
