/*
 * Reference counting that starts at 1. DestroyResources runs when Release brings the count to
 * zero; going below zero only logs.
 */
using UnityEngine;

public class ALObject
{
	protected int _retainCount = 1; public int retainCount { get { return _retainCount; } }
	
	public virtual void Retain()
	{
		_retainCount++;
	}
	
	public virtual void Release()
	{
		_retainCount--;
		if(retainCount < 0)  {
			Debug.LogError("Over released object!");
		} else if(retainCount == 0) {
			DestroyResources();
		}
	}
	
	public virtual void DestroyResources() {
		
	}	
}
