/*
 * Shows a texture as a GUITexture placed in pixels scaled from a 480x320 layout, and can turn
 * itself once into a textured quad mesh so it can rotate and be depth sorted. Textures are
 * borrowed from the shared resource manager, and SetImage, SetTexture and DestroyResources hand
 * the held texture back to it before replacing or dropping it. While the GUITexture is enabled it
 * holds the texture and the bounds. After switchTo3DView the mesh renderer holds the texture and
 * the GUITexture is disabled.
 */
using UnityEngine;

//Sizes of: Screen.width = 480, Screen.height = 320
//This game is designed for those screen sizes
//So these values should remain the same :)
public class ALImageView : ALView
{
	public Texture texture;
	
	protected bool _is3DView;
	/// <summary>
	/// Resource path of the current texture, or null after SetTexture; SetImage compares against it
	/// to skip reloads.
	/// </summary>
	protected string _path;
	/// <summary>
	/// Rotation pivot in pixels from the image's lower-left corner; it is read only when the mesh
	/// is built, so set it before the first rotation.
	/// </summary>
	protected Vector2 _rotationOrigin = new Vector2(0, 0);
	
	public ALImageView(string name, string path, Rect bounds) : base(name)
	{
		// A zero scale makes the GUITexture take its size and position from pixelInset alone.
		_gameObject.transform.localScale = Vector3.zero;
		_gameObject.AddComponent(typeof(GUITexture));
		
		//Do some crude adjusting for iPhone retina (480x320) and others (960x640, iPad 2048x1536)
		Vector2 factor = new Vector2(Screen.width/480.0f, Screen.height/320.0f);
		// Example: on a 960x640 screen the factor is (2,2), so bounds (10,20,100,50) become
		// (20,40,200,100).
		Rect scaledBounds = new Rect(bounds.x * factor.x, bounds.y * factor.y, bounds.width * factor.x, bounds.height * factor.y);
		_gameObject.guiTexture.pixelInset = scaledBounds;
		_gameObject.layer = GUILayer1;
	
		SetImage(path);
		userInteractionEnabled = false;
	}
	
	public float rotation {
		get {
			return _gameObject.transform.localRotation.eulerAngles.z;
		}
		set {
			// The first rotation assignment builds the mesh; later assignments only change the z
			// angle.
			if(!is3DView) {
				_is3DView = true;
				switchTo3DView();
			}
			_gameObject.transform.localRotation = Quaternion.Euler(0, 0, value);
		}
	}
	
	public Color tint {
		get {
			return _gameObject.guiTexture.color;
		}
		set {
			_gameObject.guiTexture.color = value;
		}
	}
	
	public override bool is3DView {
		get { return _is3DView; }
	}
	
	//Get/Set Rotation Origin value
	public Vector2 rotationOrigin {
		get { return _rotationOrigin; }
		set { _rotationOrigin = value; }
	}
	
	//PERMANENTLY switches this image view to 3D, necessary to allow zIndex detection.
	//This cannot be undone for normal image views.
	public void switchTo3DView()
	{
		_is3DView = true;
		//USE ORIGINAL PIXELINSET FOR MESH GENERATION
		Rect savedPixelInset = _gameObject.guiTexture.pixelInset;
		// Places the transform at the inset's lower-left corner, measured from the screen centre,
		// so the rotationOrigin point of the quad sits there.
		_gameObject.transform.localPosition = new Vector3(savedPixelInset.x - Screen.width/2f, savedPixelInset.y - Screen.height/2f, 0.1f);
		_gameObject.transform.localScale = Vector3.one;
		
		Mesh imageMesh = new Mesh();
		// Corners are shifted by rotationOrigin so rotation turns about that point; with a 200x100
		// inset and origin (100,50) the quad spans -100..100 by -50..50 and turns about its
		// centre.
		Vector3[] vertices = new Vector3[] {
			new Vector3(savedPixelInset.width - _rotationOrigin.x, savedPixelInset.height - rotationOrigin.y, 0f),   //Upper right
			new Vector3(savedPixelInset.width - _rotationOrigin.x, -rotationOrigin.y, 0f),     //Lower right
			new Vector3(-rotationOrigin.x,                   -rotationOrigin.y, 0f),     //Lower left
			new Vector3(-rotationOrigin.x,                   savedPixelInset.height - rotationOrigin.y, 0f)   //upper left
		};
		Vector2[] uv = new Vector2[] {
			new Vector2(1, 1),
			new Vector2(1, 0),
			new Vector2(0, 0),
			new Vector2(0, 1)
		};
		Vector3[] normals = new Vector3[] {
			new Vector3(1f,1f,1f),
			new Vector3(1f,1f,1f),
			new Vector3(1f,1f,1f),
			new Vector3(1f,1f,1f)
		};
		// Two triangles, 0-1-2 and 2-3-0, cover the quad using the four shared corners.
		int[] indices = new int[] { 0, 1, 2, 2, 3, 0 };
		
		imageMesh.vertices = vertices;
		imageMesh.normals = normals;
		imageMesh.uv = uv;
		imageMesh.triangles = indices;
		
		MeshFilter meshFilter = (MeshFilter)_gameObject.GetComponent(typeof(MeshFilter));
		if(meshFilter == null) {
			meshFilter = (MeshFilter)_gameObject.AddComponent(typeof(MeshFilter));
		}
		meshFilter.mesh = imageMesh;
		
		//Check for MeshRendering component, otherwise add it to render the mesh
		MeshRenderer meshRenderer = (MeshRenderer)_gameObject.GetComponent(typeof(MeshRenderer));
		if(meshRenderer == null) {
			meshRenderer = (MeshRenderer)_gameObject.AddComponent(typeof(MeshRenderer));
		}
		
		meshRenderer.material.mainTexture = texture;
		meshRenderer.material.shader = (Shader)Resources.Load("Blend-NoLighting");
		meshRenderer.material.SetColor("_Color", Color.white);
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		
		_gameObject.transform.localRotation = Quaternion.identity;
		// With the GUITexture disabled, SetImage, SetTexture and bounds take their mesh and
		// base-view branches from here on.
		_gameObject.guiTexture.enabled = false;
	}
	
	public override bool PointInside(Vector2 screenPosition)
	{
		return _gameObject.guiTexture.GetScreenRect().Contains(screenPosition);
	}
	
	/// <summary>
	/// Grows the screen rectangle by extra_margin on each side. With xMax 50 and a margin of 5, x =
	/// 53 still counts as inside.
	/// </summary>
	public bool PointInside(Vector2 screenPosition, Vector2 extra_margin)
	{
		Rect testRect = _gameObject.guiTexture.GetScreenRect();
		
		if(screenPosition.x + extra_margin.x < testRect.xMin) {
			return false;
		}
		if(screenPosition.x - extra_margin.x > testRect.xMax) {
			return false;
		}
		if(screenPosition.y + extra_margin.y < testRect.yMin) {
			return false;
		}
		if(screenPosition.y - extra_margin.y > testRect.yMax) {
			return false;
		}
		return true;
	}
	
	public void SetImage(string path)
	{     
		//Skip redundant
		if(path == _path) { return; }
	
		//Release the old texture before we aquire the new one
		if(_path != null && texture != null) {
			// Only a texture that was loaded by path is handed back here.
			ALResourceManager.sharedResourceManager.ReleaseResource(texture);
			texture = null;
		}
	
		// If the load fails, the method logs and returns before _path is updated, and texture
		// stays null.
		texture = (Texture)ALResourceManager.sharedResourceManager.GetResource(path);
		if(!texture) {
			Debug.LogError("Texture doesn't exist: " + path + "!");
			return;
		}
		_path = path;

        //gui texture
		if(_gameObject.guiTexture.enabled) {
			// Whichever of the GUITexture or the mesh renderer is in use receives the new texture.
			_gameObject.guiTexture.texture = texture;
		}
        //mesh
        else if(_gameObject.renderer != null)
        {
            _gameObject.renderer.material.mainTexture = texture;
        }
	}
	
	public void SetTexture(Texture newTexture)
	{
		if(texture != null) {
			// The old texture is released whatever its source; the manager ignores objects it did
			// not load.
			ALResourceManager.sharedResourceManager.ReleaseResource(texture);
			texture = null;
		}
		texture = newTexture;
		// Clearing the path means any later SetImage call loads afresh instead of being skipped.
		_path = null;
		
		if(_gameObject.guiTexture.enabled) {
			_gameObject.guiTexture.texture = texture;
		} else if(_gameObject.renderer != null) {
			_gameObject.renderer.material.mainTexture = texture;
		}
	}
	
	public override void DestroyResources()
	{
		ALResourceManager.sharedResourceManager.ReleaseResource(texture);
		texture = null;
		base.DestroyResources();
	}
	
	public override Rect bounds {
		get {
			// In GUI mode the bounds are the pixelInset in scaled screen pixels; after the switch
			// they come from the base view.
			if(_gameObject.guiTexture.enabled) {
				return _gameObject.guiTexture.pixelInset;
			}
			return base.bounds;
		}
		set {
			if(_gameObject.guiTexture.enabled) {
				_gameObject.guiTexture.pixelInset = value;
			} else {
				base.bounds = value;
			}
		}
	}
}
