/*
 * Deactivates its game object showTime seconds after each enable.
 */
using UnityEngine;

public class AutoHide : MonoBehaviour {
    public float showTime = 1f;

    void OnEnable()
    {
        Invoke("onHide", showTime);
    }

    void onHide()
    {
        gameObject.SetActive(false);
    }
}
