using UnityEngine;

/// <summary>
/// One kind of object the race spawns from midi events: the prefab, the midi key that triggers
/// it, how many track points ahead of the event it is placed, and whether only advanced devices
/// (GameController.IsDeviceAdvanced) get it.
/// </summary>
[System.Serializable]
public class _OBJECTSPAWNINFO
{
	public GameObject prefabName;
	public int midiKey;
	public int positionOffset;
	public bool advancedDevicesOnly;
}
