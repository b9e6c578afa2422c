/*
 * Tracks one image target: found and lost events go to the UIScan_Ctrl.TargetLoad given to init,
 * load and unload events are only logged, and while the target is found Update keeps child turned
 * toward the render camera. Awake subscribes all four tracker events and OnDestroy removes them
 * again. init must run before the first found or lost event, since both handlers call mTarget
 * directly.
 */
using UnityEngine;

namespace EasyAR
{
    public class EasyImageTargetBehaviour : ImageTargetBehaviour
    {
        private UIScan_Ctrl.TargetLoad mTarget;
        /// <summary>
        /// True between a found event and the next lost event; Update turns child only while it is
        /// set.
        /// </summary>
        private bool isShow = false;
        public Transform child;
        public void init(UIScan_Ctrl.TargetLoad targetLoad)
        {
            mTarget = targetLoad;
        }
        protected override void Awake()
        {
            base.Awake();
            TargetFound += OnTargetFound;
            TargetLost += OnTargetLost;
            TargetLoad += OnTargetLoad;
            TargetUnload += OnTargetUnload;
        }
        void OnDestroy()
        {
            base.OnDestroy();
            TargetFound -= OnTargetFound;
            TargetLost -= OnTargetLost;
            TargetLoad -= OnTargetLoad;
            TargetUnload -= OnTargetUnload;
        }
        protected override void Update()
        {
            base.Update();
            if(isShow && child != null)
            {
                // Types 1 and 3 make a yaw-only billboard: the child's local pose is reset, its
                // world rotation saved, LookAt turns it to the camera, and then only the new Y
                // angle is kept with the saved X and Z. For a saved (10, 0, 5) and a LookAt yaw of
                // 135 the result is (10, 135, 5). Type 2 leaves the child as it is.
                if(AppDefine.ScanPlayerType==1 || AppDefine.ScanPlayerType==3)
                {
                    child.localEulerAngles = Vector3.zero;
                    child.localPosition = Vector3.zero;
                    Vector3 tmpRot = child.rotation.eulerAngles;
                    child.LookAt(EasyARBehaviour.instance.renderCam.transform);
                    child.rotation = Quaternion.Euler(new Vector3(tmpRot.x, child.rotation.eulerAngles.y, tmpRot.z));
                }
                else if(AppDefine.ScanPlayerType == 2)
                {
                }
                else
                {
                    // Every other type copies the camera's whole world rotation, so the child
                    // takes the camera's pitch and roll as well as its yaw.
                    child.eulerAngles = EasyARBehaviour.instance.renderCam.transform.eulerAngles;
                }            
            }
        }
        private void HideObjects(Transform trans)
        {
            for (int i = 0; i < trans.childCount; ++i)
            {
                HideObjects(trans.GetChild(i));
            }
            if(transform!= trans)
            {
                gameObject.SetActive(false);
            }
        }
        private void ShowObjects(Transform trans)
        {
            for (int i = 0; i < trans.childCount; ++i)
            {
                ShowObjects(trans.GetChild(i));
            }
            if (transform != trans)
            {
                gameObject.SetActive(true);
            }
        }
        private void OnTargetFound(TargetAbstractBehaviour target)
        {
            mTarget.OnTargetFound(gameObject, null, this);
            isShow = true;
            Debug.Log("Found: " + Target.Id);
        }

        private void OnTargetLost(TargetAbstractBehaviour target)
        {
            mTarget.OnTargetLost();
            isShow = false;
            Debug.Log("Lost: " + Target.Id);
        }

        private void OnTargetLoad(ImageTargetBaseBehaviour behaviour, ImageTrackerBaseBehaviour tracker, bool status)
        {
            Debug.Log("Load target (" + status + "): " + Target.Id + " (" + Target.Name + ")" + "  -> " + tracker);
        }

        private void OnTargetUnload(ImageTargetBaseBehaviour behaviour, ImageTrackerBaseBehaviour tracker, bool status)
        {
            Debug.Log("Unload target (" + status + "): " + Target.Id + " (" + Target.Name + ")" + "  -> " + tracker);
        }
    }
}
