// Stand-in for EasyTouch (global EasyTouch and Gesture): the static gesture events the scripts subscribe to.
// Plain stand-in: no touch screen, the host raises the gestures. Host-facing: EasyTouch.HostRaise(EvtType, Gesture).
using UnityEngine;

/// <summary>
/// This stub's Gesture holds only position, touchCount and deltaPinch. EasyTouch's Gesture carries
/// many more fields.
/// </summary>
public class Gesture
{
    public Vector2 position;
    public int touchCount = 1;
    public float deltaPinch;
}

public class EasyTouch : MonoBehaviour
{
    public delegate void GestureHandler(Gesture gesture);
    public enum EvtType { On_TouchStart, On_TouchUp, On_Drag, On_DragEnd, On_TouchStart2Fingers, On_TouchUp2Fingers, On_DragStart2Fingers, On_Drag2Fingers, On_DragEnd2Fingers, On_PinchIn, On_PinchOut, On_PinchEnd }

    public static event GestureHandler On_TouchStart, On_TouchUp, On_Drag, On_DragEnd, On_TouchStart2Fingers, On_TouchUp2Fingers,
        On_DragStart2Fingers, On_Drag2Fingers, On_DragEnd2Fingers, On_PinchIn, On_PinchOut, On_PinchEnd;

    public static void HostRaise(EvtType evt, Gesture gesture)
    {
        GestureHandler h = evt switch
        {
            EvtType.On_TouchStart => On_TouchStart,
            EvtType.On_TouchUp => On_TouchUp,
            EvtType.On_Drag => On_Drag,
            EvtType.On_DragEnd => On_DragEnd,
            EvtType.On_TouchStart2Fingers => On_TouchStart2Fingers,
            EvtType.On_TouchUp2Fingers => On_TouchUp2Fingers,
            EvtType.On_DragStart2Fingers => On_DragStart2Fingers,
            EvtType.On_Drag2Fingers => On_Drag2Fingers,
            EvtType.On_DragEnd2Fingers => On_DragEnd2Fingers,
            EvtType.On_PinchIn => On_PinchIn,
            EvtType.On_PinchOut => On_PinchOut,
            _ => On_PinchEnd,
        };
        h?.Invoke(gesture);
    }
}
