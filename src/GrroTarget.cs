/*
 * Component whose Start and Update are both empty, so it has no effect.
 */
using UnityEngine;

public class GrroTarget : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
