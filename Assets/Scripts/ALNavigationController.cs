/*
 * Manages a stack of view controllers in which only the top one is active and receives Update
 * calls. Pushing hides the current top, retains the new controller and gives it a z index 100
 * times its depth, so each new screen is drawn 100 units further along z. Popping hides and
 * releases the top controller, then shows the one below it again with the same appear callbacks.
 */
using UnityEngine;
using System.Collections;

public class ALNavigationController : ALObject
{
	protected MonoBehaviour _parentBehaviour;
	protected Stack _viewControllerStack;
	
	public ALNavigationController(MonoBehaviour parentBehaviour, ALViewController rootViewController)
	{
		_parentBehaviour = parentBehaviour;
		_viewControllerStack = new Stack();
		PushViewController(rootViewController);
	}
	
	public MonoBehaviour parentBehavior {
		get { return _parentBehaviour; }
	}
	
	public void PushViewController(ALViewController viewController)
	{
		if(_viewControllerStack.Count > 0) {
			ALViewController topView = (ALViewController)_viewControllerStack.Peek();
			topView.viewWillDisappear();
			topView.active = false;
		}
		
		viewController.Retain();
		viewController.navigationController = this;
		viewController.viewWillAppear();
		viewController.active = true;
		// Depth-based z: the third controller pushed finds Count = 2 and gets z 200.
		viewController.view.zIndex = (float)_viewControllerStack.Count * 100;
		viewController.viewDidAppear();
		
		_viewControllerStack.Push(viewController);
	}
	
	public void PopViewController()
	{
		if(_viewControllerStack.Count == 0) {
			Debug.LogError("Tried to pop with nothing on the stack!");
			return;
		}
		
		// The popped controller gets its disappear callback and is deactivated before it is
		// released, since the release can destroy it.
		ALViewController topView = (ALViewController)_viewControllerStack.Pop();
		topView.viewWillDisappear();
		topView.active = false;
		topView.navigationController = null;
		topView.Release();
		
		// Popping the last controller leaves the stack empty, with nothing to show again.
		if(_viewControllerStack.Count == 0) { return; }
		topView = (ALViewController)_viewControllerStack.Peek();
		topView.viewWillAppear();
		topView.active = true;
		topView.viewDidAppear();
	}
	
	public virtual void Update()
	{
		if(_viewControllerStack.Count > 0) {
			ALViewController topView = (ALViewController)_viewControllerStack.Peek();
			topView.Update();
		}
	}
}
