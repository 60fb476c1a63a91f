// Stand-in for the Unity engine (UnityEngine.MeshRenderer): the renderer of a MeshFilter's mesh; nothing is drawn.
namespace UnityEngine
{
	public sealed class MeshRenderer : Renderer
	{
	}
}
