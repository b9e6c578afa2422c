/*
 * Deactivates its GameObject hideTime seconds after every enable; disabling before then cancels
 * the pending hide.
 */
using UnityEngine;

public class DelayHide : MonoBehaviour {

    public float hideTime = 5;

    void OnEnable()
    {
        Invoke("Hide", hideTime);
    }
    void OnDisable()
    {
        CancelInvoke();
    }
    void Hide()
    {
        gameObject.SetActive(false);
    }
}
