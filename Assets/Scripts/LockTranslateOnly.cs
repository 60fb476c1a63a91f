using UnityEngine;

public class LockTranslateOnly : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Rotation is overwritten every frame, so only movement from other code persists.
        transform.rotation = Quaternion.identity;
	}
}
