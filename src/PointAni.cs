/*
 * Animates a loading label by cycling one, two and three trailing dots every half second, starting
 * at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointAni : MonoBehaviour
{
    public Text txt;

    // Use this for initialization
    void Start()
    {
        InvokeRepeating("setTxt", 0, 0.5f);

        txt.alignment = TextAnchor.MiddleLeft;
    }

    int index = 0;

    void setTxt()
    {
        if (index == 0)
        {
            txt.text = "数据更新中.";
        }
        if (index == 1)
        {
            txt.text = "数据更新中..";
        }

        if (index == 2)
        {
            txt.text = "数据更新中...";
        }
        // Because of the post-increment, index reaches 3 on a tick that changes no text, so the
        // three dots hold for a full second before the cycle restarts at 0.
        if (index++ > 2)
            index = 0;
    }
}
