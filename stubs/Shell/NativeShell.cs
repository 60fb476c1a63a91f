// Stand-in for the device's native front-end shell (the "MelmeLio" menus around the Unity view): records whether it is shown and logs each call.
using System.Collections.Generic;

public static class NativeShell
{
	// True while the native front end is shown over the game.
	public static bool Visible;
	// Every call, in order: "DisplayFrontEnd" or "HideFrontEnd".
	public static List<string> Calls = new List<string>();
	
	public static void DisplayFrontEnd()
	{
		Visible = true;
		Record("DisplayFrontEnd");
	}
	
	public static void HideFrontEnd()
	{
		Visible = false;
		Record("HideFrontEnd");
	}
	
	private static void Record(string call)
	{
		Calls.Add(call);
		UnityEngine.Debug.Log("NativeShell: " + call);
	}
}
