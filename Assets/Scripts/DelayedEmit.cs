/*
 * Spawns two effect prefabs at this object's position, turned to the main camera's rotation, and
 * starts the first emitting at once. Update turns on the second once delay seconds have passed
 * since Start, with flags so each switch happens only once.
 */
using UnityEngine;

public class DelayedEmit : MonoBehaviour {
    public GameObject FirstEffect;
    public GameObject SecondEffect;
    private bool bFirst = false, bSecond = false;

    public float delay = 0.5f;
    private GameObject FirstClone, SecondClone;
    private float startTime;

	// Use this for initialization
	void Start () {
        FirstClone = Instantiate(FirstEffect, transform.position, Camera.main.transform.rotation) as GameObject;
        SecondClone= Instantiate(SecondEffect, transform.position, Camera.main.transform.rotation) as GameObject;
        FirstClone.particleEmitter.emit = true;
        startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        // If either clone has been destroyed, neither emitter is touched again.
        if (FirstClone == null || SecondClone == null)
        {
            return;
        }

        if (!bFirst && Time.time == 0)
        {
            bFirst = true;
            FirstClone.particleEmitter.emit = true;
        }

        // The delay counts from this object's Start.
        if (!bSecond && Time.time - startTime > delay)
        {
            // With delay 0.5 and Start at time 2.0, this runs on the first frame after 2.5.
            bSecond = true;
            SecondClone.particleEmitter.emit = true;
        }
	}
}
