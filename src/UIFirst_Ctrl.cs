/*
 * Intro window. On show it starts a coroutine that steps the text through three lines six seconds
 * apart, and it instantiates the firstVideo prefab from Resources. On hide it destroys the video
 * and its own GameObject, so each show builds a fresh window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIFirst_Ctrl : UIWindowBase
{
    public override UIFlag UIID
    {
        get { return UIFlag.UI_First; }
    }

    public Text text;
    int curIndex = 0;
    string[] strs = new string[3] { "改变生活和沟通的科技", "让生活中静态事物融入动态生活", "真实环境的 “无缝” 融合" };
    float distTime=6f;
    GameObject video;
    public override void OnShowWnd()
    {
        base.OnShowWnd();
        StartCoroutine(updateText());
        GameObject prefab = Resources.Load<GameObject>("firstVideo");
       video =  Instantiate(prefab);
    }

    public override void OnHideWnd()
    {
        base.OnHideWnd();
        Destroy(video);
        Destroy(gameObject);
    }

    public IEnumerator updateText()
    {
         // Shows strs[0], then strs[1] after distTime and strs[2] after another distTime, and
         // stops on the last line with curIndex at 3.
         text.text = strs[curIndex];  
         curIndex++;
        yield return new WaitForSeconds(distTime);
         text.text = strs[curIndex];
         curIndex++;
          yield return new WaitForSeconds(distTime);
         text.text = strs[curIndex];
         curIndex++;
    }
    
    public void OnClickScan()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Scan);
    }

    public void OnClickFind()
    {
        GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find);
    }
}
