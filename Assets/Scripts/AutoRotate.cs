using UnityEngine;

/// <summary>
/// Spins its object about its own up (y) axis at rotateSpeed degrees per second of game time; a
/// negative speed spins the other way.
/// </summary>
public class AutoRotate : MonoBehaviour
{
	public float rotateSpeed = 90f;
	
	void Update()
	{
		transform.Rotate(0f, rotateSpeed * Time.deltaTime, 0f);
	}
}
