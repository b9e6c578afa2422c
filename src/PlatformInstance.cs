/*
 * Forwards gallery, phone, clipboard and ad requests to methods on the Android player activity,
 * calling each one by name through the Unity Java bridge. Every wrapper that calls Java goes
 * through getUnityActivity, which looks up the activity once and caches it in unityAct.
 */
using System;
using UnityEngine;

public class PlatformInstance
{
    private static AndroidJavaObject unityAct = null;

    /// <summary>
    /// Lazy lookup: the first call reads the static currentActivity field of the UnityPlayer class
    /// and stores it, and later calls return the stored object.
    /// </summary>
    public static AndroidJavaObject getUnityActivity()
    {
        if (unityAct == null)
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            unityAct = cls.GetStatic<AndroidJavaObject>("currentActivity");
        }
        return unityAct;
    }

    public static void SaveImageToGallery(String path)
    {
        PlatformInstance.getUnityActivity().Call("SaveImageToGallery", path);
    }

    public static void SaveVideoToGallery(String path)
    {
    }

    public static void OpenGallery()
    {
        PlatformInstance.getUnityActivity().Call("OpenGallery");
    }

    public static void callPhone(string phoneNum)
    {
        PlatformInstance.getUnityActivity().Call("callPhone", phoneNum);
    }

    public static void showSpotAd(bool val)
    {
        // The flag selects between two Java methods: true calls showSpotAd and false calls
        // hideSpotAd.
        if (val)
            PlatformInstance.getUnityActivity().Call("showSpotAd");
        else
            PlatformInstance.getUnityActivity().Call("hideSpotAd");
    }



    public static void showVideoAd()
    {
        PlatformInstance.getUnityActivity().Call("showVideoAd");
    }

    public static void CopyToClipboard(string txt)
    {
        PlatformInstance.getUnityActivity().Call("CopyToClipboard", txt);
    }

 
  

    public static void showBannerAd(bool val)
    {
        if (val)
        {
            Debug.Log("showBannerAd true1");
            PlatformInstance.getUnityActivity().Call("showBannerAd");
            Debug.Log("showBannerAd true2");
        }
        else
            PlatformInstance.getUnityActivity().Call("hideBannerAd");
    }

    public static void IosPay(int type)
    {
    }
}
