using UnityEngine;

/// <summary>
/// Intro camera path: the race camera follows this object's position and rotation until the
/// countdown ends. It circles its start position once every SecondsForFullLoop seconds of game
/// time, orbitRadius away and orbitHeight above, looking at the centre.
/// </summary>
public class FlythroughController : MonoBehaviour
{
	public float SecondsForFullLoop = 8f;
	public float orbitRadius = 60f;
	public float orbitHeight = 20f;
	
	private Vector3 centre;
	private float angle;
	
	void Start()
	{
		centre = transform.position;
		angle = 0f;
		PlaceOnOrbit();
	}
	
	void Update()
	{
		if (SecondsForFullLoop > 0f)
		{
			angle = Mathf.Repeat(angle + 360f * Time.deltaTime / SecondsForFullLoop, 360f);
		}
		PlaceOnOrbit();
	}
	
	private void PlaceOnOrbit()
	{
		Vector3 offset = Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(0f, 0f, -orbitRadius);
		offset.y = orbitHeight;
		transform.position = centre + offset;
		if (orbitRadius > 0f || orbitHeight != 0f)
		{
			transform.LookAt(centre, Vector3.up);
		}
	}
}
