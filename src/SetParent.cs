/*
 * Temporarily parents this object to the gyro controller's target camera at tempPosition, then
 * detaches it to its original parent or the scene root. Init attaches it, detaches after 0.1 s and
 * calls ResetModel at 0.5 s. ResetModel reattaches, tweens to tempPosition over 0.5 s and detaches
 * at 0.6 s. The static finishSet flag, shared by all instances, blocks further ResetModel calls
 * until setParent or setInitPos sets it back to true.
 */
using UnityEngine;

public class SetParent : MonoBehaviour
{
    private Transform originalParent;
    //是否将物体父级改为原有的父级

    public bool setToOriginalParent;

    //临时摆放位置
    public Vector3 tempPosition;

    //扫描相机
    public Transform mCam;

    public static bool finishSet = true;

    GyroType mGyoType;

    public void setInitPos(Vector3 pos)
    {
        finishSet = true;
        tempPosition = pos;
    }

    public Vector3 getInitPos()
    {
        return tempPosition;
    }

    public void Init()
    {
        transform.parent = GyroController.inst.targetCam.transform;
        transform.localPosition = tempPosition;
        // The X angle is the absolute difference from 90, so a camera pitch of 30 gives 60 and a
        // pitch of 350 gives 260.
        transform.eulerAngles = new Vector3(System.Math.Abs(GyroController.inst.targetCam.transform.eulerAngles.x - 90), 0, 0);
        Invoke("setParent", 0.1f);

        Invoke("ResetModel", 0.5f);
    }

    public bool isModel;

    public void ResetModel()
    {
        if (finishSet)
        {
            Debug.Log("ResetModel ResetModel ResetModel");
            finishSet = false;
            transform.parent = GyroController.inst.targetCam.transform;
            if (isModel)
            {
                // The same angle, clamped to 0..100, so a local pitch of 350 gives 260, which is
                // clamped to 100.
                float f = Mathf.Clamp(System.Math.Abs(GyroController.inst.targetCam.transform.localEulerAngles.x - 90), 0, 100);
                transform.localEulerAngles = new Vector3(f, 0, 0);
            }

            //容错修改旋转
            iTween.MoveTo(gameObject, iTween.Hash("position", tempPosition, "islocal", true, "time", 0.5f));
          
            
            //avoid mismachting
            Invoke("setParent", 0.6f);
        }
    }

    public void CancelSetParent()
    {
        CancelInvoke("setParent");
    }

    void setParent()
    {
        // originalParent is captured in Start only when setToOriginalParent is true.
        if (setToOriginalParent)
            transform.parent = originalParent;
        else
            transform.parent = null;

        finishSet = true;
    }

    void Start()
    {
        if (setToOriginalParent)
            originalParent = transform.parent;
    }

    void OnGUI()
    {
    }
}
