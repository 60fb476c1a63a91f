using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ALView : ALObject
{
	protected GameObject _gameObject;
	protected float _lastChildZIndex;
	protected ALView _superview;
	protected ArrayList _subviews;
	protected bool _userInteractionEnabled; //If true, we accept hit tests
	/// <summary>
	/// Layer given to GUI image and label objects.
	/// </summary>
	public int GUILayer1 = 8;
	
	public ALView(string name)
	{
		_subviews = new ArrayList();
		_lastChildZIndex = 0;
		_userInteractionEnabled = true;
		_gameObject = new GameObject(name);
		_gameObject.transform.localScale = new Vector3(1, 1, 1);
		// Views start hidden and are shown by AddSubview or by a navigation push.
		active = false;
	}
	
	public override void DestroyResources()
	{
		// Reverse order, since a child whose count reaches zero removes itself from _subviews.
		for(int i = _subviews.Count - 1; i >= 0; i--) {
			ALView aView = (ALView)_subviews[ i ];
			aView.Release();
		}
		if(_superview != null) {
			// Detaches us from the parent without releasing, as the parent's own count is handled
			// elsewhere.
			_superview.BasicRemoveSubview(this);
		}
		GameObject.Destroy(_gameObject);
	}
	
	public GameObject gameObject {
		get { return _gameObject; }
		set { _gameObject = value; }
	}
	
	public string name {
		get { return _gameObject.name; }
		set { _gameObject.name = value; }
	}
	
	public virtual bool active {
		get { return _gameObject.active; }
		set {
			// Children are also set explicitly so overrides such as ALButtonView.active run.
			_gameObject.SetActiveRecursively(value);
			for(int i = _subviews.Count - 1; i >= 0; i--) {
				ALView aView = (ALView)_subviews[ i ];
				aView.active = value;
			}
		}
	}
	
	public virtual float zIndex {
		get { return _gameObject.transform.localPosition.z; }
		set {
			Vector3 tempPosition = _gameObject.transform.localPosition;
			tempPosition.z = value;
			_gameObject.transform.localPosition = tempPosition;
			
			// Children are restacked 2 apart above us, e.g. z=100 gives children 102, 104, 106.
			_lastChildZIndex = value;
			foreach(ALView aView in _subviews) {
				_lastChildZIndex += 2;
				aView.zIndex = _lastChildZIndex;
			}
		}
	}
	
	public virtual bool is3DView {
		get { return false; }
	}
	
	public virtual ALView superview {
		get { return _superview; }
		set {
			_superview = value;
			if(_superview != null) {
				if(is3DView) {
					// 3D views are reparented under the shared 3D camera instead of the
					// superview's transform.
					AL3DViewCamera.sharedCamera.Add3DView(this);
				} else {
					_gameObject.transform.parent = _superview.gameObject.transform;
				}
			}
		}
	}
	
	//ALWAYS IN CO-ORDS FOR THE LOGICAL SCREEN SIZE (480, 320). Iphone-specific hack.
	public virtual Rect bounds {
		// Base views report an empty rect and ignore assignments.
		get { return new Rect(0, 0, 0, 0); }
		set { }
	}
		
	//If they want us gone just get us the hell out of there
	public void RemoveFromSuperview()
	{
		if(_superview == null) { return; }
		_superview.RemoveSubview(this);
	}
	
	protected void BasicRemoveSubview(ALView subview)
	{
		_subviews.Remove(subview);
		// Clearing superview does not undo the 3D camera parenting or the transform parent.
		subview.superview = null;
	}
	
	public void RemoveSubview(ALView subview)
	{
		BasicRemoveSubview(subview);
		// Gives back the retain taken in AddSubview.
		subview.Release();
	}
	
	public ArrayList Subviews {
		get { return _subviews; }
	}
	
	//Set up parenting, z index, and make sure we stay there
	public void AddSubview(ALView subview)
	{
		// Order matters: the superview must be set before zIndex so 3D views are parented before
		// positioning.
		subview.superview = this;
		_lastChildZIndex += 2;
		subview.zIndex = _lastChildZIndex;
		subview.active = active;
		// The parent takes its own reference; creators still hold theirs and should release it.
		subview.Retain();
		_subviews.Add(subview);
	}
	
	public bool userInteractionEnabled {
		get { return _userInteractionEnabled;  }
		set { _userInteractionEnabled = value; }
	}
	
	//Scene graph search for highlight detection. If any of our subviews
	//report that the point is contained within, we report that.
	public virtual ALView HitTest(Vector2 screenPosition)
	{
		if(!active) { return null; } //If we aren't visible, cut off the search
		ALView bestFitView = null;
		for(int i = 0; i < _subviews.Count; i++) {
			ALView aView = (ALView)_subviews[ i ];
			ALView hitView = aView.HitTest(screenPosition);
			if(hitView != null) {
				// Among hit children the one with the highest zIndex wins, as it is drawn in
				// front.
				if(bestFitView == null || bestFitView.zIndex < hitView.zIndex) {
					bestFitView = hitView;
				}
			}
		}
		if(bestFitView != null) { return bestFitView; }
		//If none of our subviews were hit, make sure we participate
		return _userInteractionEnabled && PointInside(screenPosition) ? this : null;
		
	}
	
	//Is the point contained within us?
	public virtual bool PointInside(Vector2 screenPosition)
	{
		return false;
	}
	
	//Touch delegate methods to be implemented by subclasses
	public virtual void TouchBegan(Vector2 touch) { }
	public virtual void TouchMoved(Vector2 touch) { }
	public virtual void TouchEnded(Vector2 touch) { }
	public virtual void TouchCanceled(Vector2 touch) { }
}
