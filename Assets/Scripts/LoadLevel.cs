using UnityEngine;
using System;

public class LoadLevel : MonoBehaviour
{
	/// <summary>
	/// Collects garbage, then loads the scene whose name is stored under "Level To Load".
	/// </summary>
	void Start ()
	{
		GC.Collect();					//garbage collection
		Application.LoadLevel(PlayerPrefs.GetString("Level To Load"));	//get the level from player prefs to load
	}
}
