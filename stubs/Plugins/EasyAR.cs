// Stand-in for the EasyAR SDK (namespace EasyAR): ARBuilder, Engine, camera devices, image tracker and targets,
// scene tracker and scene target, AR camera, video recorder, video player. Plain stand-in: no real camera, tracking,
// recording or video. ARBuilder.EasyBuild collects the behaviours of the scene as EasyAR does.
// Host-facing calls:
//   target.HostFound() / target.HostLost()  (any ImageTargetBehaviour or ARSceneBehaviour; raises TargetFound/TargetLost)
//   arCamera.HostTextMessage(text)          (raises ARCameraBaseBehaviour.TextMessage, e.g. a scanned QR text)
//   recorder.HostFinishRecord()             (reports FinishRecord; on Android/iOS it comes by itself a frame after
//                                            StopRecording, as the editor gets none from the real SDK)
//   ImageTrackerBaseBehaviour.Targets, ARBuilder.Instance lists and states (IsOpen, IsCapturing, IsRecording...)
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EasyAR
{
    public enum StorageType { App = 0, Assets = 1, Absolute = 2 }

    public static class Engine
    {
        public static bool Paused { get; private set; }
        public static void Pause() => Paused = true;
        public static void Resume() => Paused = false;
        public static void OnApplicationQuit() { }
    }

    public class ARBuilder
    {
        static ARBuilder instance;
        public static ARBuilder Instance => instance ??= new ARBuilder();

        public readonly List<CameraDeviceBehaviour> CameraDeviceBehaviours = new List<CameraDeviceBehaviour>();
        public readonly List<ImageTrackerBehaviour> ImageTrackerBehaviours = new List<ImageTrackerBehaviour>();
        public readonly List<ARCameraBehaviour> ARCameraBehaviours = new List<ARCameraBehaviour>();
        public VideoRecorderBehaviour RecorderBehaviour { get; private set; }
        public string Key { get; private set; }
        public bool RenderCamera { get; private set; }

        public bool InitializeEasyAR(string key)
        {
            Key = key;
            return true;
        }

        // Collects the scene's behaviours; fails without a camera device.
        public bool EasyBuild()
        {
            Fill(CameraDeviceBehaviours);
            Fill(ImageTrackerBehaviours);
            Fill(ARCameraBehaviours);
            RecorderBehaviour = UnityEngine.Object.FindObjectOfType<VideoRecorderBehaviour>();
            return CameraDeviceBehaviours.Count > 0;
        }

        static void Fill<T>(List<T> list) where T : UnityEngine.Object
        {
            list.Clear();
            list.AddRange(UnityEngine.Object.FindObjectsOfType<T>());
        }

        // Opens the cameras and starts the trackers.
        public void Start()
        {
            foreach (var c in CameraDeviceBehaviours) { c.OpenAndStart(); c.StartCapture(); }
            foreach (var t in ImageTrackerBehaviours) t.StartTrack();
        }

        public void SetRenderCamera(bool on) => RenderCamera = on;
    }

    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        public enum DeviceType { Default = 0, Back = 1, Front = 2 }
        public DeviceType CameraDeviceType = DeviceType.Default;
        public bool IsOpen { get; private set; }
        public bool IsCapturing { get; private set; }

        public void OpenAndStart() => IsOpen = true;
        public void Close() { IsCapturing = false; IsOpen = false; }
        public void StartCapture() { if (IsOpen) IsCapturing = true; }
        public void StopCapture() => IsCapturing = false;
    }

    public class CameraDeviceBehaviour : CameraDeviceBaseBehaviour { }

    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        public event Action<ARCameraBaseBehaviour, string> TextMessage;
        public void HostTextMessage(string text) => TextMessage?.Invoke(this, text);
    }

    public class ARCameraBehaviour : ARCameraBaseBehaviour { }

    public class Target
    {
        static int lastId;
        public int Id { get; } = ++lastId;
        public string Name { get; internal set; }
    }

    public class TargetAbstractBehaviour : MonoBehaviour
    {
        readonly Target target = new Target();
        public event Action<TargetAbstractBehaviour> TargetFound, TargetLost;
        public bool Tracked { get; private set; }

        public Target Target
        {
            get { target.Name = TargetName; return target; }
        }

        protected virtual string TargetName => gameObject.name;
        protected virtual void Awake() { }

        public void HostFound()
        {
            if (Tracked) return;
            Tracked = true;
            TargetFound?.Invoke(this);
        }

        public void HostLost()
        {
            if (!Tracked) return;
            Tracked = false;
            TargetLost?.Invoke(this);
        }
    }

    public class ImageTrackerBaseBehaviour : MonoBehaviour
    {
        public readonly List<ImageTargetBaseBehaviour> Targets = new List<ImageTargetBaseBehaviour>();
        public bool Tracking { get; private set; }
        public void StartTrack() => Tracking = true;
        public void StopTrack() => Tracking = false;
    }

    public class ImageTrackerBehaviour : ImageTrackerBaseBehaviour { }

    // Loading a bound target is reported in its next Update (status false for a missing absolute file).
    public class ImageTargetBaseBehaviour : TargetAbstractBehaviour
    {
        public string Path;
        public string Name;
        public Vector2 Size;
        public StorageType Storage = StorageType.App;
        public ImageTrackerBaseBehaviour Tracker { get; private set; }
        public event Action<ImageTargetBaseBehaviour, ImageTrackerBaseBehaviour, bool> TargetLoad, TargetUnload;
        bool loadPending;

        protected override string TargetName => Name;

        public bool Bind(ImageTrackerBaseBehaviour tracker)
        {
            Unbind();
            Tracker = tracker;
            tracker.Targets.Add(this);
            loadPending = true;
            return true;
        }

        void Unbind()
        {
            if (Tracker == null) return;
            var t = Tracker;
            t.Targets.Remove(this);
            Tracker = null;
            TargetUnload?.Invoke(this, t, true);
        }

        protected virtual void Update()
        {
            if (!loadPending || Tracker == null) return;
            loadPending = false;
            TargetLoad?.Invoke(this, Tracker, Storage != StorageType.Absolute || File.Exists(Path));
        }

        protected virtual void OnDestroy() => Unbind();
    }

    public class ImageTargetBehaviour : ImageTargetBaseBehaviour { }

    public class ARSceneBehaviour : TargetAbstractBehaviour { }

    public class ARSceneTrackerBehaviour : MonoBehaviour
    {
        public CameraDeviceBaseBehaviour CameraDevice { get; private set; }
        public bool Tracking { get; private set; }
        public void Bind(CameraDeviceBaseBehaviour cameraDevice) => CameraDevice = cameraDevice;
        public void StartTrack() => Tracking = true;
    }

    public class RecorderBaseBehaviour : MonoBehaviour
    {
        public enum RecorderProfile { VideoHD, QVGA480_480_P_Mid, VGA640_480_P_Low }
        public enum Status { Started, Stopped, AlreadyStarted, FinishRecord, FailToRecord, FailToSave }

        public event Action<RecorderBaseBehaviour, Status, string> StatusUpdate;
        public RecorderProfile Profile = RecorderProfile.VideoHD;
        public string OutputFile;
        public bool IsRecording { get; private set; }
        public int FramesRecorded { get; private set; }
        int finishFrame = -1;

        void Report(Status s, string msg) => StatusUpdate?.Invoke(this, s, msg);

        public void StartRecording()
        {
            if (IsRecording) { Report(Status.AlreadyStarted, "already recording"); return; }
            if (string.IsNullOrEmpty(OutputFile)) { Report(Status.FailToRecord, "no output file"); return; }
            IsRecording = true;
            FramesRecorded = 0;
            Report(Status.Started, OutputFile);
        }

        public void RecordFrame(RenderTexture src)
        {
            // This stub only counts frames and takes nothing from src. The SDK's recorder encodes
            // the frames into the video it saves.
            if (IsRecording) FramesRecorded++;
        }

        // Writes a small placeholder file at OutputFile.
        public void StopRecording()
        {
            if (!IsRecording) return;
            IsRecording = false;
            try
            {
                string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(OutputFile));
                Directory.CreateDirectory(dir);
                File.WriteAllText(OutputFile, "stand-in recording: " + FramesRecorded + " frames, " + Profile);
            }
            catch (Exception e)
            {
                Report(Status.FailToSave, e.Message);
                return;
            }
            Report(Status.Stopped, OutputFile);
            if (Application.isMobilePlatform) finishFrame = Time.frameCount;
        }

        public void HostFinishRecord()
        {
            finishFrame = -1;
            Report(Status.FinishRecord, OutputFile);
        }

        protected void Update()
        {
            if (finishFrame >= 0 && finishFrame < Time.frameCount) HostFinishRecord();
        }
    }

    public class VideoRecorderBehaviour : RecorderBaseBehaviour { }

    // Open reports VideoReadyEvent a frame later for an existing file or a URL; Width/Height are 0 (no decoding).
    public class VideoPlayerBaseBehaviour : MonoBehaviour
    {
        public enum VideoType { Normal, TransparentSideBySide, TransparentTopAndBottom }
        public string Path;
        public VideoType Type = VideoType.Normal;
        public float Volume = 1;
        public bool IsPlaying { get; private set; }
        public event EventHandler VideoReadyEvent;
        int openFrame = -1;

        public void Open() { openFrame = Time.frameCount; IsPlaying = false; }
        public void Play() => IsPlaying = true;
        public int Width() => 0;
        public int Height() => 0;

        protected void Update()
        {
            if (openFrame < 0 || openFrame >= Time.frameCount) return;
            openFrame = -1;
            if (Path != null && (Path.Contains("://") || File.Exists(Path))) VideoReadyEvent?.Invoke(this, EventArgs.Empty);
            else Debug.LogWarning("VideoPlayerBehaviour: cannot open " + Path);
        }
    }

    public class VideoPlayerBehaviour : VideoPlayerBaseBehaviour { }
}
