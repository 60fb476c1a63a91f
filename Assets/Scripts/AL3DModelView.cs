using UnityEngine;

//3D model "view" meant to be used with ALNavigationController
//Sizes of: Screen.width = 480, Screen.height = 320
//This game is designed for those screen sizes
//So these values should remain unchanged :)
public class AL3DModelView : ALView
{
	public GameObject _3DObject; //Placeholder
	
	public AL3DModelView(string name, string path, Rect bounds) : base(name)
	{
		// The base object is replaced by an instance of the loaded model.
		GameObject.Destroy(_gameObject);
		_gameObject = null;
		GameObject model = (GameObject)ALResourceManager.sharedResourceManager.GetResource(path);
		if(model != null) { _gameObject = (GameObject)GameObject.Instantiate(model); }
		// On a failed load _gameObject stays null, and later property access on this view will
		// throw.
		if(_gameObject == null) { return; }
		// Bounds become camera-centred coordinates, e.g. x=240 on a 480 wide screen gives 0.
		_gameObject.transform.localPosition = new Vector3(bounds.x - Screen.width/2f, bounds.y - Screen.height/2f, 0.1f);
		_gameObject.transform.localScale = new Vector3(10f,10f,10f);
		userInteractionEnabled = false;
	}
	
	public override bool is3DView {
		get { return true; }
	}
}
