/*
 * Gives static streaming audio calls that behave the same on every platform. The platform checks
 * enclose empty blocks, so Play, Stop, Pause and both setters change nothing. PrepareToPlay always
 * returns true, Volume always reads 1, and Duration and CurrentTime always read 0.
 */
using UnityEngine;

//iPhone/ANDROID WRAPPER CLASS
//===================================================
public class ALStreamingAudioPlugin {
	#region IPHONE
	
	//===========================================================
	public ALStreamingAudioPlugin() {
	}
	
	//===========================================================
	public static bool PrepareToPlay(string audioFileName) {
		// The result is true whatever file name is given, including null.
		if(Application.platform != RuntimePlatform.OSXEditor) {
		}
		return true; //Dummy support on Win & Osx
	}
	
	//===========================================================
	public static void Play() {
		if(Application.platform != RuntimePlatform.OSXEditor) {
		}
	}
	
	//===========================================================
	public static void Stop() {
		if(Application.platform != RuntimePlatform.OSXEditor) {
		}
	}

    //===========================================================
    public static void Pause()
    {
        if (Application.platform != RuntimePlatform.OSXEditor)
        {
        }
    }
	
	//===========================================================
	public static float Volume {
		get {
			// Both branches return 1, so a value written to Volume is never read back.
			if(Application.platform != RuntimePlatform.OSXEditor) {
				return 1.0f;
			}
			return 1.0f; //Dummy support on Win & Osx
		}
		set {
			if(Application.platform != RuntimePlatform.OSXEditor) {
			}
		}
	}
	
	//===========================================================
	public static double Duration {
		get {
			// Both branches return 0, so no track ever reports a length.
			if(Application.platform != RuntimePlatform.OSXEditor) {
				return 0;
			} else {
				return 0;
			}
		}
	}
	
	//===========================================================
	public static double CurrentTime {
		get {
			// Both branches return 0 whether or not Play was called, since nothing tracks the
			// playback position.
			if(Application.platform != RuntimePlatform.OSXEditor) {
				return 0;
			}
			return 0; //Dummy support on Win & Osx
	
		}
		set {
			if(Application.platform != RuntimePlatform.OSXEditor) {
			}
		}
	}
	
	//===========================================================
	#endregion
}
