// Stand-in for AVPro Video (RenderHeads.Media.AVProVideo: MediaPlayer, MediaPlayerEvent, ErrorCode, and the
// Demos.FrameExtract the scripts use). Plain stand-in: no real decoding. A frame after OpenVideoFromFile the player
// raises MetaDataReady, ReadyToPlay, Started (when auto-playing) and FirstFrameReady for an existing file or a URL,
// Error/LoadFailed otherwise; Info reports a 0x0 video (size unknown without decoding). FrameExtract hands out
// NumFrames blank frames, one a frame, with progress and the JPG bytes of each.
// Host-facing: MediaPlayer.HostFinishPlaying() raises FinishedPlaying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None = 0, LoadFailed = 100, DecodeFailed = 200 }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error }
    }

    public interface IMediaInfo
    {
        int GetVideoWidth();
        int GetVideoHeight();
    }

    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPeristentDataFolder }

        class NoVideoInfo : IMediaInfo
        {
            public int GetVideoWidth() => 0;
            public int GetVideoHeight() => 0;
        }

        public bool m_Loop;
        public string m_VideoPath;
        public FileLocation m_VideoLocation;
        MediaPlayerEvent events;
        int openFrame = -1;
        bool autoPlay;

        public MediaPlayerEvent Events => events ??= new MediaPlayerEvent();
        public IMediaInfo Info { get; } = new NoVideoInfo();

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoLocation = location;
            m_VideoPath = path;
            this.autoPlay = autoPlay;
            openFrame = Time.frameCount;
            return true;
        }

        string FullPath() => m_VideoLocation switch
        {
            FileLocation.RelativeToProjectFolder => Path.Combine(Application.dataPath, "..", m_VideoPath),
            FileLocation.RelativeToStreamingAssetsFolder => Path.Combine(Application.streamingAssetsPath, m_VideoPath),
            FileLocation.RelativeToDataFolder => Path.Combine(Application.dataPath, m_VideoPath),
            FileLocation.RelativeToPeristentDataFolder => Path.Combine(Application.persistentDataPath, m_VideoPath),
            _ => m_VideoPath,
        };

        void Update()
        {
            if (openFrame < 0 || openFrame >= Time.frameCount) return;
            openFrame = -1;
            string p = FullPath() ?? "";
            if (!p.Contains("://") && !File.Exists(p)) { Raise(MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed); return; }
            Raise(MediaPlayerEvent.EventType.MetaDataReady);
            Raise(MediaPlayerEvent.EventType.ReadyToPlay);
            if (autoPlay) Raise(MediaPlayerEvent.EventType.Started);
            Raise(MediaPlayerEvent.EventType.FirstFrameReady);
        }

        void Raise(MediaPlayerEvent.EventType t, ErrorCode e = ErrorCode.None) => events?.Invoke(this, t, e);

        public void HostFinishPlaying() => Raise(MediaPlayerEvent.EventType.FinishedPlaying);
    }
}

namespace RenderHeads.Media.AVProVideo.Demos
{
    public class FrameExtract : MonoBehaviour
    {
        const int FrameWidth = 128, FrameHeight = 72;
        static FrameExtract instance;

        // Made on first use when the scene holds none.
        public static FrameExtract _Instance
        {
            get
            {
                if (instance == null) instance = new GameObject("FrameExtract").AddComponent<FrameExtract>();
                return instance;
            }
        }

        public int NumFrames = 8;

        void Awake() => instance = this;

        // finished(frames, width, height); progress(0..1) after each frame; save(JPG bytes, index) when given.
        // timeMs is kept for the caller's signature; blank frames do not depend on it.
        public void StartExtract(Action<List<Texture2D>, int, int> finished, Action<float> progress, string videoPath, int timeMs, Action<byte[], int> save)
        {
            StopAllCoroutines();
            StartCoroutine(Extract(finished, progress, save));
        }

        public void Stop() => StopAllCoroutines();

        IEnumerator Extract(Action<List<Texture2D>, int, int> finished, Action<float> progress, Action<byte[], int> save)
        {
            var frames = new List<Texture2D>();
            for (int i = 0; i < NumFrames; i++)
            {
                yield return null;
                var tex = new Texture2D(FrameWidth, FrameHeight, TextureFormat.RGB24, false);
                frames.Add(tex);
                save?.Invoke(tex.EncodeToJPG(), i);
                progress?.Invoke((i + 1) / (float)NumFrames);
            }
            finished?.Invoke(frames, FrameWidth, FrameHeight);
        }
    }
}
