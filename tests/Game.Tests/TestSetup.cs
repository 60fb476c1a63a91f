// Shared test setup: the stand-in engine is global state, so tests run one at a time and start from Engine.Fresh().
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Engine
{
	/// <summary>Empty world: no objects or scenes, editor platform, 480x320, default device, empty in-memory PlayerPrefs.</summary>
	public static void Fresh()
	{
		Player.Reset();
		PlayerPrefs.FilePath = null;
		PlayerPrefs.DeleteAll();
		Application.SetPlatform(RuntimePlatform.OSXEditor);
		iPhoneSettings.generation = iPhoneGeneration.iPhone3GS;
		Screen.SetResolution(480, 320);
		ALResourceManager.ResetSharedResourceManager();
		SharedCameraReset.Clear();
		GameController.Reset();
		GameController.loadingPercentage = 0f;
		GameController.editorDeviceEmulation = iPhoneGeneration.iPhone3GS;
	}

	/// <summary>Mouse to (x, y) with the left button held or not, then one frame.</summary>
	public static void Mouse(float x, float y, bool held)
	{
		Input.SetMousePosition(new Vector3(x, y, 0f));
		Input.SetMouseButton(0, held);
		Player.Frame();
	}

	// The AL 3D view camera is a lazy singleton whose object Player.Reset forgets.
	class SharedCameraReset : AL3DViewCamera
	{
		public static void Clear() { _sharedCamera = null; }
	}
}
