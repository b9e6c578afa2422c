/*
 * Parents a given object here at zero offset, tilted -90° on X, puts its whole hierarchy on the
 * Acceleration layer and adds a SetParent, which resetPos then asks to ResetModel.
 */
using UnityEngine;

public class GyroPlayer : MonoBehaviour
{
    public SetParent target;
    public void setTarget(GameObject obj)
    {
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = new Vector3(-90, 0, 0);
        Transform[] trans =  obj.GetComponentsInChildren<Transform>();
        foreach (Transform child in trans)
        {
            child.gameObject.layer = LayerMask.NameToLayer("Acceleration");
        }
        target = obj.AddComponent<SetParent>();
    }
    public void resetPos()
    {
        target.ResetModel();
    }
}
