/*
 * Listens for text messages from every AR camera registered with ARBuilder. Unless the search UI
 * is showing, it searches products with the text and opens the detail UI for the first hit.
 * Cameras added after Start are not subscribed.
 */
using UnityEngine;
using EasyAR;

namespace EasyAR
{
    public class ARIsEasyBehaviour : MonoBehaviour
    {
        void Start ()
        {
            for (int i = 0; i < ARBuilder.Instance.ARCameraBehaviours.Count; ++i)
            {
                ARBuilder.Instance.ARCameraBehaviours[i].TextMessage += OnTextMessage;
            }
        }

        void OnTextMessage(ARCameraBaseBehaviour augmenterBehaviour, string text)
        {
            Debug.Log("got text: " + text);
            if (UI_SearchCtrl.isShow)
            {
                return;
            }

            // Results are shown only when the UI_scanTwoCode panel is found; that panel is passed
            // to ShowUI together with the first result.
            UI_scanTwoCode uiScanTwoCode = GameManager.Instance.UIMgr.FindUI(UIFlag.UI_scanTwoCode) as UI_scanTwoCode;
            if (uiScanTwoCode != null)
            {
                SearchItemDataSeed seed = new SearchItemDataSeed(text);
                var infos = seed.GetListInfo();
                if (infos.Count > 0)
                {
                    GameManager.Instance.UIMgr.ShowUI(UIFlag.UI_Find_Detail, uiScanTwoCode, infos[0]);
                }
            }
        }
    }
}
