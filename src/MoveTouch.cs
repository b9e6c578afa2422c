/*
 * Turns EasyTouch gestures into changes to the model set in target and rotationTarget. One finger
 * drags target at a fixed depth in front of m_camera, a two-finger drag rotates rotationTarget or
 * asks picPlayer to step its texture, and pinches scale target while keeping the ratio between its
 * axes. The handlers share three flags: canSingleFinger, startSingFinger and isDrag. Because of
 * them, a one-finger drag only moves the model after a touch start, and never while a two-finger
 * touch is down. Every handler except On_PinchOut and the two-finger start and end handlers
 * returns early when UIScan_Ctrl.instance is null, and several read its scan type and lock button.
 */
using UnityEngine;

public class MoveTouch : MonoBehaviour 
{
	public Transform target;
	public Transform rotationTarget;
    public MyPicPlayer picPlayer;
    public Camera m_camera;
	
	
	// Touch Position
	private Vector3 initPosition=Vector3.zero;
	private Quaternion initRotation=Quaternion.identity;
	private Vector3 initLocalScale=Vector3.one;
	
	/// <summary>
	/// Offset from the touch's world point to target.position, captured on touch start and added
	/// back on every drag step so the model keeps its place under the finger instead of jumping to
	/// it; On_DragEnd2Fingers zeroes it.
	/// </summary>
	private Vector3 deltaPosition_for_move=Vector3.zero;
	
	
	/// <summary>
	/// Screen position of the previous two-finger drag step; each step measures its swipe from here
	/// and then replaces it.
	/// </summary>
	private Vector2 deltaPosition_for_rotate=Vector2.zero;
	/// <summary>
	/// Rotation of rotationTarget before the current two-finger step; it is restored before each
	/// Rotate call so every step starts from a known base.
	/// </summary>
	private Quaternion lastRotation_for_rotate=Quaternion.identity;

    /// <summary>
    /// Camera used for screen-to-world conversion in the drag handlers; while it is null, the touch
    /// point is taken as the world origin.
    /// </summary>
    public void setMoveTouchCam(Camera cam)
    {
        m_camera = cam;
    }

    void Start () 
	{
        
		
	}
	

	/// <summary>
	/// Handlers are added to static EasyTouch events, so OnDisable must remove exactly the same
	/// list; a handler left attached keeps firing after this component is disabled or destroyed.
	/// </summary>
	void OnEnable()
	{

       
        EasyTouch.On_TouchStart2Fingers += On_TouchStart2Fingers;
        EasyTouch.On_TouchUp2Fingers += On_Cancel2Fingers;
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_Drag += EasyTouch_On_Drag;
        EasyTouch.On_DragEnd += EasyTouch_On_DragEnd;
        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_DragStart2Fingers += On_DragStart2Fingers;
        EasyTouch.On_Drag2Fingers += On_Drag2Fingers;
        EasyTouch.On_DragEnd2Fingers += On_DragEnd2Fingers;
    
    
		EasyTouch.On_PinchIn += On_PinchIn;
        EasyTouch.On_PinchOut += On_PinchOut;
        EasyTouch.On_PinchEnd += On_PinchEnd;
        
	}
	
	void OnDisable()
	{
        EasyTouch.On_TouchStart2Fingers -= On_TouchStart2Fingers;
        EasyTouch.On_TouchUp2Fingers -= On_Cancel2Fingers;
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_Drag -= EasyTouch_On_Drag;
        EasyTouch.On_DragEnd -= EasyTouch_On_DragEnd;
        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_DragStart2Fingers -= On_DragStart2Fingers;
        EasyTouch.On_Drag2Fingers -= On_Drag2Fingers;
        EasyTouch.On_DragEnd2Fingers -= On_DragEnd2Fingers;
        
        EasyTouch.On_PinchIn -= On_PinchIn;
        EasyTouch.On_PinchOut -= On_PinchOut;
        EasyTouch.On_PinchEnd -= On_PinchEnd;
	}

    #region event functions

    /// <summary>
    /// A second finger blocks one-finger handling and ends any one-finger drag in progress, so
    /// target stops following the first finger during a two-finger gesture.
    /// </summary>
    void On_TouchStart2Fingers(Gesture gesture)
    {
        canSingleFinger = false;
        startSingFinger = false;
    }

    void On_Cancel2Fingers(Gesture gesture)
    {
        // Releasing the two-finger touch allows one-finger drags again; the next one
        // re-initialises through On_TouchStart.
        canSingleFinger = true;
    }
    bool canSingleFinger = true;

    /// <summary>
    /// Set once On_TouchStart has captured deltaPosition_for_move; one-finger drag steps move
    /// target only while it is true.
    /// </summary>
    bool startSingFinger=false;
    /// <summary>
    /// When a touch is released
    /// </summary>
    /// <param name="gesture"></param>
    public void On_TouchUp(Gesture gesture)
    {
        if (UIScan_Ctrl.instance == null)
            return;
        
        // This runs before the isDrag check, so in FullMovie every release resumes auto-rotation,
        // including the end of a drag.
        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.FullMovie)
        {
            UIScan_Ctrl.instance.beginAutoRotation();
        }
		
        // A release that ends a drag is not a tap; the code below handles taps only.
        if (isDrag == true)
        {
            return;
        }

        if (IPointerOverUI.Instance.IsPointerOverUIObject(gesture.position.x, gesture.position.y))
        {
            return;
        }
        if (UIScan_Ctrl.instance.inRecVcr)
        {
            return;
        }

        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.FullMovie)
        {
            // The first tap after the initial fullscreen opens only clears the flag and hides the
            // back button; later taps toggle the button.
            if (UIScan_Ctrl.instance.isOpenInitFullScreen)
            {
                UIScan_Ctrl.instance.isOpenInitFullScreen = false;
                UIScan_Ctrl.instance.mFullscreenBackBtn.gameObject.SetActive(false);
                return;
            }

            UIScan_Ctrl.instance.mFullscreenBackBtn.gameObject.SetActive(!UIScan_Ctrl.instance.mFullscreenBackBtn.gameObject.activeSelf); ;
        }
        else
        {
            if (UIScan_Ctrl.instance.IsShow)
            {
                // Outside FullMovie, a tap while the scan UI is shown clears the
                // initial-fullscreen flag on the first tap.
                if (UIScan_Ctrl.instance.isOpenInitFullScreen)
                {
                    UIScan_Ctrl.instance.isOpenInitFullScreen = false;
                    return;
                }
                if (Screen.orientation != ScreenOrientation.Portrait)
                    return;
            }
        }
    }
    /// <summary>
    /// When a touch starts
    /// </summary>
    /// <param name="gesture"></param>
    public void On_TouchStart(Gesture gesture)
	{
        if (UIScan_Ctrl.instance == null)
            return;
        
        // Every new touch stops auto-rotation and clears isDrag, so the release that follows
        // counts as a tap unless a drag event arrives in between.
        UIScan_Ctrl.instance.StopAutoRotation();
        isDrag = false;
        if (gesture.touchCount > 1)
        {
            return;
        }
        if(!canSingleFinger)
        {
            return;
        }
        startSingFinger = true;
        Vector3 cur_screen = Vector3.zero;
        // Depth at which the touch is projected: 20 units in front of the camera, or 3 for an
        // ImageTarget scan when IsSlarm is true. A touch at (100, 200) becomes
        // ScreenToWorldPoint(100, 200, 20).
        Vector3 offset = new Vector3(0, 0, 20f);
        if (UIScan_Ctrl.instance.IsSlarm() && UIScan_Ctrl.instance.mScanType==UIScan_Ctrl.ScanType.ImageTarget)
            offset = new Vector3(0, 0, 3f);

        if (m_camera != null)
        {
            cur_screen = m_camera.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, offset.z));
        }

        if (target == null) return;
        // Example: target at (0, 0, 20) and touch point at (1, 2, 20) give an offset of (-1, -2,
        // 0); the drag adds it back to each new touch point.
        deltaPosition_for_move = target.position - cur_screen;

        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.FullMovie)
        {
            if(UIScan_Ctrl.instance.mLock.gameObject.activeSelf)
            {
                return;
            }
            // The drag zeroes the touch point's y in FullMovie, so storing target's own y here
            // keeps the model's height: 0 + target.y. While the lock button shows, the return
            // above leaves the full offset in place.
            deltaPosition_for_move.y = target.position.y;
        }
    }
    bool isDrag = false;
    /// <summary>
    /// While a single finger drags
    /// </summary>
    /// <param name="gesture"></param>
    void EasyTouch_On_Drag(Gesture gesture)
    {
        if (UIScan_Ctrl.instance == null)
            return;
        
        // Set before any other check, so a drag with any number of fingers makes the following
        // release count as a drag.
        isDrag = true;
        if (gesture.touchCount > 1)
		{
			return;	
		}
        if (!canSingleFinger)
        {
            return;
        }
        // If the drag began without a usable touch start, for example after a two-finger touch was
        // lifted, this event only runs the touch-start setup, and the model moves from the next
        // event.
        if (!startSingFinger)
        {
            if (canSingleFinger && !startSingFinger)
            {
                On_TouchStart(gesture);
            }
            return;
        }
        if (target == null) return;
        Vector3 offset = new Vector3(0, 0, 20f);
        if (UIScan_Ctrl.instance.IsSlarm() && UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.ImageTarget)
            offset = new Vector3(0, 0, 3f);
        Vector3 cur_screen=Vector3.zero;
        if (m_camera != null)
        {
            cur_screen = m_camera.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, offset.z));
        }

        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.FullMovie)
        {
            if (UIScan_Ctrl.instance.mLock.gameObject.activeSelf)
            {
                return;
            }
            cur_screen.y = 0;
        }
        // New position is the touch point plus the offset captured at touch start.
        target.position = cur_screen + deltaPosition_for_move;
        Debug.Log("target  position: "+target.position);
    }
	
	/// <summary>
    /// End drag finger
    /// </summary>
    /// <param name="gesture"></param>
    void EasyTouch_On_DragEnd(Gesture gesture)
	{
		// One finger Touch
		if (gesture.touchCount > 1)
		{
			return;	
		}
        if (!canSingleFinger)
        {
            return;
        }
        if (!startSingFinger) 
        {
            return; 
        }
        // Clearing the flag means the next drag needs a fresh touch start, or the setup path in
        // the drag handler, before it moves anything.
        startSingFinger = false;
	}
    #endregion

    #region two finger texture

    void On_DragStart2Fingers(Gesture gesture)
    {
        // Takes the baseline for the first two-finger step; later steps update it themselves.
        deltaPosition_for_rotate = gesture.position;
        lastRotation_for_rotate = rotationTarget.rotation;
    }

    void On_Drag2Fingers(Gesture gesture)
    {
        if (UIScan_Ctrl.instance == null)
            return;
        
        isDrag = true;
        // For an ImageTarget scan of any product but slam, a two-finger drag only sets isDrag.
        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.ImageTarget && UIScan_Ctrl.instance.getProductType() != AppDefine.ELocalType.slam)
        {
            return;
        }
        Vector2 deltaSwipe = gesture.position - deltaPosition_for_rotate;
        Debug.Log(deltaSwipe);
        // The swipe is scaled by 0.3 and reduced to its larger axis. A move of (20, -5) px becomes
        // (6, -1.5) and then (6, 0). On a tie, x is dropped.
        deltaSwipe = new Vector2(deltaSwipe.x*0.3f, deltaSwipe.y*0.3f);
        if (Mathf.Abs(deltaSwipe.x) > Mathf.Abs(deltaSwipe.y))
        {
            deltaSwipe.y = 0;
        }
        else
        {
            deltaSwipe.x = 0;
        }
        // Restore the baseline, then rotate by this step's delta only; because the baseline moves
        // forward at the end, the steps add up.
        rotationTarget.rotation = lastRotation_for_rotate;
        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.FullMovie)
        {
            if (UIScan_Ctrl.instance.mLock.gameObject.activeSelf)
            {
                return;
            }
            if (UIScan_Ctrl.instance.getProductType() == AppDefine.ELocalType.slam)
            {
                // In FullMovie only vertical swipes rotate: about local z for slam products, about
                // world y otherwise.
                rotationTarget.Rotate(new Vector3(0, 0, deltaSwipe.y), Space.Self);
            }
            else
            {
                rotationTarget.Rotate(new Vector3(0, deltaSwipe.y, 0), Space.World);
            }
        }
        else
        {
            if (UIScan_Ctrl.instance.getProductType() == AppDefine.ELocalType.slam)
            {
                rotationTarget.Rotate(new Vector3(0, 0, deltaSwipe.x), Space.Self);
            }
            else if (picPlayer != null)
            {

                // With a picture player, a horizontal swipe steps its texture forward (positive x)
                // or back, unless pictures are auto-playing; nothing is rotated.
                if (deltaSwipe.x != 0 && !UIScan_Ctrl.instance.isAutoPlayingPic)
                {
                    picPlayer.TouchTurnTex(deltaSwipe.x > 0);
                }
            }
            else
            {
                // Free rotation: a vertical swipe turns about world x, a horizontal one about
                // world z, with the sign reversed.
                rotationTarget.Rotate(new Vector3(deltaSwipe.y, 0, -deltaSwipe.x), Space.World);
            }
        }
        deltaPosition_for_rotate = gesture.position;
        lastRotation_for_rotate = rotationTarget.rotation;
    }

    void On_DragEnd2Fingers(Gesture gesture)
    {
        deltaPosition_for_move = Vector3.zero;
    }
    #endregion
    #region Transform 01

    void On_PinchIn(Gesture gesture)
    {
        if (UIScan_Ctrl.instance == null)
            return;
        
        // With a picture player, pinches whose deltaPinch is under 3 are ignored.
        if(picPlayer!=null&&gesture.deltaPinch<3)
        {
            return;
        }
        float rate = 0.05f;
        if (UIScan_Ctrl.instance.IsSlarm() && UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.ImageTarget)
            rate = 0.008f;
        // Shrink step is frame time × pinch distance × rate. Example: 0.02 s × 10 × 0.05 = 0.01,
        // so scale (2, 4, 2) becomes (1.99, 3.98, 1.99); y and z shrink by |y/x| and |z/x| times
        // the step to keep their ratio.
        float deltaPinch = Time.deltaTime * gesture.deltaPinch * rate;
        Vector3 finalScale = target.localScale;
        // Floor: if x would drop below 0.01, x is set to 0.01 and y and z are set to the same
        // ratios of it, e.g. (0.012, 0.024, 0.012) becomes (0.01, 0.02, 0.01).
        if (finalScale.x - deltaPinch < 0.01f)
        {

            deltaPinch = 0.01f;
            float scaley = Mathf.Abs(finalScale.y / finalScale.x) * deltaPinch;
            float scalez = Mathf.Abs(finalScale.z / finalScale.x) * deltaPinch;
            target.localScale = new Vector3(deltaPinch, scaley, scalez);


        }
        else
        {
            float scaley = Mathf.Abs(finalScale.y / finalScale.x) * deltaPinch;
            float scalez = Mathf.Abs(finalScale.z / finalScale.x) * deltaPinch;
            target.localScale = new Vector3(finalScale.x - deltaPinch, finalScale.y - scaley, finalScale.z - scalez);
        }
    }

    void On_PinchOut(Gesture gesture)
    {
        if (picPlayer != null && gesture.deltaPinch < 3)
        {
            return;
        }


        // Growth uses a fixed rate of 0.1, with the same proportional y and z rule as shrinking.
        float deltaPinch = Time.deltaTime * gesture.deltaPinch * 0.1f;
        Vector3 finalScale = target.localScale;
        // Ceiling: past 1e8, x is set to 1e8 and y and z to the matching ratios.
        if (finalScale.x + deltaPinch > 100000000)
        {
            deltaPinch = 100000000;
            float scaley = Mathf.Abs(finalScale.y / finalScale.x) * deltaPinch;
            float scalez = Mathf.Abs(finalScale.z / finalScale.x) * deltaPinch;
            target.localScale = new Vector3(deltaPinch, scaley, scalez);
        }
        else
        {
            float scaley = Mathf.Abs(finalScale.y / finalScale.x) * deltaPinch;
            float scalez = Mathf.Abs(finalScale.z / finalScale.x) * deltaPinch;
            target.localScale = new Vector3(finalScale.x + deltaPinch, finalScale.y + scaley, finalScale.z + scalez);
        }
    }

    void On_PinchEnd(Gesture gesture)
    {
    }
    #endregion
}
