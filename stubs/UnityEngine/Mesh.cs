// Stand-in for the Unity engine (UnityEngine.Mesh): vertex/normal/uv arrays and per-submesh triangle lists; no GPU; written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		List<int[]> _sub = new List<int[]> { new int[0] };
		internal Object instanceOwner;   // the MeshFilter this is the per-owner copy of

		public Mesh() { name = ""; }
		internal Mesh(Mesh src) : this()
		{
			name = src.name; _vertices = src.vertices; _normals = src.normals; _uv = src.uv; _uv2 = src.uv2; _colors = src.colors;
			_sub = new List<int[]>(); foreach (var t in src._sub) _sub.Add((int[])t.Clone());
		}

		internal override Object CloneAsset() => new Mesh(this);
		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
		public Vector3[] vertices { get => Copy(_vertices); set => _vertices = Copy(value); }
		public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
		public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
		public Vector2[] uv2 { get => Copy(_uv2); set => _uv2 = Copy(value); }
		public Color[] colors { get => Copy(_colors); set => _colors = Copy(value); }
		public int vertexCount => _vertices.Length;

		public int[] triangles
		{
			get { var all = new List<int>(); foreach (var t in _sub) all.AddRange(t); return all.ToArray(); }
			set { _sub = new List<int[]> { Copy(value) }; }
		}
		public int subMeshCount
		{
			get => _sub.Count;
			set { int n = Math.Max(1, value); while (_sub.Count > n) _sub.RemoveAt(_sub.Count - 1); while (_sub.Count < n) _sub.Add(new int[0]); }
		}
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= _sub.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
			_sub[submesh] = Copy(triangles);
		}
		public int[] GetTriangles(int submesh) => submesh >= 0 && submesh < _sub.Count ? Copy(_sub[submesh]) : new int[0];

		public void Clear()
		{
			_vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _uv2 = new Vector2[0]; _colors = new Color[0];
			for (int i = 0; i < _sub.Count; i++) _sub[i] = new int[0];
		}
		/// <summary>
		/// Does nothing in this stub; Unity recomputes the mesh bounds from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
		/// <summary>
		/// Does nothing in this stub; Unity's Optimize may reorder the mesh's triangles and
		/// vertices for faster drawing.
		/// </summary>
		public void Optimize() { }
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			foreach (var t in _sub)
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					int a = t[i], b = t[i + 1], c = t[i + 2];
					if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
					Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
					n[a] += f; n[b] += f; n[c] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}

		// Axis-aligned bounds of the vertices in mesh space (min, max).
		internal void GetBounds(out Vector3 min, out Vector3 max)
		{
			if (_vertices.Length == 0) { min = max = Vector3.zero; return; }
			min = max = _vertices[0];
			foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
		}
	}
}
