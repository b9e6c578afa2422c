/*
 * A video player that plays a file through an AVPro MediaPlayer inside an instantiated
 * "ChromaVideoCamera" prefab. setVideoPath stores the path and play opens it; the first-frame
 * event then sets videoFactor from the video's shape and calls show. OnTrack flips the "player"
 * child vertically by tracking state, and unload destroys the prefab instance.
 */
using System;
using RenderHeads.Media.AVProVideo;

public class MyChromaVideoPlayer : MyVideoPlayer
{
    private UnityEngine.GameObject chromaCameraGo;
    private RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer;
    string chromaVideoPath = string.Empty;
    public override void Awake()
    {
        // Awake creates the prefab instance and registers the event listener once; it needs the
        // prefab in Resources and a MediaPlayer among its children.
        chromaCameraGo = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("ChromaVideoCamera")) as UnityEngine.GameObject;
        mediaPlayer = chromaCameraGo.GetComponentInChildren< RenderHeads.Media.AVProVideo.MediaPlayer>();
        setParent = GetComponent<SetParent>();
        mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
        mPlayerTrans = transform.Find("player");
    }

    /// <summary>
    /// Must be called before play, which ignores its ProductInfo argument and opens only this
    /// stored path.
    /// </summary>
    public override void setVideoPath(string videoPath)
    {
        chromaVideoPath = videoPath;
    }

    public override void play(GameConfigInfo.ProductInfo videoInfo)
    {
        
        UnityEngine.Debug.Log("play MyChromaVideoPlayer:" + chromaVideoPath);
        // The final true starts playback as soon as the file opens.
        mediaPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, chromaVideoPath, true);
    }

    private void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        UnityEngine.Debug.Log("OnMediaPlayerEvent " + et + ";" + errorCode);
        switch (et)
        {
            case MediaPlayerEvent.EventType.FirstFrameReady:
                // videoFactor is height over width: 1920 × 1080 gives 0.5625. A zero size falls
                // back to 1.7 rather than dividing by zero.
                if (mp.Info.GetVideoHeight() == 0 || mp.Info.GetVideoWidth() == 0)
                {
                    videoFactor = 1.7f;
                }
                else
                {
                    videoFactor = (float)mp.Info.GetVideoHeight() / (float)mp.Info.GetVideoWidth();
                }

                UnityEngine.Debug.LogFormat("OnMediaPlayerEventscale:{0},{1},{2}", videoFactor, mp.Info.GetVideoHeight(),mp.Info.GetVideoWidth());
                show();
                break;
        }
    }

    public override void OnTrack(bool istrack)
    {
        base.OnTrack(istrack);
        UnityEngine.Vector3 playerScale = mPlayerTrans.localScale;
        // Tracked content gets y scale 1, untracked content -1; x and z are kept.
        if (istrack == true)
        {
            playerScale.y = 1;
        }
        else
        {
            playerScale.y = -1;
        }
        mPlayerTrans.localScale = playerScale;
    }

    public override void unload()
    {
        // Base unload runs first, then the prefab instance is destroyed and the loading UI hidden.
        base.unload();
        if (chromaCameraGo != null)
        {
            UnityEngine.Object.Destroy(chromaCameraGo);
        }
        GameManager.Instance.UIMgr.HideUI(UIFlag.UI_Loading);
    }

}
