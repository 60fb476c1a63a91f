/*
 * Draws a horizontal slider from a rail image and a knob image, with first-generation iPad art and
 * knob size chosen by device. Hit testing maps touches on either image to the slider itself, so
 * the view controller keeps sending it TouchMoved, which drags the knob. TouchEnded reports
 * through buttonWasReleased. sliderValue converts between knob position and a 0–1 fraction.
 */
using UnityEngine;

public class ALSliderView : ALView
{
	protected ALImageView railView;
	protected ALImageView knobView;
	protected float maxValue;
	protected float minValue;
	protected float value;
	protected ALButtonViewObserver _observer;

	public ALSliderView(string name, Rect bounds) : base(name)
	{
		string device = "iphone";
		Rect knobRect = new Rect(bounds.xMin + bounds.width / 2.0f - 12.0f, bounds.yMin - 10.0f, 16.0f, 23.0f);

		if(iPhoneSettings.generation == iPhoneGeneration.iPad1Gen) {
			device = "ipad";
			knobRect = new Rect(bounds.xMin + bounds.width / 2.0f - 12.0f, bounds.yMin - 5.0f, 24.0f, 36.0f);
		}

		railView = new ALImageView("Rail", "_GUI/" + device + "/SliderTrack", bounds);
		AddSubview(railView);

		knobView = new ALImageView("Knob", "_GUI/" + device + "/SliderThumb", knobRect);
		AddSubview(knobView);
		userInteractionEnabled = true;
	}

	public ALButtonViewObserver observer {
		get { return _observer; }
		set { _observer = value; }
	}

	public override void DestroyResources() {
		railView.Release();
		railView = null;

		knobView.Release();
		knobView = null;

		base.DestroyResources();
	}

	/// <summary>
	/// Only the knob accepts touches; the phone path passes an extra 24 by 16 vector to the knob's
	/// test.
	/// </summary>
	public override bool PointInside(Vector2 screenPosition) {
		if(iPhoneSettings.generation == iPhoneGeneration.iPad1Gen) {
			return knobView.PointInside(screenPosition);
		} else {
			return knobView.PointInside(screenPosition, new Vector2(24f, 16f));
		}
	}

	public override ALView HitTest(Vector2 screenPosition) {
		ALView hitView = base.HitTest(screenPosition);

		if(hitView == knobView || hitView == railView) {
			return this;
		}

		return hitView;
	}

	public float sliderValue {
		get {
			Rect knobRect = knobView.bounds;
			// Example: a rail at x 100, 200 wide, with a 16-wide knob gives 184 of travel; knob x
			// 192 reads 0.5.
			return (knobRect.x - railView.bounds.xMin) / (railView.bounds.width - knobView.bounds.width);
		}
		set {
			Rect knobRect = knobView.bounds;
			// Here value is the setter argument, not the field; in the example above x becomes 184
			// × value + 100.
			float center = (railView.bounds.width - knobView.bounds.width) * value + railView.bounds.xMin + knobView.bounds.width * 0.5f;
			knobRect.x = (center - knobView.bounds.width * 0.5f);
			knobView.bounds = knobRect;
		}
	}

    public override void TouchBegan(Vector2 touch) {

	}

	public override void TouchMoved(Vector2 touch) {
		Rect knobRect = knobView.bounds;
		float x = touch.x;
		// Clamping the knob centre to [108, 292] in that example keeps the read value within 0–1;
		// only x changes.
		x = Mathf.Clamp(x, railView.bounds.xMin + knobView.bounds.width * 0.5f, railView.bounds.xMax - knobView.bounds.width * 0.5f);

		knobRect.x = (x - knobView.bounds.width * 0.5f);
		knobView.bounds = knobRect;

	}

	public override void TouchEnded(Vector2 touch) {
		if(_observer != null) {
			_observer.buttonWasReleased(this);
		}
	}
}
