// Stand-in for the Unity engine (UnityEngine.TextMesh): 3D text; records what it shows; nothing is drawn.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
	}
}
