/*
 * Provides a single orthographic camera, created on first use, that survives scene loads and draws
 * 3D views over the rest of the scene. Add3DView parents a view under this camera and moves it to
 * layer 31, the only layer the camera renders.
 */
using UnityEngine;
using System;

public class AL3DViewCamera : ALObject
{
	GameObject _cameraGameObject;
	protected static AL3DViewCamera _sharedCamera;
	
	public AL3DViewCamera()
	{
		_cameraGameObject = new GameObject("3D View Camera");
		UnityEngine.Object.DontDestroyOnLoad(_cameraGameObject);
		Camera theCamera = (Camera)_cameraGameObject.AddComponent(typeof(Camera));
		UnityEngine.Object.DontDestroyOnLoad(theCamera);
		theCamera.orthographic = true;
		theCamera.orthographicSize = Screen.height/2f;
		theCamera.nearClipPlane = 0.1f;
		theCamera.farClipPlane = 2000f;
		theCamera.clearFlags = CameraClearFlags.Nothing;
		theCamera.depth = 31;
		// int.MinValue has only bit 31 set, so the mask selects layer 31 alone.
		theCamera.cullingMask = int.MinValue;
	}
	
	public static AL3DViewCamera sharedCamera
	{
		get {
			if(_sharedCamera == null) {
				_sharedCamera = new AL3DViewCamera();
			}
			return _sharedCamera;
		}
	}
	
	public void Add3DView(ALView aView)
	{
		aView.gameObject.transform.parent = _cameraGameObject.transform;
		aView.gameObject.layer = 31;
		aView.active = true;
	}
}
