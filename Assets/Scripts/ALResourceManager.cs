using System;
using System.Collections;
using UnityEngine;

public class ALResourceManager
{
	/// <summary>
	/// Lazily created singleton; ResetSharedResourceManager drops it without releasing any tracked
	/// resources.
	/// </summary>
	protected static ALResourceManager _sharedResourceManager;
	
	protected Hashtable _loadedResourcesByPath;
	protected Hashtable _loadedResourcesByResource;

	protected ALResourceManager()
	{
		_loadedResourcesByPath = new Hashtable();
		_loadedResourcesByResource = new Hashtable();
	}

	public static ALResourceManager sharedResourceManager
	{
		get {
			if(_sharedResourceManager == null) {
				_sharedResourceManager = new ALResourceManager();
			}
			return _sharedResourceManager;
		}
	}
	
	public static void ResetSharedResourceManager()
	{
		_sharedResourceManager = null;
	}
	
	//Returns the requested resource. If the request is for a resource we already know about, the reference
	//count is incremented.
	public UnityEngine.Object GetResource(string path)
	{
		// Null and empty paths return null without logging or tracking.
		if(path == null) { return null; }
		if(path.Length == 0) { return null; }
		
		//If we have already loaded this, increment the reference count and return
		ALResourceInfo resourceInfo = (ALResourceInfo)_loadedResourcesByPath[path];
		if(resourceInfo != null) {
			// A repeat request for a path shares the loaded object and adds one reference, so
			// every GetResource needs a matching ReleaseResource.
			resourceInfo.Retain();
			return resourceInfo.resource;
		}
		
		//Otherwise, try to load it from disk
		UnityEngine.Object resource = Resources.Load(path);
		// Failed loads are not cached, so each later request retries the disk load.
		if(resource == null) {
			Debug.LogError("Couldn't load resource at path: " + path);
			return null;
		}
		
		//Now set up the resource info structure and keep track of it
		resourceInfo = new ALResourceInfo();
		resourceInfo.path = path;
		resourceInfo.resource = resource;
		// The new info starts at count 1 for this caller; both maps point at it so release can
		// look it up by object.
		_loadedResourcesByPath[path] = resourceInfo;
		_loadedResourcesByResource[resource] = resourceInfo;
		
		//Return the resource we loaded
		return resource;
	}
	
	//Decrements the reference count on our resource. If the reference count hits 0, we throw
	//the resource away.
	public void ReleaseResource(UnityEngine.Object resource)
	{
		if(resource == null) { return; }
		
		ALResourceInfo resourceInfo = (ALResourceInfo)_loadedResourcesByResource[resource];
		// Objects not obtained through GetResource are ignored here.
		if(resourceInfo == null) { return; }
		resourceInfo.Release();
		
		// Only when the count reaches zero are both map entries dropped, so the next request
		// reloads from disk.
		if(resourceInfo.retainCount == 0) {
			_loadedResourcesByPath.Remove(resourceInfo.path);
			_loadedResourcesByResource.Remove(resource);
		}
	}
}
