/*
 * Passes each rendered frame through unchanged. While the scan UI is shown in this component's
 * targetScanType, or in local-record mode, it also sends the source frame to the EasyAR recorder
 * when one exists.
 */
using UnityEngine;

namespace Sample
{
    [RequireComponent(typeof(Camera))]
    public class PostProcess : MonoBehaviour
    {
        public UIScan_Ctrl.ScanType targetScanType;

        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            Graphics.Blit(src, dest);

            if (UIScan_Ctrl.instance != null && UIScan_Ctrl.instance.IsShow)
            {
                if (UIScan_Ctrl.instance.mScanType == targetScanType || AppDefine.IsRecordLocal)
                {
                    if (EasyAR.ARBuilder.Instance.RecorderBehaviour)
                    {
                        EasyAR.ARBuilder.Instance.RecorderBehaviour.RecordFrame(src);
                    }
                }
            }
        }
    }
}
