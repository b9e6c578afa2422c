/*
 * Starts the AR engine with Key and builds the AR scene when the component wakes, logging an error
 * if the build fails, and passes app pause, resume and quit on to Engine.
 */
using UnityEngine;

namespace EasyAR
{
    public class EasyARBehaviour : MonoBehaviour
    {
        [TextArea(1, 10)]
        public string Key;

        private bool initialized = false;

        public Camera renderCam;
        public Transform augmenter;

        public static EasyARBehaviour instance = null;

        protected virtual void Awake()
        {
            instance = this;
            Initialize();
        }

        protected virtual void OnApplicationPause(bool pause)
        {
            if (pause) { Engine.Pause(); }
            else { Engine.Resume(); }
        }

        protected virtual void OnApplicationQuit()
        {
            Engine.OnApplicationQuit();
        }

        public void Initialize()
        {
            if (initialized)
            {
                return;
            }
            // The flag is set before building, so later calls return early even if this build
            // failed.
            initialized = true;

            ARBuilder.Instance.InitializeEasyAR(Key);
            if (!ARBuilder.Instance.EasyBuild())
            {
                Debug.LogError("fail to build AR");
            }

        }

    }
}
