using UnityEngine;

/// <summary>
/// Horizontal picker value for the front end's swipe menus. Item i is drawn at an x offset of
/// (i - smoothValue) * partWidth, so dragging the content to the left shows the next item.
/// currentValue is the item picked (0..maxValue); smoothValue eases toward it in real time (the
/// menu may stop the game clock) and follows the finger while dragging.
/// </summary>
public class SwipeControl : MonoBehaviour
{
	// Width of one item in GUI units: dragging this far moves one item.
	public float partWidth;
	public int maxValue;
	public int startValue;
	public bool clickEdgeToSwitch = true;
	public bool allowInput = true;
	
	// Set each frame by the menu that shows this picker.
	[System.NonSerialized] public bool controlEnabled;
	// The GUI matrix the rects live in (GUI.matrix of the menu drawing this picker).
	[System.NonSerialized] public Matrix4x4 matrix = Matrix4x4.identity;
	
	[System.NonSerialized] public int currentValue;
	[System.NonSerialized] public float smoothValue;
	
	// How fast smoothValue catches up with currentValue (fraction per second, applied per frame).
	public float smoothSpeed = 8f;
	// A press that moves less than this (screen pixels) is a click, not a drag.
	public float dragThreshold = 6f;
	
	private Rect mouseRect;
	private Rect leftEdgeRect;
	private Rect rightEdgeRect;
	
	private bool pressed;
	private bool dragging;
	private Vector2 pressScreenPoint;
	private Vector2 pressGuiPoint;
	private float pressValue;
	
	private float lastRealtime = -1f;
	
	///////////////////////////////////////
	// SETUP
	///////////////////////////////////////
	public void SetMouseRect(Rect myRect)
	{
		mouseRect = myRect;
	}
	
	/// <summary>
	/// The edge rects are the parts of the mouse rect left and right of the centre item's rect;
	/// clicking them steps to the previous or next item. When the item is about as wide as the
	/// mouse rect, the outer fifth of the item is used instead.
	/// </summary>
	public void CalculateEdgeRectsFromMouseRect(Rect myRect)
	{
		float minWidth = myRect.width * 0.2f;
		
		float leftWidth = myRect.x - mouseRect.x;
		if (leftWidth >= minWidth)
		{
			leftEdgeRect = new Rect(mouseRect.x, myRect.y, leftWidth, myRect.height);
		}
		else
		{
			leftEdgeRect = new Rect(myRect.x, myRect.y, minWidth, myRect.height);
		}
		
		float rightWidth = (mouseRect.x + mouseRect.width) - (myRect.x + myRect.width);
		if (rightWidth >= minWidth)
		{
			rightEdgeRect = new Rect(myRect.x + myRect.width, myRect.y, rightWidth, myRect.height);
		}
		else
		{
			rightEdgeRect = new Rect(myRect.x + myRect.width - minWidth, myRect.y, minWidth, myRect.height);
		}
	}
	
	/// <summary>
	/// Starts the picker on startValue, without easing.
	/// </summary>
	public void Setup()
	{
		currentValue = ClampValue(startValue);
		smoothValue = currentValue;
		pressed = false;
		dragging = false;
	}
	
	///////////////////////////////////////
	// MONOBEHAVIOUR FUNCTIONS
	///////////////////////////////////////
	void Start()
	{
		// A startValue chosen after the owner's last Setup (the front end picks the latest
		// unlocked track after setting up the level picker) still applies when the picker starts.
		Setup();
	}
	
	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float deltaTime = lastRealtime < 0f ? 0f : Mathf.Max(0f, now - lastRealtime);
		lastRealtime = now;
		
		if (controlEnabled && allowInput)
		{
			HandleInput();
		}
		else if (pressed)
		{
			// Input was taken away mid-press: settle on the nearest item.
			pressed = false;
			if (dragging)
			{
				dragging = false;
				currentValue = ClampValue((int)Mathf.Round(smoothValue));
			}
		}
		
		if (!dragging)
		{
			float t = Mathf.Min(1f, deltaTime * smoothSpeed);
			smoothValue = Mathf.Lerp(smoothValue, currentValue, t);
			if (Mathf.Abs(smoothValue - currentValue) < 0.001f)
			{
				smoothValue = currentValue;
			}
		}
		smoothValue = Mathf.Clamp(smoothValue, 0f, MaxIndex());
	}
	
	///////////////////////////////////////
	// INPUT
	///////////////////////////////////////
	private void HandleInput()
	{
		Vector3 mouse = Input.mousePosition;
		Vector2 screenPoint = new Vector2(mouse.x, mouse.y);
		Vector2 guiPoint = ScreenToGui(mouse);
		
		if (Input.GetMouseButtonDown(0))
		{
			if (mouseRect.Contains(guiPoint))
			{
				pressed = true;
				dragging = false;
				pressScreenPoint = screenPoint;
				pressGuiPoint = guiPoint;
				pressValue = smoothValue;
			}
		}
		else if (pressed && Input.GetMouseButton(0))
		{
			Drag(screenPoint, guiPoint);
		}
		
		if (pressed && Input.GetMouseButtonUp(0))
		{
			Drag(screenPoint, guiPoint);
			if (dragging)
			{
				// Release: settle on the nearest item.
				currentValue = ClampValue((int)Mathf.Round(smoothValue));
			}
			else if (clickEdgeToSwitch)
			{
				if (leftEdgeRect.Contains(guiPoint))
				{
					currentValue = ClampValue(currentValue - 1);
				}
				else if (rightEdgeRect.Contains(guiPoint))
				{
					currentValue = ClampValue(currentValue + 1);
				}
			}
			pressed = false;
			dragging = false;
		}
	}
	
	private void Drag(Vector2 screenPoint, Vector2 guiPoint)
	{
		if (!dragging && Mathf.Abs(screenPoint.x - pressScreenPoint.x) > dragThreshold)
		{
			dragging = true;
		}
		if (dragging && partWidth > 0f)
		{
			// The content follows the finger: moving left by one partWidth shows the next item.
			float value = pressValue - (guiPoint.x - pressGuiPoint.x) / partWidth;
			smoothValue = Mathf.Clamp(value, 0f, MaxIndex());
			currentValue = ClampValue((int)Mathf.Round(smoothValue));
		}
	}
	
	/// <summary>
	/// Mouse position (pixels, y up from the bottom) to a point in the GUI space of matrix.
	/// </summary>
	private Vector2 ScreenToGui(Vector3 mouse)
	{
		Vector3 screenGui = new Vector3(mouse.x, Screen.height - mouse.y, 0f);
		Vector3 p = matrix.inverse.MultiplyPoint3x4(screenGui);
		return new Vector2(p.x, p.y);
	}
	
	private float MaxIndex()
	{
		return maxValue > 0 ? maxValue : 0;
	}
	
	private int ClampValue(int value)
	{
		if (value > maxValue)
		{
			value = maxValue;
		}
		if (value < 0)
		{
			value = 0;
		}
		return value;
	}
}
