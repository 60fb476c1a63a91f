// Tests of the jobs started by a call: the stats graph, the AL toolkit and the CSV line split, through the game's own classes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CallJobTests
{
	[Fact]
	public void SetGraphData_builds_frame_ticks_fps_and_memory_submeshes_in_front_of_the_camera()
	{
		Engine.Fresh();
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent(typeof(Camera));
		cam.transform.position = new Vector3(5, 2, -10);
		var graph = (GraphRenderer)new GameObject("Graph").AddComponent(typeof(GraphRenderer));

		var fps = new float[10];
		var mem = new float[10];
		for (int i = 0; i < 10; i++) { fps[i] = 10 + i; mem[i] = 1000000 * (i + 1); }
		graph.SetGraphData(fps, mem);
		Player.Frame();

		Mesh mesh = ((MeshFilter)graph.GetComponent(typeof(MeshFilter))).mesh;
		Assert.NotNull(mesh);
		Assert.Same(cam.transform, graph.transform.parent);
		Assert.Equal(3, mesh.subMeshCount);
		// Frame: 4 sides + middle line; ticks at samples 0 and 5: 7 quads.
		Assert.Equal(7 * 6, mesh.GetTriangles(0).Length);
		// fps: one segment per sample; memory: the first segment has zero length and is skipped.
		Assert.Equal(10 * 6, mesh.GetTriangles(1).Length);
		Assert.Equal(9 * 6, mesh.GetTriangles(2).Length);
		Assert.Equal((7 + 10 + 9) * 4, mesh.vertexCount);
		Assert.Equal(28, mesh.GetTriangles(1).Min());
		Assert.Equal(68, mesh.GetTriangles(2).Min());
		Assert.Equal(103, mesh.GetTriangles(2).Max());
		Assert.All(mesh.vertices, v => Assert.Equal(10f, v.z));
		Vector3[] p = mesh.vertices;
		for (int s = 0; s < 3; s++)	// both triangles of every quad wind clockwise, facing the camera
		{
			int[] t = mesh.GetTriangles(s);
			for (int k = 0; k < t.Length; k += 3)
				Assert.True(Vector3.Cross(p[t[k + 1]] - p[t[k]], p[t[k + 2]] - p[t[k]]).z < 0f);
		}
	}

	// A screen with a root view; records what its buttons report.
	class ButtonScreen : ALViewController
	{
		public ALButtonView button;
		public readonly List<object> released = new List<object>();
		public override void LoadView()
		{
			_view = new ALView("Screen");
			button = new ALButtonView("OK", "OK", new Rect(100, 100, 80, 40));
			button.observer = this;
			_view.AddSubview(button);
		}
		public override void buttonWasReleased(object b) { released.Add(b); }
	}

	[Fact]
	public void button_on_a_pushed_view_controller_is_clicked_and_the_controller_popped()
	{
		Engine.Fresh();
		var root = new ButtonScreen();
		var nav = new ALNavigationController(null, root);
		var top = new ButtonScreen();
		nav.PushViewController(top);
		Assert.False(root.active);
		Assert.True(top.active);

		Engine.Mouse(140, 120, true);
		nav.Update();
		Engine.Mouse(140, 120, false);
		nav.Update();
		Assert.Equal(new object[] { top.button }, top.released);
		Assert.Empty(root.released);

		// A 3D model view goes under the shared orthographic 3D camera, centred on the screen.
		var model = new AL3DModelView("Ship", "Prefabs/Jump Ring", new Rect(300, 200, 0, 0));
		top.view.AddSubview(model);
		Assert.Same(model.gameObject, GameObject.Find("Jump Ring(Clone)"));	// an instance in the scene, not the prefab
		Assert.Equal("3D View Camera", model.gameObject.transform.parent.name);
		Assert.Equal(31, model.gameObject.layer);
		Assert.Equal(60f, model.gameObject.transform.localPosition.x);
		Assert.Equal(40f, model.gameObject.transform.localPosition.y);

		nav.PopViewController();
		Assert.True(root.active);
		Assert.False(top.active);
		Assert.Equal("OK", root.button.label);
		model.Release();
		Player.Frame();
		Assert.True(new AL3DModelView("Ring", "Prefabs/Jump Ring", new Rect(0, 0, 0, 0)).gameObject != null);	// the prefab outlives the view
	}

	[Fact]
	public void LineToArray_splits_at_commas_outside_quotes()
	{
		Assert.Equal(new[] { "12", "\"Artist, The\"", "Song" }, CSV.LineToArray("12,\"Artist, The\",Song"));
	}
}
