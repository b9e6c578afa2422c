/*
 * Runs a countdown, one step per second, before calling a caller's action. It also computes a
 * square screen rectangle from two markers into the static targetRect. Begin arms TimeCount, and
 * once the counter drops below zero TimeCount fires the action and Hide cancels the repeat.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoTargetPanel : MonoBehaviour
{

    public Camera mUICam;
    public GameObject obj1;
    public GameObject obj2;
    public GameObject obj3;
    public GameObject obj4;

    public GameObject objTip;
    public Text txtTip1;
    public Text txtTip2;

    public static float beginY;
    public static float endY;

    void Awake()
    {
        Vector3 screenPos1 = mUICam.WorldToScreenPoint(obj1.transform.position);
        Vector3 screenPos3 = mUICam.WorldToScreenPoint(obj3.transform.position);
        targetRect.x = screenPos1.x;
        // Screen y is flipped from the bottom origin and offset by 65, and the side of the square
        // is the horizontal gap between the markers. For example, obj1 at screen (100, 800) and
        // obj3 at x 400 on a 1920-high screen give x 100, y 1185 and a 300 by 300 rect.
        targetRect.y = Screen.height - screenPos1.y + 65;
        targetRect.width = screenPos3.x - screenPos1.x;
        targetRect.height = targetRect.width;
    }

    System.Action ac;
    int index = 0;

    /// <summary>
    /// 开始调用
    /// </summary>
    public void Begin(System.Action dl)
    {
        ac = dl;

        gameObject.SetActive(true);
        objTip.gameObject.SetActive(true);
        txtTip1.gameObject.SetActive(true);
        index = 3;
        txtTip2.text = string.Empty;
        InvokeRepeating("TimeCount", 1, 1);
    }

    void TimeCount()
    {
        txtTip1.gameObject.SetActive(false);
        // The first tick comes one second after Begin. Ticks show 3, 2, 1 and 0, and the fourth
        // tick leaves index at -1, so the action runs four seconds after Begin.
        txtTip2.text = index + "";
        index--;
        if (index < 0)
        {
            if (ac != null)
                ac();
            Hide();
        }
    }

    public void Hide()
    {
        CancelInvoke();
        gameObject.SetActive(false);
    }

    Vector3 test = Vector3.zero;

    public static Rect targetRect = new Rect();
}
