/*
 * Turns this object each physics step to face the main camera.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
	void FixedUpdate()
	{
		transform.LookAt(Camera.main.transform, transform.up);
	}
}
