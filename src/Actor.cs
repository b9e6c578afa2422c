/*
 * Builds a click-to-cycle animation player from the legacy Animation component on the same object.
 * Awake turns each clip state into an AniNode, pairs it with the AudioSource of a child named
 * after the clip, and sorts the nodes by name. OnEnable plays the first node. Each mouse release
 * stops every node's sound and cross-fades to the next node, wrapping back to the start.
 */
using UnityEngine;
using System.Collections.Generic;

public class Actor : MonoBehaviour
{
    /// <summary>
    /// Pairs a clip name with the Animation that plays it and an optional sound; stop touches only
    /// the sound, since the next CrossFade blends the animation away.
    /// </summary>
    public class AniNode
    {
        public Animation ani;
        public string aniName;
        public AudioSource audio;

        public void play()
        {
            ani.CrossFade(aniName);
            if (audio != null)
            {
                audio.Play();
            }
        }

        public void stop()
        {
            if (audio != null)
            {
                audio.Stop();
            }
        }
    }

    public List<AniNode> anis = new List<AniNode>();
    int aniIndex = 0;

    // Use this for initialization
    void Awake ()
    {
        Animation ani = GetComponent<Animation>();
        if (ani != null)
        {
            foreach (AnimationState state in ani)
            {
                Debug.Log(state.name);
                AniNode node = new AniNode();
                node.ani = ani;
                node.aniName = state.name;
                // A child Transform with exactly the clip's name supplies the sound; without one,
                // audio stays null and play and stop skip it.
                Transform tran = this.transform.Find(state.name);
                if (tran != null)
                {
                    node.audio = tran.gameObject.GetComponent<AudioSource>();
                }

                anis.Add(node);
            }
            // Name order sets the cycle order, so the clip that sorts first is the one OnEnable
            // plays.
            anis.Sort((AniNode ani1, AniNode ani2) =>
            {
                return ani1.aniName.CompareTo(ani2.aniName);
            });
        }
    }
	
    void OnEnable()
    {
        if (anis.Count > 0)
        {
            Debug.Log("anis.Count:" + anis.Count);
            anis[0].play();
        }
    }

    void OnMouseUp()
    {
        if (anis.Count == 0)
        {
            return;
        }
        ++aniIndex;
        // With three clips and aniIndex at 2, the increment gives 3, which wraps to 0.
        if (aniIndex >= anis.Count)
        {
            aniIndex = 0;
        }

        stopOtherAudio();

        anis[aniIndex].play();
    }

    void stopOtherAudio()
    {
        for (int i = 0; i < anis.Count; ++i)
        {
            anis[i].stop();

        }
    }
}
