/*
 * Keeps the BoxCollider matched to the RectTransform's rect, in edit mode as well. It caches the
 * rect size and pivot and refits the collider only when either one changes.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(BoxCollider))]
public class UGUIBoxCollider : MonoBehaviour
{
	private RectTransform rectTransform;

	private BoxCollider boxCollider;
	
	private Vector2 rectSize = Vector2.zero;

    private Vector2 rectPivot = Vector2.zero;

	private void Awake()
	{
		this.rectTransform = this.transform as RectTransform;

		this.boxCollider = GetComponent<BoxCollider>();
	}

	private void Start()
	{
        // The first call fills the caches; the fit then runs regardless of its result.
        this.InNeedUpdateColliderBox();

        this.SetColliderBox();
	}

	private void Update()
	{
		if (this.InNeedUpdateColliderBox())
		{
			this.SetColliderBox();
		}
	}

	private void SetColliderBox()
	{
		this.boxCollider.size = new Vector3(this.rectSize.x, this.rectSize.y, 1);
        // Offsets the center from the pivot to the middle of the rect. Size 100×50 with pivot
        // (0,0) gives center (50,25,0); pivot (0.5,0.5) gives zero.
        this.boxCollider.center = new Vector3(-(rectPivot.x - 0.5f) * this.rectSize.x, -(rectPivot.y - 0.5f) * rectSize.y, 0);
    }	

	private bool InNeedUpdateColliderBox()
	{
        bool isUpdate = false;

        // Both checks always run, so the size and pivot caches refresh together.
        if (this.rectSize != this.rectTransform.rect.size)
        {
            isUpdate = true;
            // 更新区域大小
            this.rectSize = this.rectTransform.rect.size;
        }

        if (this.rectPivot != this.rectTransform.pivot)
        {
            isUpdate = true;
            // 更新锚点
            this.rectPivot = this.rectTransform.pivot;
        }

        return isUpdate;
    }
}
