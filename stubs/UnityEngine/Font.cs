// Stand-in for the Unity engine (UnityEngine.Font): a named font with its text material; no glyphs; written from the game's callers.
namespace UnityEngine
{
	public sealed class Font : Object
	{
		Material _material;
		public Font() { }
		public Material material
		{
			get { if (_material == null) _material = new Material { name = "Font Material" }; return _material; }
			set => _material = value;
		}
	}
}
