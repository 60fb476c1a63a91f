// Stand-in for the Unity engine: what a coroutine waits on (WWW, AsyncOperation, AssetBundleRequest) until it is done.
namespace UnityEngine
{
	internal interface IPending
	{
		bool isDone { get; }
	}
}
