/*
 * Publishes scanCam through the static s_scanCam while enabled and clears it on destroy, not on
 * disable.
 */
using UnityEngine;

public class ScanUICam : MonoBehaviour
{
    public Camera scanCam;
    public static Camera s_scanCam = null;

    // Use this for initialization
    void OnEnable()
    {
        s_scanCam = scanCam;
    }

    void OnDisable()
    {

    }

    void OnDestroy()
    {
        s_scanCam = null;
    }
}
