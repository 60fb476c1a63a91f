/*
 * Builds a modal yes/no prompt. A background image holds the message label and two buttons. The
 * window observes both buttons and turns their releases into confirm or cancel calls on its own
 * observer. Callers set the texts after construction, may drop a button with removeOK or
 * removeCancel, and release every child through DestroyResources.
 */
using UnityEngine;

public class ALAlertWindow : ALView, ALButtonViewObserver
{
	private ALImageView backgroundImageView;
	private ALLabelView messageView;
	private ALButtonView okButton, cancelButton;
	protected ALAlertWindowObserver _observer;

	public ALAlertWindow(string name) : this(name, "_fonts/RussellSquare") {

	}
    
	public ALAlertWindow(string name, string fontName) : base(name)
	{

		_lastChildZIndex = 1000.0f;
		backgroundImageView = new ALImageView("Background", "_GUI/AlertBackground", new Rect(103.0f, 116.0f, 274.0f, 88.0f));
		AddSubview(backgroundImageView);

		messageView = new ALLabelView("Message", "This action will exit the app\nand launch Safari. Proceed?", new Rect(103.0f, 160.0f, 274.0f, 24.0f), fontName);
      messageView.color = Color.white;
		// The label and buttons are children of the background, not of the window, so the zIndex
		// setter's loop reaches only the background directly.
		backgroundImageView.AddSubview(messageView);

		okButton = new ALButtonView("OK Button", "YES", new Rect(230.0f, 116.0f, 137.0f, 44.0f), fontName);
		okButton.observer = this;
		okButton.drawsBackground = false;
		backgroundImageView.AddSubview(okButton);

		cancelButton = new ALButtonView("Cancel Button", "NO", new Rect(93.0f, 116.0f, 137.0f, 44.0f), fontName);
		cancelButton.observer = this;
		cancelButton.drawsBackground = false;
		// Cancel text is drawn dark red, 200/255 ≈ 0.78 on the red channel only.
		cancelButton.normalTextColor = new Color(200.0f / 255.0f, 0.0f, 0.0f);
		backgroundImageView.AddSubview(cancelButton);
	}

	public ALAlertWindowObserver observer {
		get { return _observer; }
		set { _observer = value; }
	}

	public string messageText {
		get { return messageView.text; }
		set { messageView.text = value; }
	}

	public string okLabel {
		get { return okButton.label; }
		set { okButton.label = value; }
	}

	public string cancelLabel {
		get { return cancelButton.label; }
		set { cancelButton.label = value; }
	}

	public void removeOK() {
		okButton.RemoveFromSuperview();
      okButton.active = false;
	}

	public void removeCancel() {
		cancelButton.RemoveFromSuperview();
      cancelButton.active = false;
		// With cancel gone, OK moves from x 230 to 180, so the lone button sits nearer the middle
		// of the 274-wide background that starts at 103.
		okButton.bounds = new Rect(180.0f, 116.0f, 137.0f, 44.0f);
	}

	public override void DestroyResources() {
		backgroundImageView.Release();
		backgroundImageView = null;

		messageView.Release();
		messageView = null;

		okButton.Release();
		okButton = null;

		cancelButton.Release();
		cancelButton = null;

		base.DestroyResources();
	}

	public void buttonWasPressed(object view) {

	}

	public void buttonWasReleased(object view) {
		if (_observer == null)
			return;

		// Senders are matched by reference, so releases from any other view are ignored; with no
		// observer nothing is reported.
		if(view == okButton) {
			_observer.alertWindowWasConfirmed(this);
		} else if(view == cancelButton) {
			_observer.alertWindowWasCanceled(this);
		}
	}

	public override float zIndex {
		get {
			return base.zIndex;
		}
		set {
			base.zIndex = value;

			// Some subviews may have higher zIndex values, and we want to enforce the idea that
			// all the alert window subviews should always be drawn above all the app's content.
			//
			_lastChildZIndex = 1000.0f;
			// As built, the background is the only direct child, so it becomes 1001 and
			// _lastChildZIndex ends there.
			foreach (ALView childView in _subviews) {
				childView.zIndex = _lastChildZIndex = _lastChildZIndex + 1.0f;
			}
		}
	}
}

public interface ALAlertWindowObserver
{
	void alertWindowWasConfirmed(ALAlertWindow alertWindow);
	void alertWindowWasCanceled(ALAlertWindow alertWindow);
}
