using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 水印 shown while recording, and the plain colour backdrop behind green-screen content.
/// </summary>
public class UIShuiYin : MonoBehaviour
{
    public static UIShuiYin instance;

    public GameObject shuiYin;
    public Image colorPanel;

    void Awake()
    {
        instance = this;
        show(false);
        showColorPanel(false, Color.white);
    }

    public void show(bool flag)
    {
        shuiYin.SetActive(flag);
    }

    public void showColorPanel(bool flag, Color c)
    {
        colorPanel.color = c;
        colorPanel.gameObject.SetActive(flag);
    }
}
