// Stand-in for the Unity engine's model import: a Wavefront OBJ becomes a GameObject with MeshFilter (shared mesh) + MeshRenderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	internal static class ObjLoader
	{
		public static GameObject Load(string name, byte[] bytes)
		{
			Mesh mesh = ParseMesh(Encoding.UTF8.GetString(bytes), out var matNames);
			mesh.name = name;
			using (Player.Building())
			{
				var go = new GameObject(name);
				var mf = (MeshFilter)go.AddComponent(typeof(MeshFilter));
				mf.sharedMesh = mesh;
				var mr = (MeshRenderer)go.AddComponent(typeof(MeshRenderer));
				var mats = new Material[matNames.Count];
				for (int i = 0; i < mats.Length; i++) mats[i] = new Material { name = matNames[i] };
				mr.sharedMaterials = mats;
				go.MarkAsAsset();
				return go;
			}
		}

		// Vertices keep the OBJ's "v" order (vertex i = i-th v) when each position is used with one uv/normal;
		// other uv/normal combinations of a position are appended as extra vertices. Faces are fan-triangulated;
		// each "usemtl" starts a submesh. Coordinates are taken as they are (no axis flip).
		public static Mesh ParseMesh(string text, out List<string> materials)
		{
			var ci = CultureInfo.InvariantCulture;
			var pos = new List<Vector3>(); var uvs = new List<Vector2>(); var nrm = new List<Vector3>();
			var subs = new List<List<(int v, int t, int n)>>(); materials = new List<string>();
			List<(int v, int t, int n)> cur = null;
			foreach (var raw in text.Split('\n'))
			{
				string line = raw.Trim(); int hash = line.IndexOf('#'); if (hash >= 0) line = line.Substring(0, hash).Trim();
				if (line.Length == 0) continue;
				var p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				float F(int i) => i < p.Length ? float.Parse(p[i], ci) : 0f;
				switch (p[0])
				{
					case "v": pos.Add(new Vector3(F(1), F(2), F(3))); break;
					case "vt": uvs.Add(new Vector2(F(1), F(2))); break;
					case "vn": nrm.Add(new Vector3(F(1), F(2), F(3))); break;
					case "usemtl":
						string m = p.Length > 1 ? p[1] : "Default";
						if (cur != null && cur.Count == 0) materials[materials.Count - 1] = m;
						else { cur = new List<(int, int, int)>(); subs.Add(cur); materials.Add(m); }
						break;
					case "f":
						if (cur == null) { cur = new List<(int, int, int)>(); subs.Add(cur); materials.Add("Default"); }
						var corner = new List<(int, int, int)>();
						for (int i = 1; i < p.Length; i++)
						{
							var k = p[i].Split('/');
							int Idx(int j, int count) => j < k.Length && k[j].Length > 0 ? (int.Parse(k[j], ci) is int x && x < 0 ? count + x : x - 1) : -1;
							corner.Add((Idx(0, pos.Count), Idx(1, uvs.Count), Idx(2, nrm.Count)));
						}
						for (int i = 1; i + 1 < corner.Count; i++) { cur.Add(corner[0]); cur.Add(corner[i]); cur.Add(corner[i + 1]); }
						break;
				}
			}
			var primary = new (int t, int n)?[pos.Count];
			var extra = new Dictionary<(int, int, int), int>();
			var outV = new List<Vector3>(pos); var outT = new List<Vector2>(new Vector2[pos.Count]); var outN = new List<Vector3>(new Vector3[pos.Count]);
			var tris = new List<int[]>();
			foreach (var s in subs)
			{
				var t = new int[s.Count];
				for (int i = 0; i < s.Count; i++)
				{
					var (v, ti, ni) = s[i];
					if (v < 0 || v >= pos.Count) throw new FormatException("OBJ face refers to a missing vertex");
					Vector2 uv = ti >= 0 && ti < uvs.Count ? uvs[ti] : Vector2.zero; Vector3 n = ni >= 0 && ni < nrm.Count ? nrm[ni] : Vector3.zero;
					if (primary[v] == null) { primary[v] = (ti, ni); outT[v] = uv; outN[v] = n; t[i] = v; }
					else if (primary[v].Value == (ti, ni)) t[i] = v;
					else if (extra.TryGetValue((v, ti, ni), out int e)) t[i] = e;
					else { t[i] = extra[(v, ti, ni)] = outV.Count; outV.Add(pos[v]); outT.Add(uv); outN.Add(n); }
				}
				tris.Add(t);
			}
			if (tris.Count == 0) { tris.Add(new int[0]); materials.Add("Default"); }
			var mesh = new Mesh { vertices = outV.ToArray(), uv = outT.ToArray(), normals = outN.ToArray(), subMeshCount = tris.Count };
			for (int i = 0; i < tris.Count; i++) mesh.SetTriangles(tris[i], i);
			if (nrm.Count == 0) mesh.RecalculateNormals();
			return mesh;
		}
	}
}
