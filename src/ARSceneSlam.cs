/*
 * Forwards EasyAR target found and lost events to the TargetLoad given by init, and each frame
 * turns an attached child to match the render camera's rotation.
 */
using EasyAR;
using UnityEngine;
public class ARSceneSlam : ARSceneBehaviour
{

    UIScan_Ctrl.TargetLoad mTarget;
   
    public Transform child = null;
    public void init(UIScan_Ctrl.TargetLoad targetLoad)
    {
        this.mTarget = targetLoad;
    }

    protected override void Awake()
    {
        base.Awake();
        // init must be called before tracking finds a target, since both handlers call mTarget.
        TargetFound += OnTargetFound;
        TargetLost += OnTargetLost;
    }

    void Update()
    {
        if (child != null)
        {
            if (AppDefine.ScanPlayerType == 2)
            {
                return;
            }
            child.eulerAngles = EasyARBehaviour.instance.renderCam.transform.eulerAngles;
        }
    }
    private void OnTargetFound(TargetAbstractBehaviour target)
    {
        mTarget.OnTargetFound(gameObject, this, null);
        Debug.Log("Found: " + Target.Id);
    }

    private void OnTargetLost(TargetAbstractBehaviour target)
    {


        // Detaches the child from this tracked object so it stays in the scene, then clears it so
        // Update stops rotating it.
        if (child != null)
        {
            child.parent = null;
        }
        child = null;
        mTarget.OnTargetLost();
        Debug.Log("Lost: " + Target.Id);
    }




}
