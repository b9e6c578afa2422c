/*
 * Tests whether a screen point falls on a UI element by raycasting a synthetic pointer event
 * through the current EventSystem. The shared instance is created once when the class is first
 * used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IPointerOverUI
{
    static IPointerOverUI instance = new IPointerOverUI();
    public static IPointerOverUI Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Raycasts against one canvas only, through the GraphicRaycaster that must sit on that
    /// canvas's own GameObject.
    /// </summary>
    public bool IsPointerOverUIObject(Canvas canvas,Vector2 screenPosition)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = screenPosition;
        GraphicRaycaster uiRaycaster  = canvas.gameObject.GetComponent<GraphicRaycaster>();

        List<RaycastResult> results = new List<RaycastResult>();
        uiRaycaster.Raycast(eventDataCurrentPosition, results);

        return results.Count > 0;
    }

    public bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        // Uses the current mouse position; its z part is dropped.
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> results = new List<RaycastResult>();
        // RaycastAll asks every raycaster registered with the EventSystem, so hits on any canvas
        // count.
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        return results.Count > 0;
    }

    public bool IsPointerOverUIObject(float x,float y)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(x, y);

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        // A single hit on the object named touchPanel counts as not over UI, but touchPanel
        // together with any other hit returns true.
        if (results.Count > 0)
        {
            if (results.Count == 1)
            {
                if (results[0].gameObject.name == "touchPanel")
                {
                    //只有一个结果，且是遥控器,  返回false
                    return false;
                }
            }
            return true;
        }
        return false;
    }
}
