using UnityEngine;

/// <summary>
/// Hidden from the Add Component menu, and only one is allowed per object.
/// </summary>
[AddComponentMenu("")]
[DisallowMultipleComponent]
public class PoolObject : MonoBehaviour
{
	// Normally set by the Pool the object belongs to.
	public string poolName;
	
	// Normally only set by the object itself.
	public bool isPooled;
}
