/*
 * Draws an FPS graph and a memory graph as one mesh parented to the main camera, placed on a plane
 * CAMERA_DISTANCE in front of it so that screen pixel coordinates map directly onto the view. Each
 * LateUpdate clears the geometry and rebuilds it from the arrays passed to SetGraphData, turning
 * every segment into a quad through AddLine and AddScreenGeo. Segments go into one of three
 * batches: frame and grid in batch 0, FPS in batch 1, and memory in batch 2. UpdateGeo then joins
 * the batches into one mesh with three submeshes. Awake must run first, because it creates the
 * lists and the scale factors.
 */
using UnityEngine;
using System.Collections.Generic;

public class GraphRenderer : MonoBehaviour
{
	private float[] graphFps;
	private float[] graphMem;
	public Rect rect = new Rect(300, 20, 680, 80);
	public float fpsMin;
	public float fpsMax = 30;
	public float memMin;
	public float memMax = 20000000;
	private float fpsDanger = 15;
	
	private const float CAMERA_DISTANCE = 10.0f;
	
	protected bool         vertsChanged;         // flags so we can delay changes until we get around to calling UpdateGeo
	protected bool         uvsChanged;
	protected bool         colorsChanged;
	protected bool         vertCountChanged;
	protected bool         updateBounds;
	protected MeshFilter   meshFilter;           // link to the mesh filter
	protected MeshRenderer meshRenderer;
	protected Mesh         mesh;                 // our mesh
	List<Vector3>	vertices1;
	List<Vector3> vertices2;
	List<Vector3> vertices3;
	List<int> indices1;
	List<int> indices2;
	List<int> indices3;
	
	List<Vector3> combinedVertices;

	void Awake()
	{
		gameObject.AddComponent("MeshFilter");
		meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		mesh = meshFilter.mesh;

		transform.position = Camera.main.transform.position;
		transform.rotation = Camera.main.transform.rotation;
		transform.parent = Camera.main.transform;
		float angle = Camera.main.fieldOfView;
		// Angle times pi over 360 is half the field of view in radians, so scaleY is the
		// half-height of the view at distance 1. For example, a 60 degree field of view gives tan
		// 30° ≈ 0.577.
		scaleY = Mathf.Tan(angle*3.141590f/360);
		scaleX = scaleY * Camera.main.aspect;

		// The full pixel width maps onto the full view width at CAMERA_DISTANCE.
		screenScaleX = scaleX * 2 * CAMERA_DISTANCE / Screen.width;
		screenScaleY = scaleY * 2 * CAMERA_DISTANCE / Screen.height;

		vertices1 = new List<Vector3>();
		vertices2 = new List<Vector3>();
		vertices3 = new List<Vector3>();
		indices1 = new List<int>();
		indices2 = new List<int>();
		indices3 = new List<int>();
		
		combinedVertices = new List<Vector3>();
	}

	public void ClearGeo()
	{
		vertices1.Clear ();
		indices1.Clear ();
		vertices2.Clear ();
		indices2.Clear ();
		vertices3.Clear ();
		indices3.Clear ();
		vertCountChanged = true;
	}

	/// <summary>
	/// Batch 0, 1 or 2 picks the list; any other value adds nothing but still forces a rebuild.
	/// Incoming indices refer to this call's vertices, so they are offset by the batch's existing
	/// count. For example, if the batch already holds 4 vertices, indices 0..5 become 4..9.
	/// </summary>
	public void AddScreenGeo(int batch, Vector2[] vertices, int[] indices)
	{
		if(batch == 0) {
			int vertCount = vertices1.Count;
			foreach(Vector2 v2 in vertices) {
				Vector3 v3 = TransformScreenCoord(v2);
				vertices1.Add(v3);
			}
			foreach(int i in indices) {
				indices1.Add(i + vertCount);
			}
		}
		if(batch == 1) {
			int vertCount = vertices2.Count;
			foreach(Vector2 v2 in vertices) {
				Vector3 v3 = TransformScreenCoord(v2);
				vertices2.Add(v3);
			}
			foreach(int i in indices) {
				indices2.Add(i + vertCount);
			}
		}
		if(batch == 2) {
			int vertCount = vertices3.Count;
			foreach(Vector2 v2 in vertices) {
				Vector3 v3 = TransformScreenCoord(v2);
				vertices3.Add(v3);
			}
			foreach(int i in indices) {
				indices3.Add(i + vertCount);
			}
		}
		
		vertCountChanged = true;
	}

	public void AddLine(int batch, Vector2 p1, Vector2 p2, float thickness)
	{
		// pd is the segment direction rotated a quarter turn, giving the perpendicular along which
		// the quad is widened.
		Vector2 pd = new Vector2(p2.y - p1.y, p1.x - p2.x);
		// Segments shorter than one pixel are dropped, which also avoids dividing by a zero
		// magnitude.
		if(pd.magnitude < 1) {
			return;
		}
		// pd is rescaled to half the thickness, so the quad's two long edges are thickness pixels
		// apart.
		pd *= (0.5f * thickness / pd.magnitude);
		
		Vector2[] v = new Vector2[4];
		int[] i = new int[6];
		
		v[0] = p1 + pd;
		v[1] = p1 - pd;
		v[2] = p2 + pd;
		v[3] = p2 - pd;
		
		// The quad is split into two triangles, (0,1,2) and (1,3,2).
		i[0] = 0;
		i[1] = 1;
		i[2] = 2;
		i[3] = 1;
		i[4] = 3;
		i[5] = 2;

		AddScreenGeo(batch, v, i);
	}

	float scaleX;
	float scaleY;
	float screenScaleX;
	float screenScaleY;


	public Vector3 TransformNormalizedCoord(Vector2 inputCoord)
	{
	
		Vector3 outputCoord = new Vector3(inputCoord.x * scaleX, inputCoord.y * scaleY, CAMERA_DISTANCE);
		return outputCoord;
	}

	public Vector3 TransformScreenCoord(Vector2 inputCoord)
	{
	
		// Pixel (0,0) maps to the lower-left corner of the view at CAMERA_DISTANCE, and
		// (Screen.width, Screen.height) maps to the upper-right corner.
		Vector3 outputCoord = new Vector3(inputCoord.x * screenScaleX - CAMERA_DISTANCE*scaleX, inputCoord.y * screenScaleY - CAMERA_DISTANCE*scaleY, CAMERA_DISTANCE);
		return outputCoord;
	}
	
	private void UpdateGeo()
	{
		// A change in vertex count needs mesh.Clear and reassigned triangles. That full rebuild
		// also covers the other flags, so they are reset here.
		if(vertCountChanged) {
			vertCountChanged = false;
			colorsChanged = false;
			vertsChanged = false;
			uvsChanged = false;
			updateBounds = false;

			mesh.Clear();
			
			combinedVertices.Clear();
			combinedVertices.AddRange(vertices1);
			combinedVertices.AddRange(vertices2);
			combinedVertices.AddRange(vertices3);
			
			mesh.vertices = combinedVertices.ToArray();
			mesh.subMeshCount = 3;
			mesh.SetTriangles(indices1.ToArray(), 0);
			
			List<int> shiftedIndices;
			
			// Submesh 1 indices are shifted by the count of batch 0, and submesh 2 indices by the
			// combined count of batches 0 and 1.
			int combinedCount = vertices1.Count;
			shiftedIndices = new List<int>(indices2);
			for(int i = 0; i < indices2.Count; i ++) {
				shiftedIndices[i] += combinedCount;
			}
			mesh.SetTriangles(shiftedIndices.ToArray(), 1);
			
			combinedCount += vertices2.Count;
			shiftedIndices = new List<int>(indices3);
			for(int i = 0; i < indices3.Count; i ++) {
				shiftedIndices[i] += combinedCount;
			}
			mesh.SetTriangles(shiftedIndices.ToArray(), 2);
		}
		else {	
			if(vertsChanged)
			{
				vertsChanged = false;
				
				combinedVertices.Clear();
				combinedVertices.AddRange(vertices1);
				combinedVertices.AddRange(vertices2);
				combinedVertices.AddRange(vertices3);
				mesh.vertices = combinedVertices.ToArray();
			}
			
			if(updateBounds) 
				mesh.RecalculateBounds();
		}
	}

	void LateUpdate ()
	{

		rect.xMin = Screen.width * 0.3f;
		rect.xMax = Screen.width * 0.99f;
		rect.yMin = Screen.height * 0.70f;
		rect.yMax = Screen.height * 0.99f;
		
		// This replaces the values assigned just above. On a 1000x500 screen the rect spans x
		// 300..990 and y 350..495.
		rect = new Rect(Screen.width * 0.3f, Screen.height * 0.70f, Screen.width * 0.69f, Screen.height * 0.29f);
		
		
		Vector2 p00 = new Vector2(rect.xMin, rect.yMax);
		Vector2 p10 = new Vector2(rect.xMax, rect.yMax);
		Vector2 p01 = new Vector2(rect.xMin, rect.yMin);
		Vector2 p11 = new Vector2(rect.xMax, rect.yMin);
		Vector2 left = (p00 + p01) * 0.5f;
		Vector2 right = (p10 + p11) * 0.5f;
		
		
		// The frame and midline are drawn only when at least one data array is set, since the
		// geometry is rebuilt from scratch every frame.
		if(graphFps != null || graphMem != null) {
			ClearGeo();
			
			AddLine(0, p00, p10, 1);
			AddLine(0, p10, p11, 1);
			AddLine(0, p11, p01, 1);
			AddLine(0, p01, p00, 1);
			AddLine(0, left, right, 1);
		}
		
		if(graphFps != null) {
			int count = graphFps.Length;
			// Only the last 40 samples are shown. With 100 samples, start is 60, and offsets
			// (i+1-start)*step reach 40*step, which is the full width.
			int start = count - 40;
			if(start < 0) {
				start = 0;
			}
			float step = rect.width / 40.0f;
			
			float fps = graphFps[start];

			fps = Mathf.Min(fps, fpsMax);
			Vector2 p100 = new Vector2(rect.xMin, rect.yMin + (fps - fpsMin) / (fpsMax) * rect.height);
			
			for(int i = start; i < count; i ++) {
				fps = graphFps[i];
				fps = Mathf.Clamp(fps, 0, fpsMax);
				// With fpsMin 0 and fpsMax 30, a value of 15 lands at mid-height. Vertical grid
				// lines are drawn at every index divisible by 5.
				Vector2 p1 = new Vector2(rect.xMin + (i + 1 - start) * step, rect.yMin + (fps - fpsMin) / fpsMax * rect.height);
				AddLine(1, p100, p1, 2);
				p100 = p1;
				
				if(i%5 == 0) {
					Vector2 b0 = new Vector2(rect.xMin + (i + 1 - start) * step, rect.yMin);
					Vector2 b1 = new Vector2(rect.xMin + (i + 1 - start) * step, rect.yMax);
					
					AddLine(0, b0, b1, 1);
				}
			}
		}
		
		if(graphMem != null) {
			int count = graphMem.Length;
			int start = count - 40;
			if(start < 0) {
				start = 0;
			}
			float step = rect.width / 40.0f;
			
			Vector2 p100 = new Vector2(rect.xMin, rect.yMin + (graphMem[start] - memMin) / (memMax) * rect.height);
			for(int i = start; i < count; i ++) {
				float mem = graphMem[i];
				mem = Mathf.Clamp(mem, 0, memMax);
				// This uses (i - start), so the first segment has zero length when the first value
				// lies within 0..memMax, and AddLine skips it.
				Vector2 p1 = new Vector2(rect.xMin + (i - start) * step, rect.yMin + (mem - memMin) / memMax * rect.height);
				AddLine(2, p100, p1, 2);
				p100 = p1;
			}
		}
		
		UpdateGeo();
	}
	
	/// <summary>
	/// The arrays are stored as given and drawn on the next LateUpdate; passing null hides that
	/// graph.
	/// </summary>
	public void SetGraphData(float[] fps, float[] memory)
	{
		graphFps = fps;
		graphMem = memory;
	}
}
