/*
 * Entry in the search result list: InitItem shows the item when a product info is given and hides
 * it when the info is null.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_SearchItem : MonoBehaviour {
    public RawImage m_RawBg;
    public Text m_TextName;
       //过滤icon

    public Image m_ImgFilter;

    public UI_SearchItem()
    {
    }

    public void InitItem(GameConfigInfo.ProductInfo info)
    {
        //对该item进行初始化并且显示
        this.gameObject.SetActive(info != null);
    }

    public void Hide()
    {
        //释放资源
        ReleaseItem();
    }


    private void ReleaseItem()
    {
    }
}
