// Stand-in for the Unity engine (UnityEngine.Texture): a named image size; no GPU; written from the game's callers.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int _width, _height;
		public virtual int width { get => _width; set => _width = value; }
		public virtual int height { get => _height; set => _height = value; }
		public float mipMapBias { get; set; }
	}
}
