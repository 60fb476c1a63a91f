// Stand-in for the Unity engine (UnityEngine.AssetBundleRequest): an AssetBundle.LoadAsync result; the load is done at once.
namespace UnityEngine
{
	public sealed class AssetBundleRequest : IPending
	{
		readonly Object _asset;
		internal AssetBundleRequest(Object asset) { _asset = asset; }
		public Object asset => _asset;
		public bool isDone => true;
		public float progress => 1f;
	}
}
