// Stand-in for the Unity engine (UnityEngine.Screen, ScreenOrientation, DeviceOrientation, iPhoneSettings, iPhoneGeneration, iPhoneKeyboard): settable screen and device facts; written from the game's callers.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public static class Screen
	{
		/// <summary>
		/// Starts at a fixed 480 by 320, not the device's real display size as in Unity.
		/// </summary>
		public static int width { get; private set; } = 480;
		public static int height { get; private set; } = 320;
		public static void SetResolution(int w, int h) { width = w; height = h; }
		/// <summary>
		/// fullscreen is ignored here; Unity switches full-screen mode with it.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { SetResolution(w, h); }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public enum iPhoneGeneration
	{
		Unknown = 0, iPhone = 1, iPhone3G = 2, iPhone3GS = 3, iPodTouch1Gen = 4, iPodTouch2Gen = 5, iPodTouch3Gen = 6,
		iPad1Gen = 7, iPhone4 = 8, iPodTouch4Gen = 9
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation { get; set; } = iPhoneGeneration.iPhone3GS;
		public static string model { get { return generation == iPhoneGeneration.iPad1Gen ? "iPad" : generation.ToString().StartsWith("iPod") ? "iPod touch" : "iPhone"; } }
		public static string systemName { get; set; } = "iPhone OS";
		public static string name { get; set; } = "Stand-in device";
		public static string uniqueIdentifier { get; set; } = "stand-in-device-0001";
		public static bool screenCanDarken { get; set; } = true;
	}

	public static class iPhoneKeyboard
	{
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
	}
}
