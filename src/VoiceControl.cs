/*
 * Holds one AudioSource per sound type and plays the one that matches a VoiceType. Awake stores
 * this object in the static instance field, so the most recently woken instance is the one callers
 * reach.
 */
using UnityEngine;

/// <summary>
/// 播放不同的声音 
/// </summary>
public class VoiceControl : MonoBehaviour {
    public static VoiceControl instance;// 单例对象
    public AudioSource asTakeCam;// 拍照的声音
    public AudioSource asDownLoad;//下载完成的声音
    public AudioSource asScan;//扫描完成的声音
    public AudioSource asShibie;//识别声音
    public AudioSource asPt;//ui点击声音
    public AudioSource asVip;//VIP提示声音

    void Awake()
    {
        instance = this;
    }

    public void PlayVoice(VoiceType voicetype)
    {
        switch (voicetype)
        {
            case VoiceType.takecam:
                asTakeCam.Play();
                break;
            case VoiceType.download:
                asDownLoad.Play();
                break;
            case VoiceType.scan:
                asScan.Play();
                break;
            case VoiceType.shibie:
                asShibie.Play();
                break;
            case VoiceType.pt:
                asPt.Play();
                break;
            case VoiceType.vip:
                asVip.Play();
                break;
            // Values not listed here play nothing.
            default:
                break;
        }
    }
}
