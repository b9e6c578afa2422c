/*
 * Shows go only while the toggle is off, reading toggle.isOn rather than the passed value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toggle2 : MonoBehaviour
{
    public Toggle toggle;
    public GameObject go;

    public void OnToggleVal(bool isOn)
    {
        go.SetActive(!toggle.isOn);
    }
}
