/*
 * Serializable pair of an event time and an integer key.
 */
using UnityEngine;

[System.Serializable]
public struct _EVENT
{
	public float EventTime;
	public int EventKey;
}
