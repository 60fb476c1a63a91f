using UnityEngine;

/// <summary>
/// Destroys its object lifeSpan seconds of game time after Start. lifeSpan may still be changed
/// after spawning (the race adds time to objects spawned during the intro), and removing this
/// component cancels the destruction.
/// </summary>
public class AutoDestruct : MonoBehaviour
{
	// 0 (as added by code) removes the object after its first frame.
	public float lifeSpan;
	
	private float age;
	
	void Start()
	{
		age = 0f;
	}
	
	void Update()
	{
		age += Time.deltaTime;
		if (age >= lifeSpan)
		{
			Destroy(gameObject);
			enabled = false;
		}
	}
}
