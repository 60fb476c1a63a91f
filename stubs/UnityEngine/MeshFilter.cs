// Stand-in for the Unity engine (UnityEngine.MeshFilter): holds the shared mesh; `mesh` gives this filter's own copy; written from the game's callers.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh sharedMesh { get => _mesh; set => _mesh = value; }
		public Mesh mesh
		{
			get
			{
				if (_mesh == null) _mesh = new Mesh();
				if (!ReferenceEquals(_mesh.instanceOwner, this))
				{
					var m = new Mesh(_mesh) { instanceOwner = this };
					if (!m.name.EndsWith(" Instance")) m.name += " Instance";
					_mesh = m;
				}
				return _mesh;
			}
			set => _mesh = value;
		}
	}
}
