/*
 * Turns this transform with the device gyroscope and copies the result to targetCam and, if set,
 * to target. Start calls AttachGyro, which fixes a base orientation, a horizontal calibration from
 * the current attitude and a camera base from the current flattened heading, then folds the first
 * two into referanceRotation. Each Update maps the live attitude through referanceRotation,
 * ConvertRotation and cameraBase and blends toward it, but skips the frame while UIScan_Ctrl's
 * scan type is FullMovie or ImageTarget. inst holds the last awoken instance, and fullCam is an
 * alternate camera object that EnableFullCam swaps with targetCam.
 */
using UnityEngine;

public class GyroController : MonoBehaviour
{
    /// <summary>
    /// 反转
    /// </summary>
    public bool invert = false;
    public static GyroController inst = null;
    /// <summary>
    /// Hides fullCam so targetCam starts as the only view; OnDestroy clears inst only if it still
    /// points at this instance.
    /// </summary>
    void Awake(){
        inst = this;
        fullCam.SetActive(false);
    }
    private Quaternion baseIdentity = Quaternion.Euler(90, 0, 0);
    private Quaternion baseOrientation = Quaternion.Euler(90, 0, 0);
    private Quaternion baseOrientationRotationFix = Quaternion.identity;
 
    private Quaternion calibration = Quaternion.identity;
    private Quaternion cameraBase = Quaternion.identity;
    private bool debug = true;
    private bool gyroEnabled = true;
    public bool includeHorizontal = true;
    public bool includeVertical = true;
    private Quaternion rotationQuat;
    public Vector3 rotationEuler;
    private Quaternion landscapeLeft = Quaternion.Euler(0f, 0f, -90f);
    private Quaternion landscapeRight = Quaternion.Euler(0f, 0f, 90f);
    private const float lowPassFilterFactor = 0.95f;
    private Quaternion referanceRotation = Quaternion.identity;
    public Camera targetCam;
    private Quaternion upsideDown = Quaternion.Euler(0f, 0f, 180f);
    public Transform target;
    public GameObject fullCam;
    private void AttachGyro()
    {
        gyroEnabled = true;
        ResetBaseOrientation();
        UpdateCalibration(true);
        UpdateCameraBaseRotation(true);
        RecalculateReferenceRotation();
    }

    private static Quaternion ConvertRotation(Quaternion q)
    {
        // Changes the handedness of the rotation: (x, y, -z, -w) is the negation of (-x, -y, z,
        // w), and q and -q are the same rotation, so this equals negating only x and y.
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }

    private void DetachGyro()
    {
        gyroEnabled = false;
    }

    private Quaternion GetRotFix()
    {
        // Always identity, so baseOrientation equals baseIdentity (90° about X) and the GetRotFix
        // factors in Update and UpdateCalibration change nothing.
        return Quaternion.identity;
    }

    private void RecalculateReferenceRotation()
    {
        // Update left-multiplies the live attitude by this, removing the 90° X base and the
        // calibration captured at attach, so readings are taken relative to that starting heading.
        referanceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
    }

    private void ResetBaseOrientation()
    {
        baseOrientationRotationFix = GetRotFix();
        baseOrientation = baseOrientationRotationFix * baseIdentity;
    }

    protected void Start()
    {
        AttachGyro();
        rotationQuat = this.transform.rotation;
        rotationEuler = this.transform.eulerAngles;
        Input.gyro.enabled = true;
    }

    protected void Update()
    {
        if (gyroEnabled )
        {
            if (UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.FullMovie || UIScan_Ctrl.instance.mScanType == UIScan_Ctrl.ScanType.ImageTarget)
                return;
            // Slerp with t = 0.95 covers 95% of the gap between the current rotation and the gyro
            // target each frame, so the remaining lag is small and depends on frame rate, not on
            // time.
            Quaternion from = Quaternion.Slerp(this.transform.rotation, cameraBase * (ConvertRotation(referanceRotation * Input.gyro.attitude) * GetRotFix()), lowPassFilterFactor);
            if (invert)
            {
                // For a unit quaternion, negating x, y and z while keeping w gives the inverse
                // rotation.
                from = new Quaternion(-from.x, -from.y, -from.z, from.w);
            }
            // includeHorizontal governs Y (yaw) alone; includeVertical governs X and Z together,
            // so turning it off also freezes roll.
            if (includeHorizontal)
            {
                this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, from.eulerAngles.y, this.transform.eulerAngles.z);
            }
            if (includeVertical)
            {
                this.transform.eulerAngles = new Vector3(from.eulerAngles.x, this.transform.eulerAngles.y, from.eulerAngles.z);
            }
            targetCam.transform.eulerAngles = this.transform.eulerAngles;
            if(target!=null)
            {
                // Once SetParent.finishSet is true the target follows this pitch and yaw with roll
                // forced to 0; before that it keeps its own pitch and yaw and only its roll is
                // cleared.
                if ( SetParent.finishSet)
                {
                    target.eulerAngles = new Vector3( this.transform.eulerAngles.x, this.transform.eulerAngles.y,0 );
                }
                else
                {
                    target.eulerAngles = new Vector3(target.eulerAngles.x,target.eulerAngles.y, 0);
                }
            }
        }
    }

    private void UpdateCalibration(bool onlyHorizontal)
    {
        if (onlyHorizontal)
        {
            // Takes the device's back direction and drops its Z part; a device pointing straight
            // along Z leaves a zero vector, which falls back to identity.
            Vector3 forward = Input.gyro.attitude * -Vector3.forward;
            forward.z = 0f;
            if (forward == Vector3.zero)
            {
                calibration = Quaternion.identity;
            }
            else
            {
                // Rotation from up to the flattened direction; for example (1, 0, 0) gives -90°
                // about Z.
                calibration = Quaternion.FromToRotation(baseOrientationRotationFix * Vector3.up, forward);
            }
        }
        else
        {
            // The full current attitude, tilt included, becomes the calibration.
            calibration = Input.gyro.attitude;
        }
    }
    void OnDestroy()
    {
        if (inst == this)
        {
            inst = null;
        }
    }
    private void UpdateCameraBaseRotation(bool onlyHorizontal)
    {
        if (onlyHorizontal)
        {
            // Flattens the current forward onto the XZ plane; facing straight up or down gives a
            // zero vector and so identity.
            Vector3 forward = transform.forward;
            forward.y = 0f;
            if (forward == Vector3.zero)
            {
                cameraBase = Quaternion.identity;
            }
            else
            {
                // Yaw only; for example forward (1, 0.5, 0) flattens to (1, 0, 0), a 90° turn
                // about Y.
                cameraBase = Quaternion.FromToRotation(Vector3.forward, forward);
            }
        }
        else
        {
            cameraBase = transform.rotation;
        }
    }
    public void EnableFullCam(bool val)
    {
        // targetCam and fullCam are exclusive, one on while the other is off; turning fullCam on
        // also resets its roll to 0.
        targetCam.enabled = !val;
        fullCam.SetActive(val);
        if (val)
        {
            RotationFullCam(false);
        }
    }
    public bool IsFullCam()
    {
        return fullCam.activeSelf? true:false;
    }
    public void RotationFullCam(bool isTurn)
    {
        // true rolls fullCam 180° about its local Z for an upside-down view; false restores 0.
        fullCam.transform.localEulerAngles = new Vector3(0, 0, isTurn ? 180 : 0);
    }
}
