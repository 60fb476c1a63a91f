using UnityEngine;
using System.Collections;

/// <summary>
/// Menu music player. One instance (inst) lives on the "Main Menu Music" object, which survives
/// level loads so the music can fade over the switch; the race destroys it once loaded. Volume
/// is the saved MusicLevel.
/// </summary>
public class MusicController : MonoBehaviour
{
	public static MusicController inst;
	
	public AudioClip[] musicClips;
	
	[System.NonSerialized] public float volume = GameController.DEFAULT_MUSIC_LEVEL;
	
	// Bumped to stop a running fade (a new fade or StartMusic takes over).
	private int fadeId;
	
	///////////////////////////////////////
	// MONOBEHAVIOUR FUNCTIONS
	///////////////////////////////////////
	void Awake()
	{
		// A second copy (a menu scene loaded again while the first still lives) removes itself.
		if (inst != null && inst != this)
		{
			Destroy(gameObject);
			return;
		}
		inst = this;
		DontDestroyOnLoad(gameObject);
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
	// MUSIC
	///////////////////////////////////////
	/// <summary>
	/// Reads the saved music level and applies it.
	/// </summary>
	public void Initialize()
	{
		volume = GameController.musicVolume;
		audio.volume = volume;
	}
	
	/// <summary>
	/// Plays musicClips[index] on a loop at the saved level. The clip already playing keeps playing.
	/// </summary>
	public void StartMusic(int index)
	{
		if (musicClips == null || index < 0 || index >= musicClips.Length || musicClips[index] == null)
		{
			Debug.Log("MusicController: no music clip " + index);
			return;
		}
		fadeId++;
		AudioSource audioSource = audio;
		Initialize();
		if (audioSource.clip == musicClips[index] && audioSource.isPlaying)
		{
			return;
		}
		audioSource.clip = musicClips[index];
		audioSource.loop = true;
		audioSource.Play();
	}
	
	/// <summary>
	/// Lowers the volume to 0 over duration seconds of real time, then stops the music.
	/// </summary>
	public void FadeOutMusic(float duration)
	{
		fadeId++;
		StartCoroutine(FadeOut(duration, fadeId));
	}
	
	private IEnumerator FadeOut(float duration, int id)
	{
		AudioSource audioSource = audio;
		float startVolume = audioSource.volume;
		float startTime = Time.realtimeSinceStartup;
		while (id == fadeId)
		{
			float t = duration > 0f ? (Time.realtimeSinceStartup - startTime) / duration : 1f;
			if (t >= 1f)
			{
				audioSource.volume = 0f;
				audioSource.Stop();
				yield break;
			}
			audioSource.volume = startVolume * (1f - t);
			yield return null;
		}
	}
}
