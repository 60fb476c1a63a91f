using System.Collections;
using UnityEngine;


public class ALViewController : ALObject, ALButtonViewObserver, ALAlertWindowObserver
{
	protected ArrayList _touchViews;
	protected ALView _view;
	protected ALNavigationController _navigationController;


	public ALViewController() : base()	{
		_view = null;
		_touchViews = new ArrayList();
		// Five touch slots, but Update only uses slot 0, for the mouse.
		for(int i = 0; i < 5; i++) {
			_touchViews.Add(null);
		}
		// Because this is a virtual call in the constructor, an override runs before the subclass
		// constructor body.
		LoadView();
	}

	public ALView view {
		get { return _view; }
	}

	public virtual ALNavigationController navigationController {
		get { return _navigationController; }
		set { _navigationController = value; }
	}

	/// <summary>
	/// Gets called when the view controller should allocate resources and
	/// create its view. It will automatically get called by the constructor,
	/// so typically you would populate the contents of this method with
	/// toubling code that would see bloated within the view controller's 
	/// constructor.
	/// </summary>
	public virtual void LoadView() 
	{

	}

	/// <summary>
	/// Gets called when the view controller's view has been placed within the hierarchy. This should
	/// typically be used for animation purposes. 
	/// </summary>
	public virtual void viewDidAppear() 
	{

	}

	/// <summary>
	/// This gets called when the view controller is about to be placed within the hierarchy. This is
	/// typically a good place to unpack things or get whatever you need ready for the viewDidAppear call.
	/// </summary>
	public virtual void viewWillAppear()
	{

	}
	
	/// <summary>
	/// Gets called when the view controller is about to leave the screen. Use this to clear out variables
	/// that could impact future, similar, animations and to release any allocated view resources.
	/// </summary>
	public virtual void viewWillDisappear()
	{

	}
	
	/// <summary>
	/// Processes the input motion events and applies them.
	/// </summary>
	public virtual void Update() {
		// Slot 0 keeps the view that got the press, so moves and the release go to it even off its
		// bounds.
		ALView curView = (ALView)_touchViews[0];

		if (Input.GetMouseButtonDown(0)) {
			if (curView == null) {
				// Hit testing happens only when no view is held. It needs LoadView to have set
				// _view.
				curView = view.HitTest(Input.mousePosition);
			}
			if (curView == null)
				return;

			_touchViews[0] = curView;
			curView.TouchBegan(Input.mousePosition);		
		} else if (Input.GetMouseButtonUp(0)) {
			if (curView == null)
				return;

			curView.TouchEnded(Input.mousePosition);
			// The slot is cleared only after TouchEnded, so the next press hit-tests again.
			_touchViews[0] = null;

		} else if (Input.GetMouseButton(0)) {
			if (curView == null)
				return;

			curView.TouchMoved(Input.mousePosition);
		}
	}

	public override void DestroyResources() {
		// LoadView may leave _view unset.
		if(_view != null) {
			_view.Release();
		}
        base.DestroyResources();
	}

	public virtual bool active {
		// Requires _view to be set by LoadView.
		get { return view.active; }
		set { view.active = value; }
	}

	public virtual void buttonWasPressed(object view) {

	}
	
	public virtual void buttonWasReleased(object button) {

	}

	public virtual void alertWindowWasConfirmed(ALAlertWindow alertWindow) {

	}

	public virtual void alertWindowWasCanceled(ALAlertWindow alertWindow) {

	}
}
