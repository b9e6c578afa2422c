/*
 * Exposes banner, video and spot ad calls through a static instance that Awake sets to the most
 * recently awakened component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ADMgr : MonoBehaviour
{
    public static ADMgr instance = null;
    void Awake()
    {
        instance = this;
    }
    public void ShowBannerAd(bool val)
    {

    }

    public void ShowVideoAd()
    {
       
    }
    public void ShowSpotAd(bool val)
    {
      
    }
}
