using UnityEngine;
using System;

//Wrapper class to create "button" views, with a white label and highlight support.
public class ALButtonView : ALView
{
	protected ALImageView imageView;
	protected ALLabelView labelView;
	
	protected ALButtonViewObserver _observer;
	protected Rect _hitArea;

	public ALButtonView(string name, string label, Rect bounds) : this(name, label, bounds, "_fonts/RussellSquare") {
	}
	
	protected Color _normalTextColor = new Color(0.8156863f, 0.88235295f, 0.87058824f);
	protected Color _highlightTextColor = Color.red;
	protected bool _drawsBackground = true;
	
	public ALButtonView(string name, string label, Rect bounds, string fontName) : base(name)
	{
		string device = "iphone";
		// Only first generation iPads use the ipad background art.
		if(iPhoneSettings.generation == iPhoneGeneration.iPad1Gen) {
			device = "ipad";
		}
		
        //Do some crude adjusting for iPhone retina (480x320) and others (960x640, iPad 2048x1536)
		Vector2 factor = new Vector2(Screen.width/480.0f, Screen.height/320.0f);
		Rect scaledBounds = new Rect(bounds.x * factor.x, bounds.y * factor.y, bounds.width * factor.x, bounds.height * factor.y);
		// The hit area is in real screen pixels, while child views receive the unscaled bounds and
		// scale themselves.
		_hitArea = scaledBounds;
		
		imageView = new ALImageView("Background", "_GUI/" + device + "/Back_Button", bounds);
		// Enabled so the background can be hit, which HitTest reports as this button.
		imageView.userInteractionEnabled = true;
		AddSubview(imageView);
		labelView = new ALLabelView("Label", label, bounds, fontName);
		// The label is recoloured on touch, so its starting colour must be the normal one.
		labelView.color = normalTextColor;
		AddSubview(labelView);
		userInteractionEnabled = true;
	}
	
	public ALButtonViewObserver observer {
		get { return _observer; }
		set { _observer = value; }
	}
	
	public Color normalTextColor {
		get { return _normalTextColor; }
		set {
			_normalTextColor = value;
			labelView.color = value;
		}
	}

	public Color highlightTextColor {	
		get { return _highlightTextColor; }
		set { _highlightTextColor = value; }
	}
	
	public bool drawsBackground {
		get { return _drawsBackground; }
		set {
			_drawsBackground = value;
			if(imageView != null) {
				imageView.active = _drawsBackground;
			}
		}
	}
	
	public override bool active {
		get {
			return base.active;
		}
		set {
			base.active = value;
			// Reapplied after the base pass, which activated the background regardless of
			// drawsBackground.
			if(base.active && imageView != null) {
				//Do not render the image if we are set for manual rendering.
				imageView.active = _drawsBackground;
			}
		}
	}
	
	public string label {
		get { return labelView.text; }
		set { labelView.text = value; }
	}
	
	public string backgroundPath {
		set { imageView.SetImage(value); }
	}
	
	public Rect hitArea {
		get { return _hitArea; }
		set { _hitArea = value; }
	}

	public override void DestroyResources()
	{
		// Releases the creation reference; the subview reference is dropped by base teardown.
		imageView.Release();
		imageView = null;
		labelView.Release();
		labelView = null;
		base.DestroyResources();
	}
	
	//Only our hit area matters to us, not the label/background
	public override bool PointInside(Vector2 screenPosition)
	{
		// Uses _hitArea, not the child bounds, so moving hitArea changes what counts as a press.
		return hitArea.Contains(screenPosition);
	}
	
	//If one of the internals is hit, make them really say OUR bounds were hit
	public override ALView HitTest(Vector2 screenPosition)
	{
		ALView hitView = base.HitTest(screenPosition);
		// Hits on the parts are reported as the button so it gets the touch events.
		if((hitView == imageView) || (hitView == labelView)) {
			return this;
		}
		return hitView;
	}
	
	//Touch delegate methods to highlight on press, unhighlight on release and send release actions.
	public override void TouchBegan(Vector2 touch)
	{
		if(!_userInteractionEnabled) { return; }
		// Highlight happens on any press, even one with no observer.
		labelView.color = _highlightTextColor;
	}
	
	public override void TouchEnded(Vector2 touch)
	{
		if(!_userInteractionEnabled) { return; }
		labelView.color = _normalTextColor;
		// Colour is reset even when the finger is lifted outside, but then no release is reported.
		if(!PointInside(touch)) { return; }
		if(_observer != null) {
			_observer.buttonWasReleased(this);
		}	
	}
}
