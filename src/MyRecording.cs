/*
 * Wraps the EasyAR recorder: StartRecord sets a timestamped output file and starts recording, and
 * status events subscribed in Start decide what follows. When a recording finishes, the callback
 * passed to StartRecord gets the output path once, or the share UI opens if none was given; on iOS
 * the video is also saved to the gallery. In the Windows editor StopRecord calls the callback
 * directly.
 */
using UnityEngine;
using EasyAR;
using System;
using System.IO;

public class MyRecording : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it stays null until this component has started.
    /// </summary>
    public static MyRecording instance;

    private bool isRecording = false;

    void Start()
    {
        instance = this;
        if (ARBuilder.Instance.RecorderBehaviour)
        {
            Debug.Log("init RecorderBehaviour");
            ARBuilder.Instance.RecorderBehaviour.StatusUpdate += OnRecorderUpdate;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            // Makes sure the Android camera folder exists before any recording.
            DirectoryInfo dir = new DirectoryInfo("/sdcard/DCIM/Camera/");
            if (!dir.Exists)
            {
                Directory.CreateDirectory("/sdcard/DCIM/Camera/");
            }
        }
    }

    private System.Action<string> sucessDl;
    private string fileName;

    //c#时间转换时间戳
    public static ulong GetTimestamp(DateTime d)
    {
        // Milliseconds since the Unix epoch in UTC, e.g. one second after the epoch gives 1000.
        return (ulong)(d.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }

    public void StartRecord(uint proudctId, System.Action<string> _sucessDl = null,RecorderBaseBehaviour.RecorderProfile profile= RecorderBaseBehaviour.RecorderProfile.VideoHD)
    {
        ARBuilder.Instance.RecorderBehaviour.Profile = profile;
        
        string proPath = Application.persistentDataPath + "/";
        if (Application.platform == RuntimePlatform.Android)
        {
            // The file goes to the camera folder that Start creates on Android and to the
            // persistent data folder elsewhere, named qp_<timestamp>.mp4.
            proPath = "/sdcard/DCIM/Camera/";
        }

        fileName = GetTimestamp(DateTime.Now) + "";
        ARBuilder.Instance.RecorderBehaviour.OutputFile = string.Format("{0}qp_{1}.mp4", proPath, fileName);
        Debug.Log("StartRecord");
        ARBuilder.Instance.RecorderBehaviour.StartRecording();
        isRecording = true;

        // The callback is cleared after its one call, so a later recording started without one
        // shows the share UI.
        sucessDl = _sucessDl;
    }

    public void StopRecord()
    {
        Debug.Log("StopRecord");
        // now you can stop the recording session.
        ARBuilder.Instance.RecorderBehaviour.StopRecording();
        isRecording = false;

        if (Application.platform== RuntimePlatform.WindowsEditor)
        {
            if (sucessDl != null)
            {
                sucessDl(ARBuilder.Instance.RecorderBehaviour.OutputFile);
                sucessDl = null;
            }
        }
    }

    // this method will handler the recorder status update event.
    private void OnRecorderUpdate(RecorderBaseBehaviour recorder, RecorderBaseBehaviour.Status status, string msg)
    {
        Debug.LogError("Recorder Status: " + status + " msg: " + msg);
        // Failure or an already-started recorder only clears isRecording; the UI reacts just to
        // FinishRecord and FailToSave.
        if (status == RecorderBaseBehaviour.Status.FailToRecord || status == RecorderBaseBehaviour.Status.AlreadyStarted)
        {
            isRecording = false;
        }
		if (status == RecorderBaseBehaviour.Status.FinishRecord)
        {
			UIScan_Ctrl.instance.showSaveVideoTip ();

            if (sucessDl != null)
            {
                sucessDl(ARBuilder.Instance.RecorderBehaviour.OutputFile);
                sucessDl = null;
            }
			else {
				GameManager.Instance.UIMgr.ShowShare (ARBuilder.Instance.RecorderBehaviour.OutputFile);
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				NativeGallery.SaveVideoToGallery (ARBuilder.Instance.RecorderBehaviour.OutputFile, "WelbeNex", fileName + ".mp4");
			}
		} else if (status == RecorderBaseBehaviour.Status.FailToSave) {
			GameManager.Instance.UIMgr.tipInfo ().showTip ("录制视频失败,请重试!");
        }
        
    }
}
