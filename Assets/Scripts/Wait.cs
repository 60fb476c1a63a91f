using UnityEngine;
using System.Collections;

/// <summary>
/// Waits that ignore Time.timeScale, for menus that run while the game clock is stopped.
/// </summary>
public static class Wait
{
	/// <summary>
	/// Coroutine that ends once the given seconds of real time have passed.
	/// </summary>
	public static IEnumerator WaitForSecRealtime(float seconds)
	{
		float endTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}
	}
}
