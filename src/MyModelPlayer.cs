/*
 * Drives a displayed 3D model. It makes sure a SetParent exists, finds the "offset" child as the
 * rotation pivot, and finds any child AudioSource. show hands the model's transform and pivot to
 * the shared MoveTouch, so gestures act on this model, and clears picPlayer, so pinches are not
 * filtered and two-finger drags rotate. Other members mirror the model for the camera in use,
 * reset its pose, and tear it down.
 */
using UnityEngine;

public class MyModelPlayer : MonoBehaviour
{
    private GameObject gyroCam;

    public SetParent setParent;

    public GameObject rotationObj;
    public Vector3 initTargetScale;
    public AudioSource audioSrc;

    public bool isModel = true;

    public Vector3 ImageTargetScale { get; set; }
    public static readonly Vector3 imageCreateRotation = new Vector3(0, 180, 180);

    /// <summary>
    /// Adds a SetParent when none was assigned and copies isModel into it; "offset" must exist as a
    /// child, or Find returns null and .gameObject throws.
    /// </summary>
    public virtual void Awake()
    {
        if (setParent == null)
        {
            setParent = gameObject.AddComponent<SetParent>();
        }
        setParent.isModel = isModel;
        rotationObj = transform.Find("offset").gameObject;
        audioSrc = transform.GetComponentInChildren<AudioSource>();
    }

    public void SetVolume(bool flag)
    {
        // Mutes or unmutes fully; with no AudioSource it does nothing.
        if (audioSrc != null)
            audioSrc.volume = flag ? 1 : 0;
    }

    public void setCam(GameObject parent)
    {
        gyroCam = parent;
    }

    public void SetScale(Vector3 val)
    {
        transform.localScale = val;
    }

    public bool _IsTracked;

    public void show()
    {
        // The scale at show time is stored so fullScreen can restore it.
        initTargetScale = transform.localScale;
        UIScan_Ctrl.instance.m_moveTouch.target = transform;
        UIScan_Ctrl.instance.m_moveTouch.rotationTarget =
            rotationObj.transform;
        UIScan_Ctrl.instance.m_moveTouch.picPlayer = null;
        // The model starts 5 units along z before SetParent initialises it.
        setParent.setInitPos(new Vector3(0, 0, 5.0f));
        setParent.Init();
    }

    public virtual void DelayShow()
    {
        // Invoke looks the method up by name, so renaming show would silently stop the delayed
        // call.
        Invoke("show", 0.2f);
    }

    public virtual void OnTrack(bool istrack)
    {
        _IsTracked = istrack;
    }

    public void fullScreen()
    {
        // 横屏旋转
        GyroController.inst.targetCam.transform.localEulerAngles = new Vector3(90.0f, 0, 0);
        transform.localEulerAngles = new Vector3(0f, 270f, 180f);
        transform.localPosition = new Vector3(-0.5f, -5.0f, 0);
        transform.localScale = initTargetScale;
    }

    public void SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType device)
    {

        if (device == EasyAR.CameraDeviceBaseBehaviour.DeviceType.Back)
        {
            // For the back camera, x is negated on every call, so two calls in a row cancel out;
            // the front camera forces x positive.
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
        }
        else
        {
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }

    }

    public void resetPos()
    {
        if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.ImageTarget)
        {
            transform.position = Vector3.zero;
            transform.localEulerAngles = new Vector3(90.0f, 0, 0);
            if (UIScan_Ctrl.instance.IsSlarm())
                transform.localEulerAngles = new Vector3(90.0f, 0, -180);
            // Example: an ImageTargetScale of (0.1, 0.1, 0.1) gives (0.6, 0.6, 0.6).
            transform.localScale = ImageTargetScale * 6;
        }
        else
        {
            setParent.ResetModel();
        }
    }

    public virtual void unload()
    {
        if (gyroCam != null)
        {
            Destroy(gyroCam);
            gyroCam = null;
        }
        // Destroy takes effect at the end of the frame, so the texture unload below still runs.
        Destroy(gameObject);

        if (AppDefine.LocalTex != null)
        {
            Resources.UnloadAsset(AppDefine.LocalTex);
            AppDefine.LocalTex = null;
        }
    }
}
