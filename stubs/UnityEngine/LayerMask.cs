// Stand-in for the Unity engine (UnityEngine.LayerMask): a 32-bit layer mask; written from Unity's documented behaviour.
namespace UnityEngine
{
	public struct LayerMask
	{
		int _mask;

		public int value { get => _mask; set => _mask = value; }
		public static implicit operator int(LayerMask m) => m._mask;
		public static implicit operator LayerMask(int i) => new LayerMask { _mask = i };
	}
}
