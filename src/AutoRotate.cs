/*
 * Spins its GameObject about the local negative Z axis at speed degrees per second; the static
 * helpers attach or remove the component.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public float speed = 30f;

	// Update is called once per frame
	void Update()
    {
        // At the default speed of 30, one full turn takes 12 seconds.
        transform.Rotate(Vector3.back * Time.deltaTime * speed);
	}

    public static void AddAutoRotate(GameObject target)
    {
        if (target.GetComponent<AutoRotate>() ==null)
        {
            target.AddComponent<AutoRotate>();
        }
    }

    public static void deleteAutoRotate(GameObject target)
    {
        AutoRotate rotate = target.GetComponent<AutoRotate>();
        if (rotate != null)
        {
            Destroy(rotate);
        }
    }
}
