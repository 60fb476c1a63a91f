/*
 * Lays out an on-screen A–Z keyboard plus backspace and space keys inside the given bounds. It
 * observes every key and turns each key release into a letterWasTouched or backspaceWasTouched
 * call on its own observer. Keys are told apart by their view names, so those names are part of
 * the dispatch.
 */
using UnityEngine;
using System.Collections;

public class ALKeyboardView : ALView, ALButtonViewObserver
{

	private ArrayList /*of ALButtonView*/ _keyButtons;
	private ALButtonView backspaceButton, spaceBarButton;
	protected ALKeyboardViewObserver _observer;

	public ALKeyboardView(string name, Rect bounds) : base(name)
	{
		_keyButtons = new ArrayList();

		// Create the buttons
		//
		float width = 44.0f;
		float height = 44.0f;

		float x = bounds.xMin;
		// Starts one row above yMax because the first loop pass subtracts a row height before
		// placing 'A'.
		float y = bounds.yMax + height;

		int alphaCode = 65;

		for(int i = 0; i < 26; i++) {
			// Nine keys per row gives A–I, J–R, then S–Z; x ends at xMin + 7 × 44, leaving the
			// ninth slot of the third row for backspace.
			if(i % 9 == 0) {
				x = bounds.xMin;
				y -= height;
			} else {
				x += width;
			}
             
			// 65 + i yields the letters 'A' through 'Z'.
			string label = ((char)(alphaCode + i)).ToString();
			ALButtonView newButton = new ALButtonView(label + " Button", label, new Rect(x, y, width, height));
			newButton.observer = this;
			newButton.backgroundPath = "KeyBackgroundNormal";
            newButton.normalTextColor = Color.white;
			AddSubview(newButton);
			_keyButtons.Add(newButton);
		}

		x += width;
		backspaceButton = new ALButtonView("Backspace Button", "<", new Rect(x, y, width, height));
		backspaceButton.backgroundPath = "KeyBackgroundNormal";
        backspaceButton.normalTextColor = Color.white;
		backspaceButton.observer = this;
		AddSubview(backspaceButton);

		y -= height;
		// Space sits one row lower, starting two key widths in and spanning five keys (220 wide).
		spaceBarButton = new ALButtonView("Space Button", "Space", new Rect (bounds.xMin + width * 2.0f, y, width * 5.0f, height));
		spaceBarButton.observer = this;
		spaceBarButton.backgroundPath = "SpaceBackground";
        spaceBarButton.normalTextColor = Color.white;
		AddSubview(spaceBarButton);
		userInteractionEnabled = true;
	}

	public ALKeyboardViewObserver observer {
		get { return _observer; }
		set { _observer = value; }
	}

	public override void DestroyResources() {
		for(int i = 0; i < _keyButtons.Count; i++) {
			((ALButtonView)_keyButtons[i]).Release();
		}

		backspaceButton.Release();
		backspaceButton = null;

		spaceBarButton.Release();
		spaceBarButton = null;

		base.DestroyResources();
	}

	public void buttonWasPressed(object view) {

	}

	public void buttonWasReleased(object view) {
		if (_observer == null)
			return;

		ALButtonView buttonView = (ALButtonView)view;
		// Letter buttons fall through to the last branch and send their label; renaming the Space
		// or Backspace button would send its label as a letter.
		if(buttonView.name == "Space Button") {
			_observer.letterWasTouched(this, " ");
		} else if(buttonView.name == "Backspace Button") {
			_observer.backspaceWasTouched(this);
		} else {
			_observer.letterWasTouched(this, buttonView.label);
		}
	}
}

public interface ALKeyboardViewObserver
{
	void letterWasTouched(object keyboardView, string letter);
	void backspaceWasTouched(object keyboardView);
}
