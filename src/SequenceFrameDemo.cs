/*
 * Holds a shared list of frame textures and, on StartPlay, hands it to the sequence player's
 * static instance to play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SequenceFrameDemo : MonoBehaviour {

    //存放序列帧的图集
    public static List<Texture2D> FrameSeqTexList = new List<Texture2D>();

    public void StartPlay()
    {
        SequenceFrame_Supervise._Instance.PlaySeq(FrameSeqTexList);
    }

    private void Update()
    {
    }
}
