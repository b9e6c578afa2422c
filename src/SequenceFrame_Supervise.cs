/*
 * Plays a list of textures as a flipbook on one material of a MeshRenderer. PlaySeq stores the
 * frames and timing, then after a delay Frame_Play sets a flag that LateUpdate checks each frame
 * to swap in the next texture once the frame interval has passed. At the last frame playback stops
 * and, when looping, is scheduled again after the interval.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SequenceFrame_Supervise : MonoBehaviour
{
    public static SequenceFrame_Supervise _Instance;

    private List<Texture2D> _FrameTex = new List<Texture2D>();
    public MeshRenderer _MRenderer;
    public int _MaterialsIndex;
    private Material _MT;

    //序列帧播放速率 fps
    public float Framerate = 30;
    //播放的干扰帧起始Index
    public int StartIndex;
    //自动播放
    public bool AutoPlay = true;
    //开始播放前的延时
    public float _DelayTime;
    //帧数调度
    private int Index;
    //切换时间
    private float ChangeTime;
    //上一帧的时间
    private float LastTime;
    //循环播放
    public bool _IsLoop = true;
    //播放间隔
    public float _IntervalTime;
    //播放
    private bool GoPlay;

    private void Start()
    {
        // The static instance is only set here, so a call to PlaySeq through _Instance needs this
        // Start to have run first.
        _Instance = this;
    }
    public void PlaySeq(List<Texture2D> frameTex)
    {
        _FrameTex = frameTex;

        Index = StartIndex;
        if (_MRenderer != null)
        {
            _MT = _MRenderer.materials[_MaterialsIndex];
        }
        // At the default 30 fps this gives about 0.033 seconds per frame.
        ChangeTime = 1 / Framerate;
        if (AutoPlay && _FrameTex.Count > 0)
        {
            Invoke("Frame_Play", _DelayTime);
        }
        else
        {
            GoPlay = false;
        }
    }
    private void LateUpdate()
    {
        if (!GoPlay)
            return;

        if (Time.time - LastTime > ChangeTime)
        {
            DePackTexture(Index);
            // Reaching the last index resets to 0, not StartIndex, so later loops begin at the
            // first frame.
            if (Index >= _FrameTex.Count - 1)
            {
                Index = 0;
                GoPlay = false;
                if (_IsLoop)
                {
                    Invoke("Frame_Play", _IntervalTime);
                }
            }
            else
            {
                Index++;
            }
            LastTime = Time.time;
        }
    }

    /// <summary>
    /// 播放序列帧
    /// </summary>
    private void DePackTexture(int index)
    {
        _MT.mainTexture = _FrameTex[index];
    }
    /// <summary>
    /// 播放
    /// </summary>
    public void Frame_Play()
    {
        GoPlay = true;
    }
    /// <summary>
    /// 暂停
    /// </summary>
    public void Frame_Pause()
    {
        CancelInvoke("Frame_Play");
        GoPlay = false;
    }
    /// <summary>
    /// 停止
    /// </summary>
    public void Frame_Stop()
    {
        CancelInvoke("Frame_Play");
        GoPlay = false;
        Index = StartIndex;
    }
}
