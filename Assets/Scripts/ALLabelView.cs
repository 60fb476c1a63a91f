/*
 * Draws a single line of text with a GUIText placed inside bounds that are scaled from a 480x320
 * layout, using a font borrowed from the shared resource manager. The alignment setter moves both
 * the anchor and the pixel offset, so the text hugs the left edge, the centre or the right edge of
 * the bounds. AddShadow makes a black copy of the text two pixels down and to the left. After
 * that, text, zIndex and superview changes keep the copy in step. DestroyResources hands the font
 * back to the manager.
 */
using UnityEngine;

//Utility wrapper class to avoid re-inventing the wheel for every label.
public class ALLabelView : ALView
{
    //default font
	public Font font;
	
	/// <summary>
	/// Bounds already scaled to screen pixels; the alignment setter uses them to place the text.
	/// </summary>
	protected Rect _bounds;
	protected GameObject _shadowGameObject;
	protected bool _hasShadow;
	protected string _text;
	
	public ALLabelView(string name, string text, Rect bounds) : this(name, text, bounds, "_fonts/RussellSquare")
	{	
	}
	
    //A font has been selected.
	public ALLabelView(string name, string text, Rect bounds, string fontName) : base(name)
	{
		//Do some crude adjusting for iPhone retina (480x320) and others (960x640, iPad 2048x1536)
		Vector2 factor = new Vector2(Screen.width/480.0f, Screen.height/320.0f);
		// Example: on a 960x640 screen, bounds (10,20,100,50) become (20,40,200,100), so centred
		// text sits at (120,90).
		Rect scaledBounds = new Rect(bounds.x * factor.x, bounds.y * factor.y, bounds.width * factor.x, bounds.height * factor.y);
		_bounds = scaledBounds;
		
		_text = text;
		_gameObject.transform.localScale = Vector3.zero;
		_gameObject.layer = GUILayer1;
        //GUILayer1 layers the gameObject insured that it will be visible from the camera CAMERA_GUILayer1 (not the main camera)

		font = (Font)ALResourceManager.sharedResourceManager.GetResource(fontName);
		// If the font fails to load, the constructor returns before any GUIText component is
		// added.
		if(!font) {
			Debug.LogError("Couldn't load requested font: " + fontName);
			return;
		}
		
		GUIText guiText = (GUIText)_gameObject.AddComponent(typeof(GUIText));
		guiText.text = text;
		guiText.anchor = TextAnchor.MiddleCenter;
		guiText.alignment = TextAlignment.Center;
		// The MiddleCenter anchor and this offset put the text's centre at the centre of the
		// bounds.
		guiText.pixelOffset = new Vector2(_bounds.x + _bounds.width/2, _bounds.y + _bounds.height/2);
		guiText.font = font; //CRUcIAL
		guiText.material = font.material; //CRUCIAL
	}
	
	public Color color {
		get {
			return _gameObject.guiText.material.color;
		}
		set {
			_gameObject.guiText.material.color = value;
		}
	}
	
	public string text {
		get { return _text; }
		set {
			// Assigning the current text again does nothing; a real change updates the label and,
			// once a shadow exists, its copy too.
			if(value != _text) {
				_gameObject.guiText.text = value;
				if(_hasShadow) {
					_shadowGameObject.guiText.text = value;
				}
				_text = value;
			}
		}
	}
	
	public TextAlignment alignment {
		get { return _gameObject.guiText.alignment; }
		set {
			_gameObject.guiText.alignment = value;
			// Each alignment pairs with a matching anchor at the left edge, the centre or the
			// right edge of the bounds, always at half height. Other values change only the
			// alignment.
			if(value == TextAlignment.Left) {
				_gameObject.guiText.anchor = TextAnchor.MiddleLeft;
				_gameObject.guiText.pixelOffset = new Vector2(_bounds.x, _bounds.y + _bounds.height/2);
			} else if(value == TextAlignment.Center) {
				_gameObject.guiText.anchor = TextAnchor.MiddleCenter;
				_gameObject.guiText.pixelOffset = new Vector2(_bounds.x + _bounds.width/2, _bounds.y + _bounds.height/2);
			} else if(value == TextAlignment.Right) {
				_gameObject.guiText.anchor = TextAnchor.MiddleRight;
				_gameObject.guiText.pixelOffset = new Vector2(_bounds.x + _bounds.width, _bounds.y + _bounds.height/2);
			}
		}
	}
	
	public void AddShadow()
	{
		_hasShadow = true;
		// The shadow copies text, anchor, alignment, font and material as they are now; after this
		// call only text changes are passed on to it.
		_shadowGameObject = new GameObject(_gameObject.name + "_shadow");
		_shadowGameObject.layer = GUILayer1;
		_shadowGameObject.transform.localPosition = _gameObject.transform.localPosition;
		GUIText copyTextObject = (GUIText)_shadowGameObject.AddComponent(typeof(GUIText));
		GUIText originalTextObject = (GUIText)_gameObject.GetComponent(typeof(GUIText));
		copyTextObject.text = originalTextObject.text;
		copyTextObject.anchor = originalTextObject.anchor;
		copyTextObject.alignment = originalTextObject.alignment;
		// Offset (-2,-2) puts the shadow two pixels left of and below the label.
		copyTextObject.pixelOffset = originalTextObject.pixelOffset + new Vector2(-2, -2);
		copyTextObject.font = originalTextObject.font; //CRUcIAL
		copyTextObject.material = originalTextObject.material; //CRUCIAL
		copyTextObject.material.color = Color.black;
	}
	
	public override float zIndex {
		get {
			return base.zIndex;
		}
		set {
			base.zIndex = value;
			if(_hasShadow) {
				Vector3 shadowLocalPosition = _gameObject.transform.localPosition;
				// Keeps the shadow one unit below the label's z each time the z index is set.
				shadowLocalPosition.z -= 1;
				_shadowGameObject.transform.localPosition = shadowLocalPosition;
			}
		}
	}
	
	public override ALView superview {
		get {
			return base.superview;
		}
		set {
			base.superview = value;
			if(_hasShadow) {
				// The shadow is parented under the label's own object, so it moves with the label.
				// This happens only when superview is assigned after AddShadow.
				_shadowGameObject.transform.parent = _gameObject.transform;
			}
		}
	}
	
	public override void Retain()
	{
		base.Retain();
	}
	
	public override void Release()
	{
		base.Release();
	}
	
	public override void DestroyResources()
	{
		ALResourceManager.sharedResourceManager.ReleaseResource(font);
		font = null;
		base.DestroyResources();
	}
}
