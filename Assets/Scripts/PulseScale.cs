/*
 * Each frame, scales the object uniformly by scale, enlarged by the music beat level times
 * pulseSize.
 */
using UnityEngine;

public class PulseScale : MonoBehaviour {
    public float scale = 1f;
    public float pulseSize = 1f;
    
	void Update () {
        transform.localScale = Vector3.one*scale* (1.0f+ GameController.musicBeatLevel*pulseSize);
	}
}
