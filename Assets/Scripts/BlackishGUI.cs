using UnityEngine;

/// <summary>
/// Small GUI widgets of the front end's dark ("blackish") look: page dots under the swipe
/// pickers and a labelled on/off switch for the landscape settings page.
/// </summary>
public static class BlackishGUI
{
	// Dot size and spacing at scale factor 1 (GUI units).
	private const float DOT_SIZE = 12f;
	private const float DOT_SPACING = 16f;
	// Width of the on/off switch at scale factor 1.
	private const float SWITCH_WIDTH = 80f;
	
	/// <summary>
	/// One dot per page, centred on position; the selected page is "*", the others "o".
	/// </summary>
	public static void Dots(Vector2 position, int count, int selected, float scaleFactor)
	{
		for (int i = 0; i < count; i++)
		{
			DrawDot(position, count, i, i == selected, false, scaleFactor);
		}
	}
	
	/// <summary>
	/// One dot per entry of status, centred on position. A status of -1 is locked and drawn as a
	/// dimmed "x" ("X" when selected).
	/// </summary>
	public static void Dots(Vector2 position, int[] status, int selected, float scaleFactor)
	{
		if (status == null)
		{
			return;
		}
		for (int i = 0; i < status.Length; i++)
		{
			DrawDot(position, status.Length, i, i == selected, status[i] == -1, scaleFactor);
		}
	}
	
	private static void DrawDot(Vector2 position, int count, int index, bool selected, bool locked, float scaleFactor)
	{
		float size = DOT_SIZE * scaleFactor;
		float spacing = DOT_SPACING * scaleFactor;
		float x = position.x - (count - 1) * spacing * 0.5f + index * spacing;
		Rect dotRect = new Rect(x - size * 0.5f, position.y - size * 0.5f, size, size);
		
		string dot;
		if (locked)
		{
			dot = selected ? "X" : "x";
		}
		else
		{
			dot = selected ? "*" : "o";
		}
		
		Color oldColor = GUI.color;
		if (locked)
		{
			Color dimmed = oldColor;
			dimmed.a *= 0.5f;
			GUI.color = dimmed;
		}
		GUI.Label(dotRect, dot);
		GUI.color = oldColor;
	}
	
	/// <summary>
	/// A label on the left of rect and a 0..1 slider on its right that snaps to off (0) or on (1).
	/// Returns the new value.
	/// </summary>
	public static float OnOffSwitchWithLabel(Rect rect, float value, string label, GUIStyle sliderStyle, GUIStyle thumbStyle, GUIStyle labelStyle, float scaleFactor)
	{
		float switchWidth = Mathf.Min(SWITCH_WIDTH * scaleFactor, rect.width * 0.5f);
		Rect labelRect = new Rect(rect.x, rect.y, rect.width - switchWidth, rect.height);
		Rect switchRect = new Rect(rect.x + rect.width - switchWidth, rect.y, switchWidth, rect.height);
		
		GUI.Label(labelRect, label, labelStyle);
		float newValue = GUI.HorizontalSlider(switchRect, value, 0f, 1f, sliderStyle, thumbStyle);
		
		// Snap: more than half way counts as on, as the caller reads it.
		return newValue > 0.5f ? 1f : 0f;
	}
}
