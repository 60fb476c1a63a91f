// Stand-in for the Unity engine (UnityEngine.Renderer): material slots and flags; `material` gives this renderer's own copy; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get => _materials.Length > 0 ? _materials[0] : null;
			set { var a = _materials.Length == 0 ? new Material[1] : (Material[])_materials.Clone(); a[0] = value; _materials = a; }
		}
		public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = value == null ? new Material[0] : (Material[])value.Clone(); }

		Material Own(int i)
		{
			var m = _materials[i];
			if (m == null || ReferenceEquals(m.instanceOwner, this)) return m;
			var copy = new Material(m) { instanceOwner = this };
			if (!copy.name.EndsWith(" (Instance)")) copy.name += " (Instance)";
			var a = (Material[])_materials.Clone(); a[i] = copy; _materials = a;   // copy-on-write: clones may share the array
			return copy;
		}
		public Material material
		{
			get => _materials.Length > 0 ? Own(0) : null;
			set => sharedMaterial = value;
		}
		public Material[] materials
		{
			get { for (int i = 0; i < _materials.Length; i++) Own(i); return (Material[])_materials.Clone(); }
			set => sharedMaterials = value;
		}
	}
}
