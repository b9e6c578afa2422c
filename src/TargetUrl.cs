/*
 * Opens url through Application.OpenURL when this object's collider gets a mouse release.
 */
using UnityEngine;

public class TargetUrl : MonoBehaviour
{
    public string url;

    void OnMouseUp()
    {
        if (url != string.Empty)
        {
            Application.OpenURL(url);
        }
    }
}
