/*
 * Pairs one loaded resource with its path under an ALObject count; at zero only the reference is
 * dropped.
 */
using UnityEngine;

public class ALResourceInfo : ALObject
{
	protected Object _resource;
	protected string _path;

	public Object resource {
		get { return _resource; }
		set { _resource = value; }
	}
	
	public string path {
		get { return _path; }
		set { _path = value; }
	}
	
	public override void DestroyResources() {
		_resource = null;
	}
}
