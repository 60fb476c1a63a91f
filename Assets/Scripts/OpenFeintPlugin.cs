using UnityEngine;

public class OpenFeintPlugin : MonoBehaviour
{
	/// <summary>
	/// Static so other scripts can reach the facade. It stays null until this Start has run.
	/// </summary>
	public static OpenFeintFacade openFeint;

	// Use this for initialization
	void Start ()
	{
		openFeint = new OpenFeintFacade();
	}
}
