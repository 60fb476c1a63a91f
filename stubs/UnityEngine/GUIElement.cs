// Stand-in for the Unity engine (UnityEngine.GUIElement, GUIText, GUITexture): screen-space text and pictures placed by transform position and pixel offsets; written from the game's callers.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		// Screen rect (pixels, bottom-left origin) of the element; the base has no extent.
		public virtual Rect GetScreenRect() { return new Rect(0, 0, 0, 0); }
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(new Vector2(screenPosition.x, screenPosition.y)); }
	}

	public sealed class GUITexture : GUIElement
	{
		// Unity's neutral GUITexture tint is mid grey at half alpha.
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; } = new Rect(0, 0, 0, 0);
		public Texture texture { get; set; }

		public override Rect GetScreenRect()
		{
			Vector3 p = transform.position, s = transform.lossyScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			Rect i = pixelInset;
			return new Rect(p.x * Screen.width - w * 0.5f + i.x, p.y * Screen.height - h * 0.5f + i.y, w + i.width, h + i.height);
		}
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public Material material { get; set; }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public Vector2 pixelOffset { get; set; }
	}
}
