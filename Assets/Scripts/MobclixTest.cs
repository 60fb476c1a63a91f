using UnityEngine;

public class MobclixTest : MonoBehaviour {

	private AndroidJavaObject obj_adView;
	private string refreshTime = string.Empty;	// The refresh time of the mobclix ad, in seconds
	
	void Start ()
	{
		//Get a reference to the adView object created on Android
		using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.MobclixTest.MobclixTestActivity"))
		{
			// Reads the adView created by the Android activity once. Every button below calls into
			// it.
			obj_adView = javaClass.GetStatic<AndroidJavaObject>("adView");
		}
	}

	void OnGUI()
	{
		// This button does: adView.getAd()
		if (GUI.Button(new Rect(25, 300, 250, 80), "Get Ad"))
			obj_adView.Call("getAd");

		// The setRefreshTime button sends this only when it parses as a whole number; the field
		// starts empty.
		refreshTime = GUI.TextField(new Rect(25, 410, 80, 50), refreshTime);

		// This button does: adView.setRefreshTime()
		long seconds;
		if (GUI.Button(new Rect(115, 410, 160, 50), "Set refresh time") && long.TryParse(refreshTime, out seconds))
			obj_adView.Call("setRefreshTime", seconds);

		// This button does: adView.pause() - Pauses the ad updates
		if (GUI.Button(new Rect(25, 480, 160, 50), "Pause"))
			obj_adView.Call("pause");

		// This button does: adView.resume() - Resumes the ad updates
		if (GUI.Button(new Rect(25, 540, 160, 50), "Resume"))
			obj_adView.Call("resume");
	}
}
