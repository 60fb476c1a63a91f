using UnityEngine;
using System;

//Wrapper class to create "button" views with touch support, and optional continuous touch support
public class ALImageButtonView : ALView
{
	protected ALImageView imageView;

	//0 = Default, 1 = Touch Down, 2 = Confirmed (to be used for double confirm animations
	protected int _state;
	protected bool _continuous;
	protected ALButtonViewObserver _observer;
	protected Rect _hitArea;

	public ALImageButtonView(string name, string path, Rect bounds) : base(name)
	{
		//Do some crude adjusting for iPhone retina (480x320) and others (960x640, iPad 2048x1536)
		Vector2 factor = new Vector2(Screen.width/480.0f, Screen.height/320.0f);
		Rect scaledBounds = new Rect(bounds.x * factor.x, bounds.y * factor.y, bounds.width * factor.x, bounds.height * factor.y);
		_hitArea = scaledBounds;
		
		// A null path leaves no image, and SetImage, SetTint and SetTexture will then fail.
		if(path != null) {
			imageView = new ALImageView("Image", path, bounds);
			AddSubview(imageView);
		}
		_state = 0;
		// By default moving out and back in does not fire events.
		continuous = false;
		userInteractionEnabled = true;
	}
	
	public bool continuous {
		get { return _continuous; }
		set { _continuous = value; }
	}
	
	public ALButtonViewObserver observer {
		get { return _observer; }
		set { _observer = value; }
	}
	
	public Rect hitArea {
		get { return _hitArea; }
		set { _hitArea = value; }
	}
	
	public override void DestroyResources()
	{
		// Releases the creation reference; AddSubview's reference is dropped by base teardown.
		if(imageView != null) {
			imageView.Release();
			imageView = null;
		} //We don't have to check for _path or retain, the release will take care of that.
		base.DestroyResources();
	}
    
    public void SetImage(string path)
    {
        imageView.SetImage(path);
    }
    
    public void SetTint(Color tintvalue)
    {
       imageView.tint = tintvalue; 
    }
    
    public void SetTexture(Texture texture)
    {
        imageView.SetTexture(texture);
    }
    
	//Default to the rect of our bounds for hit testing
	public override bool PointInside(Vector2 screenPosition)
	{
		return _hitArea.Contains(screenPosition);
	}
	
	//Switch any image hit to us
	public override ALView HitTest(Vector2 screenPosition)
	{
		ALView hitView = base.HitTest(screenPosition);
		// Image hits are reported as this button so it gets the touch events.
		if(imageView != null && hitView == imageView) {
			return this;
		}
		return hitView;
	}
	
	//Touch delegate methods to be implemented by subclasses. Keep track of touch state, and if we are continuous, keep
	//track of if our point is not contained, to send a button release event, and then if they come back and re-contain the point
	//and we are off, send a button press event, complimented by the other regular button actions.
	public override void TouchBegan(Vector2 touch)
	{
		if(!_userInteractionEnabled) { return; }
		// With no observer the state stays 0, so later moves and releases do nothing.
		if(PointInside(touch) && _observer != null) {
			_state = 1;
			_observer.buttonWasPressed(this);
		}
	}
	
	public override void TouchMoved(Vector2 touch)
	{
		if(!_userInteractionEnabled) { return; }
		// Continuous buttons report a release on leaving the hit area and a press on re-entering.
		if(continuous && _state == 1 && !PointInside(touch)) {
			if(_observer != null) {	
				// State changes only with an observer, so events stay paired with what it was
				// told.
				_state = 0;
				_observer.buttonWasReleased(this);
			}
			
		} else if(continuous && _state == 0 && PointInside(touch) && _observer != null) {		
			_state = 1;
			_observer.buttonWasPressed(this); //Optimize, state change -> press, same state move -> hold!
		}
	}
	
	public override void TouchEnded(Vector2 touch)
	{
		if(!_userInteractionEnabled) { return; }
		// Lifting outside the area leaves the state at 1 with no release sent, so the next press
		// starts from there.
		if(_state == 1 && PointInside(touch) && _observer != null) {
			_state = 0;
			_observer.buttonWasReleased(this);
		}
	}
}
