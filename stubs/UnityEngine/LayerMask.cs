// Stand-in for the Unity engine (UnityEngine.LayerMask): a 32-bit layer mask with the built-in layer names; written from Unity's documented behaviour.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };
		int _mask;

		public int value { get => _mask; set => _mask = value; }
		public static implicit operator int(LayerMask m) => m._mask;
		public static implicit operator LayerMask(int i) => new LayerMask { _mask = i };

		public static string LayerToName(int layer) => layer >= 0 && layer < Names.Length ? Names[layer] : "";
		public static int NameToLayer(string name) { for (int i = 0; i < Names.Length; i++) if (Names[i].Length > 0 && Names[i] == name) return i; return -1; }
	}
}
