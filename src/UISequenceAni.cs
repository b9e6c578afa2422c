/*
 * Cycles img through sprList, advancing once more than 0.03 s have built up; leftover time is
 * dropped, so at 60 fps it steps every second frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISequenceAni : MonoBehaviour
{
    public Image img;
    public Sprite[] sprList;

    int index;
    float lastTime;

    void Update()
    {
        lastTime += Time.deltaTime;
        if (lastTime > 0.03f)
        {
            lastTime = 0f;
        }
        else
        {
            return;
        }

        img.sprite = sprList[index];
        index++;
        if (index >= sprList.Length)
        {
            index = 0;
        }
    }
}
