using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One queued firework. Only the head of the queue has its timer counted down.
/// </summary>
public class FxEvent
{
	public float timer;
	public int powerupLevel;
}

public class MultiplierEffect : MonoBehaviour
{
	public float MaxDelayBetweenFireworks = 1f;
	public int HowManyFireworks = 0;
	public GameObject[] fireworksParticles;
	public GameObject FanfareChevron;
	public GameObject FanfareParticles;

	List<FxEvent> FireworksList = new List<FxEvent>();	// build an event list
	int chevronsToSpawn;
	float chevronTimer;
	float bpmCurrent;
	int fireworksPerBatch;
	bool isAdvancedDevice;

	// Use this for initialization
	void Awake()
	{
		if (FanfareChevron == null)
		{
			FanfareChevron = Resources.Load("FX/Particles/Chevron Parent") as GameObject;
		}
		
		if (FanfareParticles == null)
		{
			FanfareParticles = Resources.Load("FX/Particles/Fanfare Parent") as GameObject;
		}
	}

	void Start()
	{
	}
	
	// set to custom value
	public void FxSetMultiplier(int multiplier, float bpm, bool advanceddevice)
	{
		// Zero stops new fireworks batches but returns before touching chevronsToSpawn, so
		// chevrons still queued keep playing.
		if (multiplier == 0)
		{
			fireworksPerBatch = 0;
			return;
		}
		
		if (advanceddevice)
		{
			isAdvancedDevice = advanceddevice;
			// Once set true, isAdvancedDevice is never reset by a later non-advanced call.
			// Multiplier 3 gives fireworksPerBatch 4: four fireworks per batch and four chevrons,
			// with chevrons capped at 5.
			fireworksPerBatch = 1 + multiplier;
		}
		else
		{
			fireworksPerBatch = 1;
		}
		
		chevronsToSpawn = Mathf.Clamp(fireworksPerBatch, 0, 5);
		chevronTimer = 0;
	}

	// Update is called once per frame
	void Update()
	{
		if (chevronsToSpawn > 0)
		{
			// Counts per frame, not per second. With a reset value of 0.25, one chevron spawns
			// every five frames. The first spawns on the next frame because FxSetMultiplier zeroes
			// the timer.
			chevronTimer-= 0.05f;
			if (chevronTimer <= 0)
			{
				chevronsToSpawn--;

				GameObject o = Instantiate( FanfareChevron , Camera.main.transform.position, Camera.main.transform.rotation) as GameObject;
				o.transform.parent = Camera.main.transform;

				chevronTimer = 0.25f;

				// enable sparks
				if (isAdvancedDevice)
				{
					GameObject p = Instantiate( FanfareParticles, Camera.main.transform.position, Camera.main.transform.rotation) as GameObject;
					p.transform.parent = Camera.main.transform;
				}
			}
		}

		// fireworks
		
		// no list, start it up!
		if (FireworksList.Count == 0)
		{
			// The batch refills whenever it empties, so fireworks loop while fireworksPerBatch is
			// above zero. With MaxDelay 1 and fireworksPerBatch 4, each delay is 0 to 0.25 s, and
			// the delays add up in turn.
			for (int i = 0; i < fireworksPerBatch; i++)
			{
				FxEvent fx = new FxEvent();
				fx.timer = Random.Range (0f, MaxDelayBetweenFireworks / fireworksPerBatch);
				fx.powerupLevel = fireworksPerBatch;
				FireworksList.Add( fx );
			}
		}
		else // do work
		{
			FireworksList[0].timer -= Time.deltaTime;
			
			// not ready
			if (FireworksList[0].timer > 0)
			{
				return;
			}
			
			int fireworksPerLaunch = 1;
			
			FireworksList.RemoveAt(0);
			
			// launch it!
			for (int i = 0; i < fireworksPerLaunch; i++)
			{
				// The int overload excludes the upper bound, so every index is valid.
				int randomParticle = Random.Range(0, fireworksParticles.Length);
				
				// Relative to the camera: 2000 ahead, 800 up, and up to 1000 to either side.
				Vector3 pos  = Camera.main.transform.position
					+ Camera.main.transform.forward * 2000f
						+ Camera.main.transform.up * 800f
							+ Camera.main.transform.right*Random.Range(-1000f, 1000f) ;
				
				Instantiate(fireworksParticles[randomParticle],  pos, Camera.main.transform.rotation);
			}
		}
	}

}
