using UnityEngine;

/// <summary>
/// Front-end UI sounds. One instance (inst); sounds[index] is played as a one-shot at the saved
/// SoundLevel.
/// </summary>
public class AudioController : MonoBehaviour
{
	public static AudioController inst;
	
	public AudioClip[] sounds;
	
	[System.NonSerialized] public float volume = GameController.DEFAULT_SOUND_LEVEL;
	
	
	///////////////////////////////////////
	// MONOBEHAVIOUR FUNCTIONS
	///////////////////////////////////////
	void Awake()
	{
		inst = this;
		Initialize();
	}
	
	void OnDestroy()
	{
		if (inst == this)
		{
			inst = null;
		}
	}
	
	///////////////////////////////////////
	// SOUNDS
	///////////////////////////////////////
	/// <summary>
	/// Reads the saved sound level.
	/// </summary>
	public void Initialize()
	{
		volume = GameController.sfxVolume;
	}
	
	public void PlaySound(int index)
	{
		if (sounds == null || index < 0 || index >= sounds.Length || sounds[index] == null)
		{
			Debug.Log("AudioController: no sound " + index);
			return;
		}
		audio.PlayOneShot(sounds[index], volume);
	}
}
