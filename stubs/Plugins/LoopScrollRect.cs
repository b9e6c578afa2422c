// Stand-in for the LoopScrollRect package (LoopScrollRect, LoopVerticalScrollRect) and the project's LoopScrollItem
// cells. Nothing is drawn, so there is no recycling: every item gets its own cell, a copy of the cell template
// (cellTemplate, or else the first child of content, which is kept inactive) under content, holding a LoopScrollItem.
// Drags move content along the scroll axis. Host-facing: Cells (the live cells, in item order), totalCount.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LoopScrollItem : MonoBehaviour
    {
        public virtual void OnInitItem(List<object> attachDataList) { }
        public virtual void ScrollCellIndex(int index, object data) { }
        public virtual void RefreshItem() { }
        public virtual void HideItem() { }
    }

    public abstract class LoopScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public GameObject cellTemplate;
        public int totalCount;
        public readonly List<LoopScrollItem> Cells = new List<LoopScrollItem>();
        List<object> attachData;
        protected abstract bool Vertical { get; }

        public void AttachData(List<object> attachDataList)
        {
            attachData = attachDataList;
            foreach (var c in Cells) c.OnInitItem(attachData);
        }

        GameObject Template()
        {
            if (cellTemplate == null && content != null && content.childCount > 0) cellTemplate = content.GetChild(0).gameObject;
            if (cellTemplate != null && cellTemplate.activeSelf) cellTemplate.SetActive(false);
            return cellTemplate;
        }

        // Binds the items to cells from the top: one cell per item.
        public void InitRect(IList items)
        {
            ClearCells();
            if (content != null) content.anchoredPosition = Vector2.zero;
            Bind(items);
        }

        // Binds new items keeping the scroll position and the cells already made.
        public void UpdateRect(IList items) => Bind(items);

        void Bind(IList items)
        {
            totalCount = items == null ? 0 : items.Count;
            while (Cells.Count > totalCount) Drop(Cells.Count - 1);
            for (int i = 0; i < totalCount; i++)
            {
                if (i == Cells.Count)
                {
                    var go = Object.Instantiate(Template(), content);
                    go.name = Template().name + i;
                    go.SetActive(true);
                    var cell = go.GetComponent<LoopScrollItem>();
                    Cells.Add(cell);
                    cell.OnInitItem(attachData);
                }
                Cells[i].ScrollCellIndex(i, items[i]);
            }
        }

        public void RefreshCells()
        {
            foreach (var c in Cells.ToArray()) c.RefreshItem();
        }

        public void ClearCells()
        {
            totalCount = 0;
            while (Cells.Count > 0) Drop(Cells.Count - 1);
        }

        void Drop(int i)
        {
            var c = Cells[i];
            Cells.RemoveAt(i);
            if (c == null) return;
            c.HideItem();
            c.gameObject.SetActive(false);
            Destroy(c.gameObject);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            var d = eventData.delta;
            content.anchoredPosition += Vertical ? new Vector2(0, d.y) : new Vector2(d.x, 0);
        }
    }

    public class LoopVerticalScrollRect : LoopScrollRect
    {
        protected override bool Vertical => true;
    }
}
