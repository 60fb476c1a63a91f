/*
 * Runs one music-driven racing level. Awake loads assets, parses a text note list into timed
 * events, and resamples the track mesh's centre line into evenly spaced points joined by quadratic
 * Bézier segments; Start then places the ship on the first segment. Update advances the music
 * clock and drains five independent cursors over the same event list, spawning powerups, jump
 * ramps, rings, scenery, particles, billboards and the finish line a fixed travel time ahead of
 * the ship. FixedUpdate runs the intro countdown, turns steering input into a sideways offset,
 * moves the ship along the curve by the parameter t, and sweeps a ray from its previous position
 * to score hits and misses. LateUpdate writes track and sky colours to materials only when
 * colorsChanged is set, and the path arrays and cursors built in Awake must exist before Start,
 * Update or FixedUpdate use them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public class TrackRacer : MonoBehaviour
{
	/// <summary>
	/// Widens the seven-lane layout: it scales the track strips built for Hard7, the Hard7 lane
	/// spacing, the Hard7 offset clamp and the touch-to-offset mapping of absolute tap steering.
	/// </summary>
	private const float widthMultiplier7lanes = 1.1f;
	/// <summary>
	/// Intro timeline in seconds of myTimeSinceLevelLoad: the title shows from the start and is
	/// switched off between 3 and 4 s, a sound cue plays after 2 s, READY shows from 4 to 6 s and
	/// SET from 6 to 8 s. Spawning starts at 6 s, the camera blends from the flythrough to the
	/// chase view between 6 and 8 s, and at 8 s GO starts the music and hands control to the
	/// player.
	/// </summary>
	private const float TIME_PLAY_ONESHOT = 2f;
	private const float TIME_DISPLAY_ARTISTSONG_END = 3f;
	private const float TIME_DISPLAY_READY_START = 4f;
	private const float TIME_DISPLAY_READY_END = 6f;
	private const float TIME_START_SPAWNING_SPHERES = 6f;
	private const float TIME_CAMERA_FINAL_LERP = 6f;
	private const float TIME_PLAYER_GETS_CONTROL = 8f;
	
	/// <summary>
	/// Awake overwrites this from the Level Difficulty preference, starting from Medium, and can
	/// only yield Easy, Medium or Hard there. The value decides lane remapping, track strip width,
	/// powerup prefabs, lane spacing, the offset clamp and the points per hit.
	/// </summary>
	public DIFFICULTY difficultySetting = DIFFICULTY.Medium;
	public GameObject path;
	public bool debugMesh = false;
	public bool isAI = false;
	public bool splitTrackIntoStrips = false;
	public bool noLose = false;
	/// <summary>
	/// Note list text: the first two lines are skipped, and each later line of the form
	/// T&lt;time&gt; &lt;one character&gt;&lt;key&gt; becomes an event. Lines with fewer than two
	/// fields, or whose first field lacks the T prefix, are ignored.
	/// </summary>
	public TextAsset midiData;
	public TextAsset midiDataHard;
	public GameObject environmentParticles;
	
	private StringReader reader;
	private bool gameLoaded = false;
	private TextAsset binaryMidiData;
	public bool displayEvents = true;
	public TextMesh TextPrefab = null;
	public GameObject FanfareCheveron = null;
	public GameObject FanfareParticles = null;
	public GameObject FanfareParticles5X = null;
	public GameObject StarField;
	public GameObject TrackPiece;
	public GameObject JumpRamp;
	public GameObject FinishLine;
	public GameObject OrbitObject;
	public GameObject JumpRing;
	public GameObject JumpRingParticles;
	public GameObject SpinParticles;
	public GameObject TrackRing;
	public GameObject flythroughController;
	public MultiplierEffect FXController;
	public float moveSpeed = 0.5f;
	public float musicBPM = 141;
	public Texture TrackTexture;
	public TextAsset trackColorFile;
	/// <summary>
	/// Sideways distance of the ship from the centre line, subtracted along the track's side axis.
	/// Lane k sits at (2 - k) * trackWidth / 2.5, so with trackWidth 87 lane 0 is at 69.6, lane 2
	/// at 0 and lane 4 at -69.6. FixedUpdate clamps it to plus or minus trackWidth, scaled by 0.6
	/// for Easy and by widthMultiplier7lanes for Hard7.
	/// </summary>
	public float offset = 0;
	/// <summary>
	/// Seconds of lead subtracted from every event time before its trigger test, so a larger value
	/// makes all spawns happen earlier.
	/// </summary>
	public float initialEventPadding = 0.0f;
	/// <summary>
	/// Extra lead per consumer, added to initialEventPadding. Geometry triggers 3.4 s before its
	/// event time, particles 2 s after it (a negative lead), and billboards at it; the ship-event
	/// cursor reuses the particle offset.
	/// </summary>
	public float initialEventPaddingOffsetGeometry = 3.4f;
	public float initialEventPaddingOffsetParticles = -2.0f;
	public float initialEventPaddingOffsetBillboard = 0.0f;
	/// <summary>
	/// Start and end segment indices; InitializeBezierPath clamps both into 0..pointcount-1 and
	/// begins its walk at startpoint.
	/// </summary>
	public int startpoint = 0;
	public int endpoint = 3;
	public float shipHeight = 5.0f;
	public float powerupHeight = 5.0f;
	public LayerMask lineOfSightMask;
	private bool trackEnvironmentHasBeenCleared=false;
	
	// Sound.
	public AudioSource[] musicTracks;
	public AudioClip[] soundEffects;
	
	// Powerups
	public GameObject[] powerUps;
	public GameObject[] powerUpParticles;
	public bool powerUpParticlesOnBar = false;
	/// <summary>
	/// Hits per score-multiplier step: the multiplier is Streak / 10 + 1, so a streak of 25 scores
	/// at 3x. Static, so it is shared by all instances.
	/// </summary>
	public static int powerupNumPerMultiplier = 10;
	
	public AudioClip maxSpeedClip = null;
	public AudioClip powerUpClip = null;
	public AudioClip spaceAmbience = null;
	public AudioClip chimeClip = null;
	/// <summary>
	/// Half-width used for the lane spacing (trackWidth / 2.5 between lanes), the offset clamp, tap
	/// steering steps and the road-bump lane ranges.
	/// </summary>
	public float trackWidth = 87;
	/// <summary>
	/// Per-step change of HUDScreenController.Power. A hit makes it positive and a miss makes it
	/// negative, so Power climbs or drains every FixedUpdate, clamped to 0..1.
	/// </summary>
	public float powerIncrement = 0.001f;
	
	// Midi Events
	public GUIText startText = null;
	public GUIText startTextShadow = null;
	/// <summary>
	/// Curve set for the segment the ship is on, rebuilt by GetNextPoint whenever t wraps past 1.
	/// Its point, normal and forward parts are all evaluated at the same t.
	/// </summary>
	private TrackRacer._BEZIERSAMPLE shipBez;
	/// <summary>
	/// Scratch curve set for a segment ahead of the ship. ComputeCustomPointFloatOffset rebuilds it
	/// before each spawn, so spawning leaves shipBez untouched.
	/// </summary>
	private TrackRacer._BEZIERSAMPLE customBez;
	private int dir = 1;
	/// <summary>
	/// All parsed events in file order, with times in seconds from the first event. MidiOpen fills
	/// it once, the difficulty remap may rewrite lane keys, and after that it is only read.
	/// </summary>
	private List<_EVENT> EventList = new List<_EVENT>();
	/// <summary>
	/// Five cursors over EventList, one per consumer, each made of a pending event plus the index
	/// of the event after it. They advance at different lead times, so the powerup, ship, geometry,
	/// billboard and particle code each see the same event separately.
	/// </summary>
	private _EVENT nextShipEvent;
	private _EVENT nextPowerupEvent;
	private _EVENT nextGeometryEvent;
	private _EVENT nextBillboardEvent;
	private _EVENT nextParticleEvent;
	/// <summary>
	/// Lane of a different note due within a second after nextShipEvent, or its own lane if there
	/// is none. FixedUpdate uses the pair as the lane range that damps steering.
	/// </summary>
	private int nextShipEventDifferentKey = 0;
	private int curShipEventIndex = 0;
	private int curPowerupEventIndex = 0;
	private bool bPowerupEventListDone = false;
	private int curGeometryEventIndex = 0;
	private bool bGeometryEventListDone = false;
	private int curBillboardEventIndex = 0;
	private int curParticleEventIndex = 0;
	private bool bParticleEventListDone = false;
	public float cameraHeight = 4.0f;
	public float cameraDistance = 2.0f;
	public float cameraPositionDamping = 20.0f;
	public float cameraRotationDamping = 10.0f;
	public float jumpDuration1 = 2.7f;
	public float jumpDuration2 = 3.9f;
	public float jumpDuration3 = 5.1f;
	/// <summary>
	/// Maps an event key to a powerup lane by position: Update calls SpawnPowerup(i) for the index
	/// i that holds the key. Awake resets it to identity, so keys 0..6 are lanes 0..6.
	/// </summary>
	public int[] eventKeyMap = new int[] {0, 1, 2, 3, 4, 5, 6};
	/// <summary>
	/// Ramp keys 15, 17 and 19 spawn ramps with jump lengths jumpDuration1..3 in seconds. The
	/// matching ring keys 16, 18 and 20 spawn rings placed along that jump's arc.
	/// </summary>
	public int jumpEventKey1 = 15;
	public int jumpEventKey2 = 17;
	public int jumpEventKey3 = 19;
	public int jumpPowerupKey1 = 16;
	public int jumpPowerupKey2 = 18;
	public int jumpPowerupKey3 = 20;
	/// <summary>
	/// Keys from billboardEventsStartKey to billboardEventsStopKey select billboard key - 31 and
	/// hide it; the eight keys from billboardOnKey to billboardSlideRightOffKey then act on the
	/// selected billboard. Keys 31..39 are also geometry and particle keys, and each consumer reads
	/// every event, so one event can trigger both.
	/// </summary>
	public int billboardEventsStartKey = 31;
	public int billboardEventsStopKey = 50;
	public int billboardOnKey = 56;
	public int billboardOffKey = 57;
	public int billboardFadeOnKey = 58;
	public int billboardFadeOffKey = 59;
	public int billboardSlideLeftOnKey = 60;
	public int billboardSlideLeftOffKey = 61;
	public int billboardSlideRightOnKey = 62;
	public int billboardSlideRightOffKey = 63;
	public float billboardFadeSpeed = 0.01f;
	public float billboardSlideSpeed = 0.05f;
	
	
	// Vars for BillBoards
	private int billboardIndex = 0;
	public GameObject[] BillboardObjects;
	public GameObject BillboardCamera;
	/// <summary>
	/// Only one billboard animates at a time. The fade and slide values below belong to whichever
	/// billboard billboardIndex selects, so a new selection moves a running animation to that
	/// billboard.
	/// </summary>
	private float billboardFadeValue = 0;
	private float billboardFadeIncrement = 0;
	private bool billboardIsFading = false;
	private float billboardSlideValue = 0;
	private float billboardSlideTargetValue = 0;
	private float billboardSlideIncrement = 0;
	private bool billboardIsSliding = false;

	// Tap input vars
	private bool handledLastTouch = false;
	/// <summary>
	/// Time of the last absolute tap. In TAP_ABSOLUTE mode a powerup hit more than 0.5 s after it
	/// is not scored, and a scored hit sets it to 0. handledLastTouch, declared above, limits each
	/// touch to one offset change until all fingers lift.
	/// </summary>
	private float lastTouchTime = 0;

	// Geometry and particle spawning.
	public _OBJECTSPAWNINFO[] GeometrySpawnObjects;
	/// <summary>
	/// Spawn tables: each entry pairs a prefab with the event key that triggers it, a lead added in
	/// quarter-second units of travel, and a flag limiting it to advanced devices. Awake fills
	/// defaults when a table is empty.
	/// </summary>
	public _OBJECTSPAWNINFO[] ParticleSpawnObjects;
	
	// Misc.
	private float tilt = 0.0f;
	/// <summary>
	/// tilt is the raw steering value for this step, applied as offset -= tilt * dt * 60.
	/// tiltVisual moves halfway toward it on each input call (tap modes hold it at 0) and rolls the
	/// ship model 5 degrees per unit.
	/// </summary>
	private float tiltVisual = 0.0f;
	private Vector3 shipBezierNormal;
	private List<GameObject> trackPieces = null;
	/// <summary>
	/// Resampled centre-line points, about 120 units apart after InitializeBezierPath, with their
	/// normals in pathNormal. Only the first pointcount entries are used; the arrays keep their
	/// original length.
	/// </summary>
	private Vector3[] pathPoint;
	/// <summary>
	/// Midpoint of each point and its successor, with the last point wrapping to point 0. Ship
	/// curves run from one midpoint to the next with the shared point as control, which keeps the
	/// direction continuous across segment joins.
	/// </summary>
	private Vector3[] pathBezierPoint;
	private Vector3[] pathNormal;
	private Vector3[] pathBezierNormal;
	private Vector3[] pathRotation;
	private Vector3[] pathBezierRotation;
	/// <summary>
	/// Number of usable path points. InitializeBezierPath can lower it when its walk closes the
	/// loop early, and every index into the path arrays is taken modulo this value.
	/// </summary>
	private int pointcount;
	/// <summary>
	/// Sideways drift per step: it comes from track curvature for the player and from ray steering
	/// for the AI.
	/// </summary>
	private float smoothSlide = 0;
	/// <summary>
	/// Ship position after the previous FixedUpdate. The hit ray runs from here to the new
	/// position, so each step's whole motion is checked for collisions.
	/// </summary>
	private Vector3 lastPosition;
	private Vector3 lastForward;
	/// <summary>
	/// Centre-line position from the previous step. FixedUpdate takes the step from the new centre
	/// point back to it as lastForward, which measures the bend.
	/// </summary>
	private Vector3 lastTrackPosition;
	private Vector3 destCameraPosition;
	private Quaternion destCameraRotation;
	// Powerup bar visuals.
	private GameObject[] powerupBar;
	/// <summary>
	/// powerupBar holds up to 10 collected spheres parented to the camera. When Streak reaches a
	/// multiple of 10, all ten move to powerupBarAnimation, fly off for 0.5 s and are destroyed,
	/// and powerupBarPos returns to 0.
	/// </summary>
	private GameObject[] powerupBarAnimation;
	private int powerupBarPos;
	private bool powerupBarAnimationIsPlaying;
	private float powerupBarAnimationTime = 0.0f;
	// Music timer.
	private float musicTimer = 0;
	/// <summary>
	/// count is the index of the current path segment and t the position within it, from 0 to 1. t
	/// grows by moveSpeed per second, so at moveSpeed 0.5 the ship crosses one segment in 2 s.
	/// </summary>
	public int count = 0;
	public float t = 0.0f;
	private int powerupIndex = 0;
	/// <summary>
	/// Extra ship height from GetJumpHeight while isJumping is set; jumpStartTime is the musicTimer
	/// value when the ramp was hit.
	/// </summary>
	private float verticalOffset = 0;
	private bool isJumping = false;
	private float jumpStartTime = 0;
	// Intro countdown.
	private bool[] countdown;

	// End level.
	private bool displayedFinishLine = false;
	/// <summary>
	/// Static, so it can be read without an instance. It is set when the ship hits the finish line,
	/// which switches the ship to AI steering and the camera to the orbiting end view; Awake clears
	/// it.
	/// </summary>
	public static bool finishedLevel = false;
	private bool finishedLevelText = false;
	/// <summary>
	/// Seconds since the finish; it drives the end camera's orbit angle, its distance and its blend
	/// speed.
	/// </summary>
	private float finishedTimer = 0;
	/// <summary>
	/// Raw time of the first parsed event, subtracted from every event time so the first event
	/// lands at 0.
	/// </summary>
	private float nextEventShift=0;
	
	// The list containing all the scene's powerups so that their parents can be accessed.
	public struct _POWERUPENTRY
	{
		public GameObject gameObject;
		public Transform childTransform;
	}
	/// <summary>
	/// Ring buffer of spawned powerups and ramps, each stored with the child that faces the camera.
	/// Awake reallocates it with 30 slots, and each spawn destroys whatever object still occupies
	/// the following slot, so at most 29 tracked objects survive.
	/// </summary>
	private _POWERUPENTRY[] powerupList = new _POWERUPENTRY[30];

	// Effects
	private enum CUREFFECT
	{
		NONE,
		TRACKFLASH
	}
	/// <summary>
	/// Timed track effect: effectsTimer counts down in Update, and TRACKFLASH blinks the track
	/// blend colour until the timer goes negative.
	/// </summary>
	private CUREFFECT effectType = CUREFFECT.NONE;
	private float effectsTimer = 0;
	/// <summary>
	/// Barrel roll state: barrelrollPos moves by barrelrollStep each FixedUpdate until its size
	/// reaches barrelrollCount full turns.
	/// </summary>
	private bool barrelrollActive = false;
	private float barrelrollPos = 0;
	private float barrelrollStep = 0.1f;
	private float barrelrollCount = 1;
	private bool changeTrackColor = true;
	private string[] cheers01 = {"AWESOME!", "SUPER!", "KEEP GOING!", "YOU ROCK!", "OH YEAH!", "OUTSTANDING!", "SPECTACULAR!", "EXCEPTIONAL!", "UNBELIEVABLE!"};
	private string[] cheers02 = {"UNSTOPPABLE!", "NO WAY!", "FANTASTIC!", "REMARKABLE!", "WHAT A RUN!", "SHOCKING!", "BRILLIANT!", "MARVELOUS!", "TERRIFIC!"};
	/// <summary>
	/// Index into trackColors; it stays -1 until the first 10-hit streak. While it is -1,
	/// LateUpdate uses the fixed gray scheme and startingSkyColor.
	/// </summary>
	private int trackColorIndex = -1;
	private List<Color> trackColors = new List<Color>();
	public Color startingSkyColor=Color.cyan;
	/// <summary>
	/// Sent to the track as _BlendCtrl. 0.5 gray is the resting value, and the flash alternates
	/// between 1 and 0.5 gray.
	/// </summary>
	private Color trackBlendColor = new Color(0.5f,0.5f,0.5f,0.5f);
	/// <summary>
	/// Set while paused, so pausing and resuming the audio each run once per pause.
	/// </summary>
	private bool pauseLock = false;
	/// <summary>
	/// Toggled for each spawned ring, so successive rings spin in opposite directions.
	/// </summary>
	private bool ringFlip = false;
	/// <summary>
	/// Level clock that stops while paused, because Update returns before adding deltaTime. All
	/// intro stages and the spawn start time read it; it is static and reset in Start.
	/// </summary>
	public static float myTimeSinceLevelLoad = 0.0f;
	private bool firstupdate = true;
	
	// Steering type.
	private enum TOUCH_STEERING
	{
		OFF,
		BUTTON,
		SLIDE,
		TAP_ABSOLUTE,
		TAP_RELATIVE,
		TAP_FIXED,
		END	// communicates enum size
	}
	private enum TILT_STEERING
	{
		ON,
		OFF,
		END
	}
	private enum CAMERA_FOLLOW
	{
		SHIP,
		TRACK,
		END
	}
	private enum DRIFTING_TYPE
	{
		ON,
		OFF,
		END
	}
	// Steering config (defaults).
	private TOUCH_STEERING touchSteering;
	/// <summary>
	/// These keep their default values when the Steering Type preference is missing or unknown:
	/// touch steering OFF, tilt ON, camera following the ship, drifting ON.
	/// </summary>
	private TILT_STEERING tiltSteering;
	private CAMERA_FOLLOW cameraFollow;
	private DRIFTING_TYPE driftingType;

	/// <summary>
	/// Event time and jump length of the most recently spawned ramp. Rings use them to sit on the
	/// jump arc, and a ramp hit ends its jump after this duration.
	/// </summary>
	private float lastJumpTime, lastJumpDuration;

	private int ringCounter=0;

	public enum DIFFICULTY
	{
		Easy,
		Medium,
		Hard,
		Hard7
	}
	//Device tilt management
	float deviceTiltY;
	float tiltInput;
	/// <summary>
	/// The last four calibrated accelerometer samples per axis, written in a ring at
	/// devicePrevTiltIndex. lerpTiltX and lerpTiltY are exponential averages of the same samples.
	/// </summary>
	float[] devicePrevTiltArrayX;
	float[] devicePrevTiltArrayY;
	private const int prevTiltArraySize = 4;
	int devicePrevTiltIndex;
	float lerpTiltX;
	float lerpTiltY;
	
	// set by PowerupWatcher object when the next level is loaded just after level splash
	public static bool ignoreTouchInput = false;
	
	/// <summary>
	/// Sky desaturation: a miss sets the target to 1 and each hit lowers it by 0.2.
	/// skyGrayScaleLerpAmt follows the target, rising 0.05 per FixedUpdate and dropping at once.
	/// </summary>
	private float skyGrayScaleAmt=0.0f;
	private float skyGrayScaleLerpAmt=0.0f;

	/// <summary>
	/// Set whenever a colour input changes. LateUpdate writes material colours only while it is
	/// true, and then clears it.
	/// </summary>
	private bool colorsChanged=false;
	private Transform myTransform;
	private Transform cameraTransform;
	private Transform guitarshipTransform;
	private GameObject laserblastjetGameObject;
	private GameObject skysphereGameObject;

	/// <summary>
	/// Counts FixedUpdate steps; every fourth step turns the powerup spheres toward the camera.
	/// </summary>
	private int fixedUpdateCount;

	private Texture texCalibrateBG;
	private Texture texCalibrateFG;

	float textDecayTime, textDecayCount, textScaleRate, textBaseAlpha;
	/// <summary>
	/// Smoothed, calibrated acceleration shown by the calibration widget while paused.
	/// </summary>
	Vector3 accelAvg;
	
	/// <summary>
	/// Parses midiData into EventList, points every cursor at the first event, and applies the Easy
	/// or Hard7 lane remap. It needs at least one event in EventList by the time it reaches the
	/// cursor setup, because element 0 is read there.
	/// </summary>
	void MidiOpen()
	{
		if(midiData != null)
		{
			reader = new StringReader(midiData.text);
			// The first two lines are header lines and are not parsed.
			reader.ReadLine();
			reader.ReadLine();
			string line;
			bool firstEvent = true;
			char[] separator = new char[] { ' ' };
			while((line = reader.ReadLine()) != null)
			{
				// Splits at the first space only, so fields[1] keeps everything after it.
				string[] fields = line.Split(separator, 2);
				if(fields.Length < 2 || !fields[0].StartsWith("T"))
					continue;
				// float.Parse and int.Parse throw on a malformed number, which stops the whole
				// load. The key skips one leading character of the second field.
				float time = float.Parse(fields[0].Substring(1));
				int key = int.Parse(fields[1].Substring(1));
				_EVENT midiEvent = new _EVENT();
				// Event times are relative to the first event.
				if(firstEvent)
				{
					nextEventShift = time;
					firstEvent = false;
				}
				// Converts raw time to seconds at the track's tempo: with musicBPM 141 a raw gap
				// of 10 becomes 10 * 120 / 141 = 8.51 s. MidiMakeEasy multiplies by musicBPM / 120
				// to return to the raw scale.
				midiEvent.EventTime = (time - nextEventShift) * 120f / musicBPM;
				midiEvent.EventKey = key;
				// Keys 5 and 6 are not added at parse time.
				if(midiEvent.EventKey != 5 && midiEvent.EventKey != 6)
					EventList.Add(midiEvent);
			}
		}
		// Every cursor starts on element 0 with its index at 1, and the done flags are cleared, so
		// each consumer begins with the first event.
		nextPowerupEvent = EventList[0];
		curPowerupEventIndex = 1;
		bPowerupEventListDone = false;
		nextShipEvent = EventList[0];
		curShipEventIndex = 1;
		nextGeometryEvent = EventList[0];
		curGeometryEventIndex = 1;
		bGeometryEventListDone = false;
		nextBillboardEvent = EventList[0];
		curBillboardEventIndex = 1;
		nextParticleEvent = EventList[0];
		curParticleEventIndex = 1;
		bParticleEventListDone = false;
		// Easy and Hard7 rewrite lane keys in place; Medium and Hard keep the file's keys.
		if(difficultySetting == DIFFICULTY.Easy)
			MidiMake3Lanes();
		if(difficultySetting == DIFFICULTY.Hard7)
			MidiMake7Lanes();
	}
	
	/// <summary>
	/// Moves the powerup cursor one event on. At the end of the list it sets bPowerupEventListDone,
	/// which stops Update's powerup loop, and leaves the last event pending.
	/// </summary>
	bool MidiReadNextPowerupEvent()
	{
		if(curPowerupEventIndex < EventList.Count)
		{
			nextPowerupEvent = EventList[curPowerupEventIndex++];
			return true;
		}
		bPowerupEventListDone = true;
		return false;
	}
	
	/// <summary>
	/// Moves the ship cursor one event on and picks nextShipEventDifferentKey. At the end it
	/// returns false without setting a done flag, so Update's loops stop by breaking on the return
	/// value.
	/// </summary>
	bool MidiReadNextShipEvent()
	{
		if(curShipEventIndex < EventList.Count)
		{
			nextShipEvent = EventList[curShipEventIndex++];
			nextShipEventDifferentKey = nextShipEvent.EventKey;
			// Look ahead for a different lane that comes up soon.
			int lookAheadEnd = Mathf.Min(curShipEventIndex + 4, EventList.Count);
			// Looks at up to four following events for a lane note (key below 5) on another lane
			// within 1 s. For example, keys 1 at 10.0 s, 16 at 10.2 s and 3 at 10.5 s give 3.
			for(int i = curShipEventIndex; i < lookAheadEnd; i++)
			{
				if(EventList[i].EventKey != nextShipEvent.EventKey && EventList[i].EventKey < 5 && EventList[i].EventTime - nextShipEvent.EventTime < 1f)
				{
					nextShipEventDifferentKey = EventList[i].EventKey;
					break;
				}
			}
			// A key of 5 or more here maps to the centre lane 2. This happens when the pending
			// event is a jump or effect key and no different lane was found.
			if(nextShipEventDifferentKey >= 5)
				nextShipEventDifferentKey = 2;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// At the end of the list the pending time is pushed to 1e8 seconds, so the time test in Update
	/// cannot pass again, and the done flag is set.
	/// </summary>
	bool MidiReadNextGeometryEvent()
	{
		if(curGeometryEventIndex < EventList.Count)
		{
			nextGeometryEvent = EventList[curGeometryEventIndex++];
			return true;
		}
		nextGeometryEvent.EventTime = 1e+08f;
		bGeometryEventListDone = true;
		return false;
	}
	
	/// <summary>
	/// Billboards have no done flag; the 1e8 time alone keeps UpdateBillboardStuff from processing
	/// the last event again.
	/// </summary>
	bool MidiReadNextBillboardEvent()
	{
		if(curBillboardEventIndex < EventList.Count)
		{
			nextBillboardEvent = EventList[curBillboardEventIndex++];
			return true;
		}
		nextBillboardEvent.EventTime = 1e+08f;
		return false;
	}
	
	/// <summary>
	/// Same pattern as the geometry cursor: a 1e8 time plus a done flag when the list runs out.
	/// </summary>
	bool MidiReadNextParticleEvent()
	{
		if(curParticleEventIndex < EventList.Count)
		{
			nextParticleEvent = EventList[curParticleEventIndex++];
			return true;
		}
		nextParticleEvent.EventTime = 1e+08f;
		bParticleEventListDone = true;
		return false;
	}
	
	// Moves the outer lanes inwards so only the middle three are used.
	void MidiMake3Lanes()
	{
		// Only keys 0 and 4 change, so 0, 1, 2, 3, 4 become 1, 1, 2, 3, 3. Jump, ring and effect
		// keys pass through untouched.
		for(int i = 0; i < EventList.Count; i++)
		{
			if(EventList[i].EventKey == 0)
			{
				_EVENT midiEvent = EventList[i];
				midiEvent.EventKey = 1;
				EventList[i] = midiEvent;
			}
			if(EventList[i].EventKey == 4)
			{
				_EVENT midiEvent = EventList[i];
				midiEvent.EventKey = 3;
				EventList[i] = midiEvent;
			}
		}
	}
	
	// Spreads the five note lanes over seven lanes.
	void MidiMake7Lanes()
	{
		// laneShift is 0 after the last key 0 and 2 after the last key 4, so key k lands on lane k
		// or k + 2. Repeats alternate with a neighbouring lane, and any jump is capped at 3 lanes
		// from prevKey, which holds the previous original key. For example, keys 4, 2, 2 at the
		// start of the list become lanes 3, 4, 5.
		int laneShift = 0;
		int repeatCount = 0;
		int lastLane = -1;
		int prevKey = 0;
		for(int i = 0; i < EventList.Count; i++)
		{
			int lane = 0;
			if(EventList[i].EventKey == 0)
				laneShift = 0;
			if(EventList[i].EventKey == 4)
				laneShift = 2;
			// Keys 5 and 6 map to 8; every other key of 7 or more maps to -1 and is left
			// unchanged.
			if(EventList[i].EventKey < 5)
				lane = EventList[i].EventKey + laneShift;
			else if(EventList[i].EventKey == 5)
				lane = 8;
			else if(EventList[i].EventKey == 6)
				lane = 8;
			else
				lane = -1;
			if(lane >= 0 && lane < 7)
			{
				if(lane == lastLane)
					repeatCount++;
				else
				{
					lastLane = lane;
					repeatCount = 0;
				}
				// Alternate repeated notes between neighbouring lanes.
				if(repeatCount > 0)
				{
					// Odd repeat counts move the lane by one, down from lanes 1 and 6 and up from
					// the others, so a repeated note alternates between two lanes.
					if(lane == 1 || lane == 6)
						lane -= repeatCount & 1;
					else
						lane += repeatCount & 1;
				}
				if(lane - prevKey > 3)
					lane = prevKey + 3;
				if(lane - prevKey < -3)
					lane = prevKey - 3;
			}
			// Lane 8 entries are rewritten but do not update prevKey.
			if(lane >= 0)
			{
				if(lane != 8)
					prevKey = EventList[i].EventKey;
				_EVENT midiEvent = EventList[i];
				midiEvent.EventKey = lane;
				EventList[i] = midiEvent;
			}
		}
	}
	
	// Limits lane changes so notes can be reached more easily.
	void MidiMakeEasy()
	{
		// Rewrites lane notes so the ship can reach them. A note right after a jump key, or less
		// than 0.5 raw units before the next jump, goes to lane 2. A note that repeats the
		// previous original key copies the previous remapped lane; otherwise the step from the
		// previous lane is capped by the time between the notes. Keys above 4 are skipped.
		int prevIndex = 0;
		int prevOriginalKey = 0;
		int nextJumpIndex = -1;
		bool jumpSeen = false;
		int i;
		// Finds the first lane note, which becomes the reference; jumpSeen starts cleared.
		for(i = 0; i < EventList.Count; i++)
		{
			if(EventList[i].EventKey < 5)
			{
				prevIndex = i;
				prevOriginalKey = EventList[prevIndex].EventKey;
				jumpSeen = false;
				break;
			}
			if(EventList[i].EventKey >= 15 && EventList[i].EventKey <= 20)
				jumpSeen = true;
		}
		for(i = prevIndex + 1; i < EventList.Count; i++)
		{
			if(EventList[i].EventKey > 4)
			{
				if(EventList[i].EventKey >= 15 && EventList[i].EventKey <= 20)
					jumpSeen = true;
				continue;
			}
			int originalKey = EventList[i].EventKey;
			// The next jump is searched for again only after the current note has passed the
			// cached index, starting just after the previous lane note.
			if(nextJumpIndex < i)
			{
				for(int j = prevIndex + 1; j < EventList.Count; j++)
				{
					if(EventList[j].EventKey >= 15 && EventList[j].EventKey <= 20)
					{
						nextJumpIndex = j;
						break;
					}
				}
			}
			// Distance to the next jump in the raw note-file scale (seconds times musicBPM / 120);
			// it is 9999 when no jump lies ahead.
			float beatsToJump;
			if(nextJumpIndex > i)
				beatsToJump = (EventList[nextJumpIndex].EventTime - EventList[i].EventTime) * (musicBPM / 120f);
			else
				beatsToJump = 9999f;
			if(jumpSeen || beatsToJump < 0.5f)
			{
				// Notes around jumps go to the center lane.
				_EVENT midiEvent = EventList[i];
				midiEvent.EventKey = 2;
				EventList[i] = midiEvent;
			}
			else if(EventList[i].EventKey != EventList[prevIndex].EventKey)
			{
				if(EventList[i].EventKey == prevOriginalKey)
				{
					_EVENT midiEvent = EventList[i];
					midiEvent.EventKey = EventList[prevIndex].EventKey;
					EventList[i] = midiEvent;
				}
				else
				{
					int keyDiff = EventList[i].EventKey - EventList[prevIndex].EventKey;
					float beats = (EventList[i].EventTime - EventList[prevIndex].EventTime) * (musicBPM / 120f);
					// The allowed lane step grows with time. At musicBPM 141, notes 0.3 s apart
					// give 0.3 * 1.175 = 0.35, so maxStep = (int)(0.35 + 0.76) = 1, and a jump
					// from lane 0 to key 4 becomes lane 1.
					int maxStep = (int)(beats + 0.75f + 0.01f);
					if(Mathf.Abs(keyDiff) > maxStep)
					{
						_EVENT midiEvent = EventList[i];
						if(keyDiff > 0)
							midiEvent.EventKey = EventList[prevIndex].EventKey + maxStep;
						else
							midiEvent.EventKey = EventList[prevIndex].EventKey - maxStep;
						EventList[i] = midiEvent;
					}
				}
			}
			// Debug builds log the original and final key, marking changed notes with asterisks.
			if(Debug.isDebugBuild)
				Debug.Log("Note: " + originalKey + "  " + EventList[i].EventKey + (originalKey != EventList[i].EventKey ? "****" : string.Empty));
			prevIndex = i;
			prevOriginalKey = originalKey;
			jumpSeen = false;
		}
	}
	
	// Pushes environment particles away from the track.
	void CleanEnvironmentAroundTrack(float trackWidth)
	{
		// Pushes each environment particle out of a tube of radius trackWidth + particle size
		// around every centre-line segment, then writes the particles back and marks the work
		// done. When there is no emitter or no particle it returns before setting the flag, so
		// Update calls it again next frame.
		if(environmentParticles == null)
			return;
		if(environmentParticles.particleEmitter == null)
			return;
		Particle[] particles = environmentParticles.particleEmitter.particles;
		int particleCount = environmentParticles.particleEmitter.particleCount;
		bool useWorldSpace = environmentParticles.particleEmitter.useWorldSpace;
		if(particleCount <= 0)
			return;
		int i;
		// Local-space particles are converted with the emitter's transform before the test and
		// converted back after it.
		if(!useWorldSpace)
		{
			for(i = 0; i < particleCount; i++)
				particles[i].position = environmentParticles.transform.TransformPoint(particles[i].position);
		}
		// Four relaxation passes. Each pass moves an overlapping particle by half its overlap, so
		// a particle pushed by one segment can settle against the neighbouring segments.
		for(int pass = 0; pass < 4; pass++)
		{
			for(int p = 0; p < pointcount - 1; p++)
			{
				Vector3 segmentStart = pathPoint[p];
				Vector3 segmentEnd = pathPoint[p + 1];
				Vector3 segmentDir = segmentEnd - segmentStart;
				float segmentLength = Vector3.Magnitude(segmentDir);
				segmentDir = Vector3.Normalize(segmentDir);
				for(i = 0; i < particleCount; i++)
				{
					Vector3 particlePos = particles[i].position;
					float size = particles[i].size;
					float along = Vector3.Dot(particlePos - segmentStart, segmentDir);
					// Only particles whose projection falls on the segment, extended by the same
					// margin at both ends, are tested.
					if(along > -(size + trackWidth) && along < segmentLength + size + trackWidth)
					{
						Vector3 closest = segmentStart + segmentDir * along;
						float distance = Vector3.Distance(closest, particlePos);
						if(distance < size + trackWidth)
						{
							Vector3 away = Vector3.Normalize(particlePos - closest);
							// Example: with trackWidth 100, size 2 and distance 60, the particle
							// moves (102 - 60) * 0.5 = 21 units further from the segment.
							particlePos += away * (size + trackWidth - distance) * 0.5f;
						}
						particles[i].position = particlePos;
					}
				}
			}
		}
		if(!useWorldSpace)
		{
			for(i = 0; i < particleCount; i++)
				particles[i].position = environmentParticles.transform.InverseTransformPoint(particles[i].position);
		}
		environmentParticles.particleEmitter.particles = particles;
		// This flag alone stops Update from calling again.
		trackEnvironmentHasBeenCleared = true;
	}
	
	void Awake()
	{
		// Loads everything the level needs, parses the notes and builds the path before Start
		// runs; the progress bar steps mark its stages. On this device generation the game runs at
		// half time scale until the GO step sets it back to 1.
		if(iPhoneSettings.generation == iPhoneGeneration.iPhone3G)
			Time.timeScale=0.5f;
		if(Debug.isDebugBuild)
			Debug.Log("TrackRacer.Awake():  begin " + Time.realtimeSinceStartup);
		GameController.IncrementProgressBar();

		// cache
		myTransform = transform;
		cameraTransform = Camera.main.transform;

		devicePrevTiltArrayX = new float[prevTiltArraySize];
		devicePrevTiltArrayY = new float[prevTiltArraySize];
		for(int i=0;i<prevTiltArraySize;i++)
		{
			devicePrevTiltArrayX[i] = 0f;
			devicePrevTiltArrayY[i] = 0f;
		}
		// Static, so it is cleared on every level load.
		ignoreTouchInput = false;
		// Setup steering type.
		if(PlayerPrefs.HasKey("Steering Type"))
		{
			if(Debug.isDebugBuild)
				Debug.Log("Steering Type is: " + PlayerPrefs.GetString("Steering Type"));
			// Each of the three known preference values sets all four steering options together.
			// Tap mode also turns drifting off, so bends no longer push the ship sideways.
			if(PlayerPrefs.GetString("Steering Type") == "tilt")
			{
				cameraFollow = CAMERA_FOLLOW.SHIP;
				tiltSteering = TILT_STEERING.ON;
				touchSteering = TOUCH_STEERING.BUTTON;
				driftingType = DRIFTING_TYPE.ON;
			}
			else if(PlayerPrefs.GetString("Steering Type") == "touch")
			{
				cameraFollow = CAMERA_FOLLOW.SHIP;
				tiltSteering = TILT_STEERING.OFF;
				touchSteering = TOUCH_STEERING.SLIDE;
				driftingType = DRIFTING_TYPE.ON;
			}
			else if(PlayerPrefs.GetString("Steering Type") == "tap")
			{
				cameraFollow = CAMERA_FOLLOW.SHIP;
				tiltSteering = TILT_STEERING.OFF;
				touchSteering = TOUCH_STEERING.TAP_FIXED;
				driftingType = DRIFTING_TYPE.OFF;
			}
		}
		else if(Debug.isDebugBuild)
			Debug.Log("Steering Type is not set!");
		// Setup difficulty.
		difficultySetting = DIFFICULTY.Medium;
		// Difficulty starts at Medium, and the preference can only pick Easy, Medium or Hard. The
		// choice must be made before the bundle block below, which loads different note data for
		// Hard.
		if(PlayerPrefs.HasKey("Level Difficulty"))
		{
			if(Debug.isDebugBuild)
				Debug.Log("Difficulty is: " + PlayerPrefs.GetString("Level Difficulty"));
			if(PlayerPrefs.GetString("Level Difficulty") == "Easy")
				difficultySetting = DIFFICULTY.Easy;
			else if(PlayerPrefs.GetString("Level Difficulty") == "Medium")
				difficultySetting = DIFFICULTY.Medium;
			else if(PlayerPrefs.GetString("Level Difficulty") == "Hard")
				difficultySetting = DIFFICULTY.Hard;
		}
		else if(Debug.isDebugBuild)
			Debug.Log("Difficulty is: not set!");
		
		// Setup target key map.
		eventKeyMap = new int[7];
		// Identity map: event key k spawns a powerup in lane k.
		eventKeyMap[0] = 0;
		eventKeyMap[1] = 1;
		eventKeyMap[2] = 2;
		eventKeyMap[3] = 3;
		eventKeyMap[4] = 4;
		eventKeyMap[5] = 5;
		eventKeyMap[6] = 6;

		// Make sure sound effects list exists.
		if(musicTracks == null || musicTracks.Length == 0)
			musicTracks = new AudioSource[1];

		// Setup level only if it has not already been setup (like when editing a track).
		if(musicTracks[0] == null)
		{
			
			// An empty first music slot means the level is set up from scratch, with assets taken
			// from the downloaded bundle and from Resources. In either case the checks after this
			// block fill anything still missing.
			if(Debug.isDebugBuild)
				Debug.Log("track racer 1: " + Time.realtimeSinceStartup);
			GameController.IncrementProgressBar();
			// Sound assets.
			musicTracks[0] = cameraTransform.Find("Music Track 1").gameObject.GetComponent(typeof(AudioSource)) as AudioSource;
			// Seven multiplier sound effects; FixedUpdate picks one for each 10-hit streak step.
			soundEffects = new AudioClip[7];
			soundEffects[0] = Resources.Load("Sounds/PPG4_effect_1_compressed") as AudioClip;
			soundEffects[1] = Resources.Load("Sounds/PPG4_effect_2_compressed") as AudioClip;
			soundEffects[2] = Resources.Load("Sounds/PPG4_effect_3_compressed") as AudioClip;
			soundEffects[3] = Resources.Load("Sounds/PPG4_effect_4_compressed") as AudioClip;
			soundEffects[4] = Resources.Load("Sounds/PPG4_effect_5_compressed") as AudioClip;
			soundEffects[5] = Resources.Load("Sounds/PPG4_effect_6_compressed") as AudioClip;
			soundEffects[6] = Resources.Load("Sounds/PPG4_effect_7_compressed") as AudioClip;
			if(Debug.isDebugBuild)
				Debug.Log("track racer 2: " + Time.realtimeSinceStartup);
			GameController.IncrementProgressBar();
			// The track mesh, texture and colour file come from the bundle; a path already
			// assigned in the scene is kept.
			if(path == null)
				path = LoadAsset.DLC.assetBundle.Load("Track") as GameObject;
			TrackTexture = LoadAsset.DLC.assetBundle.Load("TrackTexture") as Texture;
			trackColorFile = LoadAsset.DLC.assetBundle.Load("TrackColorFile") as TextAsset;

			if(Debug.isDebugBuild)
				Debug.Log("track racer 3: " + Time.realtimeSinceStartup);
			GameController.IncrementProgressBar();
			// Music assets
			if(difficultySetting == DIFFICULTY.Hard)
				midiData = LoadAsset.DLC.assetBundle.Load("midiDataHard") as TextAsset;
			else
				midiData = LoadAsset.DLC.assetBundle.Load("midiData") as TextAsset;
			// The bundle's flythrough rig is instantiated and its controller child is kept. It
			// supplies the intro camera until GO destroys it.
			GameObject FlythroughCamera = Instantiate(LoadAsset.DLC.assetBundle.Load("Flythrough")) as GameObject;
			flythroughController = FlythroughCamera.transform.Find("Flythrough Controller").gameObject;
			// The ship model and jet effect from the bundle are parented under this object with
			// fixed names. The later existence checks and Find calls rely on those names.
			GameObject guitarShip = LoadAsset.DLC.assetBundle.Load("shipModel") as GameObject;
			if(guitarShip != null)
			{
				GameObject ga;
				ga = Instantiate(guitarShip, Vector3.zero, Quaternion.identity) as GameObject;
				ga.name = "guitarShipAnimated";
				ga.transform.parent = transform;
			}
			GameObject shipParticles = LoadAsset.DLC.assetBundle.Load("shipParticles") as GameObject;
			if(shipParticles != null)
			{
				GameObject ga;
				ga = Instantiate(shipParticles) as GameObject;
				ga.name = "Laser Blast Jet";
				ga.transform.parent = transform;
			}
			// The bundle is unloaded (the assets loaded from it stay) and its download disposed here,
			// so every asset it supplies must be loaded above this line.
			LoadAsset.DLC.assetBundle.Unload(false);
			LoadAsset.DLC.Dispose();

			maxSpeedClip = Resources.Load("Sounds/Missile_Rip_By2_compressed") as AudioClip;
			chimeClip = Resources.Load("Sounds/chime up") as AudioClip;
			if(GameController.IsDeviceAdvanced())
			{
				powerUpClip = Resources.Load("Sounds/energy_charge_gun_slow_compressed") as AudioClip;
				spaceAmbience = Resources.Load("Sounds/Space Ambience - short_compressed") as AudioClip;
			}
			FanfareCheveron = Resources.Load("FX/Particles/Chevron Parent") as GameObject;
			FanfareParticles = Resources.Load("FX/Particles/Fanfare Particles") as GameObject;
			FanfareParticles5X = Resources.Load("FX/Particles/Fanfare Parent") as GameObject;
			StarField = Resources.Load("FX/Particles/StarField Effect") as GameObject;
			TrackPiece = Resources.Load("Prefabs/Track Piece") as GameObject;
			JumpRamp = Resources.Load("Prefabs/Jump") as GameObject;
			FinishLine = Resources.Load("Prefabs/Finish Line") as GameObject;
			JumpRing = Resources.Load("Prefabs/Jump Ring") as GameObject;
			JumpRingParticles = Resources.Load("FX/Particles/Jump Ring Particles") as GameObject;
			TrackRing = Resources.Load("Prefabs/Track Ring") as GameObject;
			powerUpParticles = new GameObject[5];
			powerUpParticles[0] = Resources.Load("FX/Particles/Powerup Red") as GameObject;
			powerUpParticles[1] = Resources.Load("FX/Particles/Powerup Yellow") as GameObject;
			powerUpParticles[2] = Resources.Load("FX/Particles/Powerup Green") as GameObject;
			powerUpParticles[3] = Resources.Load("FX/Particles/Powerup Blue") as GameObject;
			powerUpParticles[4] = Resources.Load("FX/Particles/Powerup Purple") as GameObject;
			// FixedUpdate's ray test switches on these tags. They are set on the prefab assets, so
			// every later instance carries them.
			JumpRamp.tag = "Jump Miss";
			JumpRamp.transform.Find("jump").tag = "Jump";
			JumpRing.tag = "Jump Ring";
			FinishLine.tag = "Finish Line";
			if(Debug.isDebugBuild)
				Debug.Log("track racer 4: " + Time.realtimeSinceStartup);
			GameController.IncrementProgressBar();
		}

		// Fallbacks for a scene that did not run the bundle block, or for a bundle that lacked an
		// asset.
		if(path == null)
			path = Resources.Load("Prefabs/Default Track") as GameObject;
		if(GameObject.Find("guitarShipAnimated") == null)
		{
			GameObject ga;
			ga = Instantiate(Resources.Load("Prefabs/guitarShipAnimated"), Vector3.zero, Quaternion.identity) as GameObject;
			ga.name = "guitarShipAnimated";
			ga.transform.parent = this.transform;
		}
		if(GameObject.Find("Laser Blast Jet") == null)
		{
			GameObject ga;
			ga = Instantiate(Resources.Load("FX/Particles/Laser Blast Jet")) as GameObject;
			ga.name = "Laser Blast Jet";
			ga.transform.parent = this.transform;
		}
		// Hard7 uses seven powerup prefabs, one per lane; Green is loaded for lanes 0, 3 and 6.
		if(difficultySetting == DIFFICULTY.Hard7)
		{
			powerUps = new GameObject[7];
			powerUps[0] = Resources.Load("Prefabs/Powerups/Green") as GameObject;
			powerUps[1] = Resources.Load("Prefabs/Powerups/Red") as GameObject;
			powerUps[2] = Resources.Load("Prefabs/Powerups/Yellow") as GameObject;
			powerUps[3] = Resources.Load("Prefabs/Powerups/Green") as GameObject;
			powerUps[4] = Resources.Load("Prefabs/Powerups/Blue") as GameObject;
			powerUps[5] = Resources.Load("Prefabs/Powerups/Purple") as GameObject;
			powerUps[6] = Resources.Load("Prefabs/Powerups/Green") as GameObject;
		}
		else
		{
			powerUps = new GameObject[5];
			powerUps[0] = Resources.Load("Prefabs/Powerups/Red") as GameObject;
			powerUps[1] = Resources.Load("Prefabs/Powerups/Yellow") as GameObject;
			powerUps[2] = Resources.Load("Prefabs/Powerups/Green") as GameObject;
			powerUps[3] = Resources.Load("Prefabs/Powerups/Blue") as GameObject;
			powerUps[4] = Resources.Load("Prefabs/Powerups/Purple") as GameObject;
		}
		// On each prefab the root is tagged as a miss and one numbered child as the hit target.
		// The child's name is later parsed to choose the hit particle colour, so these names must
		// stay the numbers 1 to 5.
		if(difficultySetting == DIFFICULTY.Hard7)
		{
			powerUps[0].tag = "Powerup Miss";
			powerUps[0].transform.Find("3").tag = "Powerup";	// far left
			powerUps[0].transform.Find("3").gameObject.isStatic = true;
			powerUps[1].tag = "Powerup Miss";
			powerUps[1].transform.Find("1").tag = "Powerup";
			powerUps[1].transform.Find("1").gameObject.isStatic = true;
			powerUps[2].tag = "Powerup Miss";
			powerUps[2].transform.Find("2").tag = "Powerup";
			powerUps[2].transform.Find("2").gameObject.isStatic = true;
			powerUps[3].tag = "Powerup Miss";
			powerUps[3].transform.Find("3").tag = "Powerup";	// center
			powerUps[3].transform.Find("3").gameObject.isStatic = true;
			powerUps[4].tag = "Powerup Miss";
			powerUps[4].transform.Find("4").tag = "Powerup";
			powerUps[4].transform.Find("4").gameObject.isStatic = true;
			powerUps[5].tag = "Powerup Miss";
			powerUps[5].transform.Find("5").tag = "Powerup";
			powerUps[5].transform.Find("5").gameObject.isStatic = true;
			powerUps[6].tag = "Powerup Miss";
			powerUps[6].transform.Find("3").tag = "Powerup";	// far right
			powerUps[6].transform.Find("3").gameObject.isStatic = true;
		}
		else
		{
			powerUps[0].tag = "Powerup Miss";
			powerUps[0].transform.Find("1").tag = "Powerup";
			powerUps[0].transform.Find("1").gameObject.isStatic = true;
			powerUps[1].tag = "Powerup Miss";
			powerUps[1].transform.Find("2").tag = "Powerup";
			powerUps[1].transform.Find("2").gameObject.isStatic = true;
			powerUps[2].tag = "Powerup Miss";
			powerUps[2].transform.Find("3").tag = "Powerup";
			powerUps[2].transform.Find("3").gameObject.isStatic = true;
			powerUps[3].tag = "Powerup Miss";
			powerUps[3].transform.Find("4").tag = "Powerup";
			powerUps[3].transform.Find("4").gameObject.isStatic = true;
			powerUps[4].tag = "Powerup Miss";
			powerUps[4].transform.Find("5").tag = "Powerup";
			powerUps[4].transform.Find("5").gameObject.isStatic = true;
		}
		// The same colour particle list as in the bundle block, loaded when that block did not
		// run.
		if(powerUpParticles.Length == 0)
		{
			powerUpParticles = new GameObject[5];
			powerUpParticles[0] = Resources.Load("FX/Particles/Powerup Red") as GameObject;
			powerUpParticles[1] = Resources.Load("FX/Particles/Powerup Yellow") as GameObject;
			powerUpParticles[2] = Resources.Load("FX/Particles/Powerup Green") as GameObject;
			powerUpParticles[3] = Resources.Load("FX/Particles/Powerup Blue") as GameObject;
			powerUpParticles[4] = Resources.Load("FX/Particles/Powerup Purple") as GameObject;
		}
		// Refills the effects when the first slot is empty; a filled first slot is taken to mean
		// all seven are loaded.
		if(soundEffects.Length == 0)
			soundEffects = new AudioClip[7];
		if(soundEffects[0] == null)
		{
			soundEffects[0] = Resources.Load("Sounds/PPG4_effect_1_compressed") as AudioClip;
			soundEffects[1] = Resources.Load("Sounds/PPG4_effect_2_compressed") as AudioClip;
			soundEffects[2] = Resources.Load("Sounds/PPG4_effect_3_compressed") as AudioClip;
			soundEffects[3] = Resources.Load("Sounds/PPG4_effect_4_compressed") as AudioClip;
			soundEffects[4] = Resources.Load("Sounds/PPG4_effect_5_compressed") as AudioClip;
			soundEffects[5] = Resources.Load("Sounds/PPG4_effect_6_compressed") as AudioClip;
			soundEffects[6] = Resources.Load("Sounds/PPG4_effect_7_compressed") as AudioClip;
		}
		if(maxSpeedClip == null)
		{
			maxSpeedClip = Resources.Load("Sounds/Missile_Rip_By2_compressed") as AudioClip;
			chimeClip = Resources.Load("Sounds/chime up") as AudioClip;
			if(GameController.IsDeviceAdvanced())
			{
				powerUpClip = Resources.Load("Sounds/energy_charge_gun_slow_compressed") as AudioClip;
				spaceAmbience = Resources.Load("Sounds/Space Ambience - short_compressed") as AudioClip;
			}
		}
		
		// The flythrough loop lasts 8 s, the same as TIME_PLAYER_GETS_CONTROL. Its AutoDestruct
		// components are removed so the rig stays until the GO step destroys it.
		if(flythroughController == null)
			flythroughController = GameObject.Find("Flythrough Controller");
		(flythroughController.GetComponent(typeof(FlythroughController)) as FlythroughController).SecondsForFullLoop = 8;
		Destroy(flythroughController.GetComponent(typeof(AutoDestruct)));
		if(flythroughController.transform.parent)
			Destroy(flythroughController.transform.parent.GetComponent(typeof(AutoDestruct)));
		// Reuses an orbit object already in the scene, or instantiates the default one when that
		// prefab exists.
		if(OrbitObject == null)
		{
			OrbitObject = GameObject.Find("Orbit Object(Clone)");
			if(OrbitObject == null)
			{
				GameObject orbitObject = Resources.Load("Prefabs/Default Orbit Object") as GameObject;
				if(orbitObject != null)
					OrbitObject = Instantiate(orbitObject, Vector3.zero, Quaternion.identity) as GameObject;
			}
		}

		if(startText == null)
		{
			startText = GameObject.Find("Status Text").GetComponent(typeof(GUIText)) as GUIText;
			startTextShadow = GameObject.Find("Status Text Shadow").GetComponent(typeof(GUIText)) as GUIText;
		}
		if(JumpRingParticles == null)
			JumpRingParticles = Resources.Load("FX/Particles/Jump Ring Particles") as GameObject;
		if(SpinParticles == null)
			SpinParticles = Resources.Load("FX/Particles/Spin Particles") as GameObject;
		if(FanfareCheveron == null)
			FanfareCheveron = Resources.Load("FX/Particles/Chevron Parent") as GameObject;
		if(FanfareParticles == null)
			FanfareParticles = Resources.Load("FX/Particles/Fanfare Particles") as GameObject;
		if(FanfareParticles5X == null)
			FanfareParticles5X = Resources.Load("FX/Particles/Fanfare Parent") as GameObject;
		if(StarField == null)
			StarField = Resources.Load("FX/Particles/StarField Effect") as GameObject;
		// If none selected, use standard color settings.
		if(trackColorFile == null)
			trackColorFile = Resources.Load("Text/StdTrackColors") as TextAsset;
		if(TrackPiece == null)
			TrackPiece = Resources.Load("Prefabs/Track Piece") as GameObject;
		if(TextPrefab == null)
		{
			GameObject prefab = Resources.Load("Prefabs/3DText") as GameObject;
			TextPrefab = prefab.GetComponent(typeof(TextMesh)) as TextMesh;
		}
		// The track prefab always gets the default track material, then the bundle texture if one
		// was loaded. The negative mip bias keeps distant parts of the texture sharper.
		TrackPiece.renderer.material =Resources.Load("Meshes/Materials/defaultTrack") as Material;
		if(TrackTexture != null)
			TrackPiece.renderer.material.mainTexture = TrackTexture;
		TrackPiece.renderer.material.mainTexture.mipMapBias=-2;
		if(JumpRamp == null)
			JumpRamp = Resources.Load("Prefabs/Jump") as GameObject;
		if(FinishLine == null)
			FinishLine = Resources.Load("Prefabs/Finish Line") as GameObject;
		if(JumpRing == null)
			JumpRing = Resources.Load("Prefabs/Jump Ring") as GameObject;
		if(JumpRingParticles == null)
			JumpRingParticles = Resources.Load("FX/Particles/Jump Ring Particles") as GameObject;
		
		// Marks the prefabs as static before any instance is made.
		TrackPiece.isStatic = true;
		JumpRing.isStatic = true;
		foreach(GameObject pu in powerUps)
			pu.isStatic = true;
		foreach(GameObject ppu in powerUpParticles)
			ppu.isStatic = true;
		// Setup spawnable geometry and particle list.
		if(GeometrySpawnObjects == null || GeometrySpawnObjects.Length == 0)
		{
			// Default geometry table: keys 31 to 34 and 39, plus the same prefabs on keys 5, 6, 11
			// and 12 for advanced devices only. An offset of 2 places the fire pots half a second
			// of travel further ahead.
			GeometrySpawnObjects = new _OBJECTSPAWNINFO[9];
			// 0
			GeometrySpawnObjects[0] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[0].prefabName = Resources.Load("Prefabs/blueRing") as GameObject;
			GeometrySpawnObjects[0].midiKey = 31;
			GeometrySpawnObjects[0].positionOffset = 0;
			// 1
			GeometrySpawnObjects[1] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[1].prefabName = Resources.Load("Prefabs/Geo Event Light Tunnel") as GameObject;
			GeometrySpawnObjects[1].midiKey = 32;
			GeometrySpawnObjects[1].positionOffset = 0;
			// 2
			GeometrySpawnObjects[2] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[2].prefabName = Resources.Load("Prefabs/Geo Event FirePots") as GameObject;
			GeometrySpawnObjects[2].midiKey = 33;
			GeometrySpawnObjects[2].positionOffset = 2;
			// 3
			GeometrySpawnObjects[3] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[3].prefabName = Resources.Load("Prefabs/Geo Event FirePots") as GameObject;
			GeometrySpawnObjects[3].midiKey = 34;
			GeometrySpawnObjects[3].positionOffset = 2;
			// 4
			GeometrySpawnObjects[4] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[4].prefabName = Resources.Load("Prefabs/Geo Event Stars") as GameObject;
			GeometrySpawnObjects[4].midiKey = 39;
			GeometrySpawnObjects[4].positionOffset = 0;
			// 5 (stars)
			GeometrySpawnObjects[5] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[5].prefabName = Resources.Load("Prefabs/Geo Event Stars") as GameObject;
			GeometrySpawnObjects[5].midiKey = 5;
			GeometrySpawnObjects[5].positionOffset = 0;
			GeometrySpawnObjects[5].advancedDevicesOnly = true;
			// 6 (light tunnel)
			GeometrySpawnObjects[6] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[6].prefabName = Resources.Load("Prefabs/Geo Event Light Tunnel") as GameObject;
			GeometrySpawnObjects[6].midiKey = 6;
			GeometrySpawnObjects[6].positionOffset = 0;
			GeometrySpawnObjects[6].advancedDevicesOnly = true;
			// 7 (blue ring)
			GeometrySpawnObjects[7] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[7].prefabName = Resources.Load("Prefabs/blueRing") as GameObject;
			GeometrySpawnObjects[7].midiKey = 11;
			GeometrySpawnObjects[7].positionOffset = 0;
			GeometrySpawnObjects[7].advancedDevicesOnly = true;
			// 8 (FirePots)
			GeometrySpawnObjects[8] = new _OBJECTSPAWNINFO();
			GeometrySpawnObjects[8].prefabName = Resources.Load("Prefabs/Geo Event FirePots") as GameObject;
			GeometrySpawnObjects[8].midiKey = 12;
			GeometrySpawnObjects[8].positionOffset = 2;
			GeometrySpawnObjects[8].advancedDevicesOnly = true;
		}
		if(ParticleSpawnObjects == null || ParticleSpawnObjects.Length == 0)
		{
			// Default particle table: keys 35 to 38, plus the same effects on keys 10, 9, 8 and 7
			// for advanced devices only.
			ParticleSpawnObjects = new _OBJECTSPAWNINFO[8];
			// 0
			ParticleSpawnObjects[0] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[0].prefabName = Resources.Load("FX/Particles/Particle Event Fireworks 1") as GameObject;
			ParticleSpawnObjects[0].midiKey = 35;
			ParticleSpawnObjects[0].positionOffset = 0;
			// 1
			ParticleSpawnObjects[1] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[1].prefabName = Resources.Load("FX/Particles/Particle Event Fireworks 2") as GameObject;
			ParticleSpawnObjects[1].midiKey = 36;
			ParticleSpawnObjects[1].positionOffset = 0;
			// 2
			ParticleSpawnObjects[2] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[2].prefabName = Resources.Load("FX/Particles/Particle Event Fireworks 3") as GameObject;
			ParticleSpawnObjects[2].midiKey = 37;
			ParticleSpawnObjects[2].positionOffset = 0;
			// 3
			ParticleSpawnObjects[3] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[3].prefabName = Resources.Load("FX/Particles/Particle Event Starfield") as GameObject;
			ParticleSpawnObjects[3].midiKey = 38;
			ParticleSpawnObjects[3].positionOffset = 2;
			// 4 (fireworks 1)
			ParticleSpawnObjects[4] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[4].prefabName = Resources.Load("FX/Particles/Particle Event Fireworks 1") as GameObject;
			ParticleSpawnObjects[4].midiKey = 10;
			ParticleSpawnObjects[4].positionOffset = 0;
			ParticleSpawnObjects[4].advancedDevicesOnly = true;
			// 5 (fireworks 2)
			ParticleSpawnObjects[5] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[5].prefabName = Resources.Load("FX/Particles/Particle Event Fireworks 2") as GameObject;
			ParticleSpawnObjects[5].midiKey = 9;
			ParticleSpawnObjects[5].positionOffset = 0;
			ParticleSpawnObjects[5].advancedDevicesOnly = true;
			// 6 (fireworks 3)
			ParticleSpawnObjects[6] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[6].prefabName = Resources.Load("FX/Particles/Particle Event Fireworks 3") as GameObject;
			ParticleSpawnObjects[6].midiKey = 8;
			ParticleSpawnObjects[6].positionOffset = 0;
			ParticleSpawnObjects[6].advancedDevicesOnly = true;
			// 7 (starfield)
			ParticleSpawnObjects[7] = new _OBJECTSPAWNINFO();
			ParticleSpawnObjects[7].prefabName = Resources.Load("FX/Particles/Particle Event Starfield") as GameObject;
			ParticleSpawnObjects[7].midiKey = 7;
			ParticleSpawnObjects[7].positionOffset = 2;
			ParticleSpawnObjects[7].advancedDevicesOnly = true;
		}
		
		// Start the music tracks.
		if(Application.isEditor)
			musicTracks[0].clip = Resources.Load(PlayerPrefs.GetString("EditorMusicPath")) as AudioClip;
		// The music source starts here at volume 0. When note data exists, the GO step restarts it
		// from time 0 at the music volume.
		musicTracks[0].volume = 0.0f;
		musicTracks[0].Play();
		string filePath = PlayerPrefs.GetString("AudioFilePath");
		// The streaming plugin is prepared with the stored file path now and started at GO.
		ALStreamingAudioPlugin.PrepareToPlay(filePath);

		// Play every clip once silently so it is loaded before the race.
		if(GameController.IsDeviceAdvanced())
		{
			for(int i = 0; i < soundEffects.Length; i++)
				Camera.main.audio.PlayOneShot(soundEffects[i],0.0f);
		}
		Camera.main.audio.PlayOneShot(maxSpeedClip,0);
		Camera.main.audio.PlayOneShot(chimeClip,0);
		if(GameController.IsDeviceAdvanced())
		{
			Camera.main.audio.PlayOneShot(powerUpClip,0.0f);
			Camera.main.audio.PlayOneShot(spaceAmbience,0.0f);
		}
		if(Debug.isDebugBuild)
			Debug.Log("track racer 5: " + Time.realtimeSinceStartup);
		GameController.IncrementProgressBar();
		// For Hard the hard note data, when set, replaces midiData before parsing (a bundle has
		// already loaded it into midiData). The lane remap only reacts to Easy and Hard7.
		if(difficultySetting == DIFFICULTY.Hard && midiDataHard != null)
			midiData = midiDataHard;
		// The note list is parsed only once midiData is final, and before any Update reads the
		// cursors.
		MidiOpen();
		// Track colours feed the colour change on every 10-hit streak.
		LoadTrackColors();
		powerupBarPos = 0;
		finishedLevel = false;
		// One flag per intro stage (title, sound cue, READY, SET, GO), so each stage runs once.
		countdown = new bool[5] {false, false, false, false, false};
		
		// These lookups depend on the child names set when the ship and jet were instantiated.
		guitarshipTransform = myTransform.Find("guitarShipAnimated");
		laserblastjetGameObject = myTransform.Find("Laser Blast Jet").gameObject;
		skysphereGameObject = GameObject.Find("Skybox Sphere");

		// The jet effect is switched on at GO and by hits, and switched off by misses.
		laserblastjetGameObject.SetActiveRecursively(false);

		if(Debug.isDebugBuild)
			Debug.Log("track racer 6: " + Time.realtimeSinceStartup);
		GameController.IncrementProgressBar();
		float time=Time.realtimeSinceStartup;
		// Builds the resampled path that Start, spawning and movement all index into.
		InitializeBezierPath();
		if(Debug.isDebugBuild)
			Debug.Log("InitializeBezierPath():  time taken = " + (int)((Time.realtimeSinceStartup - time)*1000)+"ms");
		if(Debug.isDebugBuild)
			Debug.Log("track racer 7: " + Time.realtimeSinceStartup);
		GameController.IncrementProgressBar();
		// Strips are built from the raw mesh, independent of the resampled path, and are skipped
		// in debug mesh mode.
		if(splitTrackIntoStrips && !debugMesh)
		{
			time=Time.realtimeSinceStartup;
			SplitTrackIntoStrips();
			if(Debug.isDebugBuild)
				Debug.Log("SplitTrackIntoStrips():  time taken = " + (int)((Time.realtimeSinceStartup - time)*1000)+"ms");
		}

		// Thirty slots for the spawn ring buffer, and below, ten slots for the powerup bar, one
		// per hit in a multiplier step.
		powerupList = new _POWERUPENTRY[30];
		for(int i = 0; i < 30; i++)
			powerupList[i] = new _POWERUPENTRY();
		powerupBar = new GameObject[10];
		powerupBarAnimation = new GameObject[10];

		GameObject MFXgameObject = GameObject.Find("MultiplierFX");
		if(MFXgameObject != null)
			FXController = MFXgameObject.GetComponent(typeof(MultiplierEffect)) as MultiplierEffect;
		
		// Lets Update clean the environment particles once, after 0.5 s of level time.
		trackEnvironmentHasBeenCleared=false;
		
		texCalibrateBG = Resources.Load("_GUI/CalibrationBase") as Texture;
		texCalibrateFG = Resources.Load("_GUI/CalibrationBullet") as Texture;

		if(Debug.isDebugBuild)
			Debug.Log("TrackRacer.Awake():  end " + Time.realtimeSinceStartup);
		GameController.IncrementProgressBar();
	}
	
	void InitializeBezierPath()
	{
		// Resamples the track mesh into points spaced 120 units apart and builds the point, normal
		// and midpoint arrays that every curve uses. The mesh is read as pairs of edge vertices
		// per cross-section, so each point is the mean of a pair.
		MeshFilter meshFilter = path.GetComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh pathMesh = meshFilter.sharedMesh;
		// One point per vertex pair, capped by the number of two-triangle quads: a mesh with 400
		// vertices and 1194 indices gives min(199, 200) = 199.
		pointcount = Mathf.Min(pathMesh.triangles.Length / 6, pathMesh.vertexCount / 2);
		Vector3[] vertices = pathMesh.vertices;
		Vector3[] normals = pathMesh.normals;
		// Create BEZIERPOINTs
		pathPoint = new Vector3[pointcount];
		float[] segmentDistance = new float[pointcount+1];
		Matrix4x4 xform = Matrix4x4.identity;
		// Debug mode uses the raw vertices themselves and labels each one with its index.
		if(debugMesh)
		{
			for(int i = 0; i < pointcount; i++) 
			{
				pathPoint[i] = xform.MultiplyPoint3x4(vertices[i]);
				TextMesh pointLabel = Instantiate(TextPrefab, pathPoint[i], Quaternion.identity) as TextMesh;
				pointLabel.text = i.ToString();
			}
		}
		else
		{
			float distance;
			for(int i = 0; i < pointcount * 2; i += 2) 
			{
				pathPoint[i >> 1] = xform.MultiplyPoint3x4((vertices[i] + vertices[i + 1]) * 0.5f);
				if(i != 0)
				{
					distance = Vector3.Distance(pathPoint[(i >> 1) - 1], pathPoint[i >> 1]);
					segmentDistance[i >> 1] = distance;
				}
			}
			// Closing distance from the last point back to the first, stored at both ends of
			// segmentDistance.
			distance = Vector3.Distance(pathPoint[pointcount - 1], pathPoint[0]);
			segmentDistance[pointcount] = distance;
			segmentDistance[0] = distance;
		}
		// Target spacing of the resampled points, in mesh units.
		const float DISTANCE_BETWEEN_TRACK_EVENT_MARKS = 120.0f;
		pathNormal = new Vector3[pointcount];
		// Normals are averaged per vertex pair, like the points, in both modes.
		for(int i = 0; i < pointcount * 2; i += 2) 
			pathNormal[i / 2] = xform.MultiplyVector(Vector3.Lerp(normals[i], normals[i + 1], 0.5f)).normalized;
		
		pathBezierPoint = new Vector3[pointcount];
		pathBezierNormal = new Vector3[pointcount];
		for(int i = 0; i < pointcount; i++) 
		{
			pathBezierPoint[i] = Vector3.Lerp(pathPoint[i], pathPoint[(i+1 == pointcount)?0:i+1], 0.5f);
			pathBezierNormal[i] = Vector3.Lerp(pathNormal[i], pathNormal[(i+1 == pointcount)?0:i+1], 0.5f);
		}

		// The walk starts one step before startpoint, so the first GetNextPointEx lands on it.
		dir = 1;
		count = -1;

		startpoint = Mathf.Clamp(startpoint, 0, pointcount - 1);
		if (startpoint != 0)
			count = startpoint - dir;
		endpoint = Mathf.Clamp(endpoint, 0, pointcount - 1);

		// GetNextPointEx builds straight-chord curves. Its control point is the midpoint of the
		// two ends, so (1-t)²p1 + 2t(1-t)(p1+p3)/2 + t²p3 reduces to p1 + t(p3 - p1), and
		// distances are measured along chords.
		GetNextPointEx();
		Vector3[] newPathPoint = new Vector3[pointcount];
		Vector3[] newPathNormal = new Vector3[pointcount];
		// Point 0 is kept as it is; its normal is the raw first vertex normal, not the averaged
		// pair.
		newPathPoint[0] = pathPoint[0];
		newPathNormal[0] = normals[0];
		// oldCount marks the starting segment. Returning to it after more than 100 points means
		// the walk has gone around the loop, and pointcount is cut to the points placed so far.
		int oldCount=count;
		for(int i = 1; i < pointcount; i++) 
		{
			Vector3 newP = newPathPoint[i - 1];
			Vector3 targetP = GetBezierPoint(shipBez.point, 1);
			float targetDistance;
			float diff;
			float currDistance = Vector3.Distance(newP, targetP);
			// When the current chord ends closer than 120 units, whole chords are added until the
			// summed distances from the previous point to each chord end reach 120. The search
			// then starts in the middle of the last chord with a half-chord step.
			if (currDistance < DISTANCE_BETWEEN_TRACK_EVENT_MARKS)  // oops, we need next quad..
			{
				while (currDistance < DISTANCE_BETWEEN_TRACK_EVENT_MARKS)
				{
					t = 1;
					GetNextPointEx();
					if(i>100 && count == oldCount) // road not wide enough or something, stop trying
					{
						pointcount=i;
						break;
					}
					targetP = GetBezierPoint(shipBez.point, 1);
					currDistance += Vector3.Distance(newP, targetP);
				}
				t -= 0.5f;
				targetDistance = 0.5f;
			}
			else
			{
				// Otherwise the search starts halfway between the current t and the chord end,
				// with a step equal to that half-gap.
				targetDistance = (1 - t) * 0.5f;
				t += targetDistance;
			}
			newP = GetBezierPoint(shipBez.point, t);
			// Twelve halving steps follow: t moves back when the candidate is too far and forward
			// when it is too close. The search ends within about 0.5 / 2^11 of a chord.
			diff = Vector3.Distance(newP, newPathPoint[i - 1]) - DISTANCE_BETWEEN_TRACK_EVENT_MARKS;
			// Binary search for the point at the wanted distance, with a fixed number of steps.
			for(int x = 0; x < 12; x++)
			{
				if (diff > 0)
					t -= targetDistance;
				else
					t += targetDistance;
				targetDistance *= 0.5f;
				newP = GetBezierPoint(shipBez.point, t);
				diff = Vector3.Distance(newP, newPathPoint[i - 1]) - DISTANCE_BETWEEN_TRACK_EVENT_MARKS;
			}
			// The normal is taken from the same chord at the found t.
			newPathNormal[i] = GetBezierPoint(shipBez.normal, t);
			newPathPoint[i] = newP;
			if(i>100 && count == oldCount) // road not wide enough or something, stop trying
			{
				pointcount=i;
				break;
			}
		}
		// The resampled points replace the originals. The midpoints are then rebuilt over the
		// possibly shorter pointcount, so the last midpoint wraps to the new point 0.
		for(int i = 0; i < pointcount; i++)
		{
			pathPoint[i] = newPathPoint[i];
			pathNormal[i] = newPathNormal[i];
		}
		// Recompute bezier paths.
		for(int i = 0; i < pointcount; i++) 
		{
			pathBezierPoint[i] = Vector3.Lerp(pathPoint[i], pathPoint[(i+1 == pointcount)?0:i+1], 0.5f);
			pathBezierNormal[i] = Vector3.Lerp(pathNormal[i], pathNormal[(i+1 == pointcount)?0:i+1], 0.5f);
		}
	}
	
	void SplitTrackIntoStrips()
	{
		// Cuts the raw track mesh into separate textured strips. Each piece takes vertex pairs
		// until it has 148 cross-sections or passes 3200 units of length, and consecutive pieces
		// share one cross-section so no gap opens between them.
		MeshFilter meshFilter = path.GetComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh pathMesh = meshFilter.sharedMesh;
		Vector3[] vertices = pathMesh.vertices;

		trackPieces = new List<GameObject>();
	
		List<Vector3> newVertices = new List<Vector3>();
		List<Vector2> newUV = new List<Vector2>();
		List<int> newIndices = new List<int>();
		float vCoord = 0;
		// This value determines the height of a piece (larger = less fine tesselation).
		float stepHeight = 0.04f / moveSpeed;

		Vector3 oldMidpoint;
		Vector3 midpoint;
		int counter = 0;
		bool finishTrack = false;
		// The last piece ends on vertex pair 0 and 1, which closes the loop, and sets finishTrack
		// to stop.
		while(!finishTrack)
		{
			// A new piece keeps only the fractional V, so its first cross-section, shared with the
			// previous piece, repeats the same texture phase.
			vCoord %= 1.0f;
			newVertices.Clear();
			newUV.Clear();
			newIndices.Clear();
			
			oldMidpoint = (vertices[counter] + vertices[counter + 1]) * 0.5f;
			float length = 0;
			bool stopTrackPieceLoop = false;
			for(int i = 0; i < 296 && !stopTrackPieceLoop; i += 2)
			{
				int index1;
				int index2;
				if(counter + i > vertices.Length - 2)
				{
					stopTrackPieceLoop = true;
					finishTrack = true;
					index1 = 0;
					index2 = 1;
				}
				else
				{
					index1 = counter + i;
					index2 = counter + i + 1;
				}
				midpoint = (vertices[index1] + vertices[index2]) * 0.5f;
				float distance = Vector3.Distance(oldMidpoint, midpoint);
				length += distance;
				// V grows with centre-line distance: with moveSpeed 0.5, stepHeight is 0.08, so
				// 12.5 units of track span one texture repeat.
				vCoord += distance * stepHeight;
				oldMidpoint = midpoint;

				// The closing cross-section rounds V up to a whole number, so the texture ends on
				// a tile boundary where the loop meets its start.
				if(finishTrack)
					vCoord = Mathf.Ceil(vCoord);
				// Defines outside edge of track.
				if(difficultySetting == DIFFICULTY.Easy)
				{
					// Easy narrows the strip to 60% of the mesh width with UVs 0.2..0.8. Hard7
					// widens it by widthMultiplier7lanes with UVs -0.2..1.2, and other levels keep
					// the mesh edges with UVs 0..1.
					newVertices.Add(midpoint + (vertices[index1] - midpoint) * 0.6f);
					newVertices.Add(midpoint + (vertices[index2] - midpoint) * 0.6f);
					newUV.Add(new Vector2(0.8f, vCoord));
					newUV.Add(new Vector2(0.2f, vCoord));
				}
				else if(difficultySetting == DIFFICULTY.Hard7)
				{
					newVertices.Add(midpoint + (vertices[index1] - midpoint) * widthMultiplier7lanes);
					newVertices.Add(midpoint + (vertices[index2] - midpoint) * widthMultiplier7lanes);
					newUV.Add(new Vector2(1.2f, vCoord));
					newUV.Add(new Vector2(-0.2f, vCoord));
				}
				else
				{
					newVertices.Add(vertices[index1]);
					newVertices.Add(vertices[index2]);
					newUV.Add(new Vector2(1.0f, vCoord));
					newUV.Add(new Vector2(0.0f, vCoord));
				}
				
				// End track.
				if(length > 3200)
					stopTrackPieceLoop = true;
			}

			// Two triangles per pair of cross-sections, with indices shifted by 2 per section:
			// section i gives (2i+1, 2i+3, 2i) and (2i, 2i+3, 2i+2).
			int[] indicesPiece = new int[6] {1, 3, 0, 0, 3, 2};
			int lengthPieces = (newVertices.Count - 2) / 2;
			for(int i = 0; i < lengthPieces; i++)
			{
				for(int j = 0; j < 6; j++)
					newIndices.Add(indicesPiece[j] + i * 2);
			}
			
			trackPieces.Add(Instantiate(TrackPiece, Vector3.zero, Quaternion.identity) as GameObject);
			MeshFilter newMeshFilter = trackPieces[trackPieces.Count - 1].GetComponent(typeof(MeshFilter)) as MeshFilter;
			newMeshFilter.mesh.Clear();
			newMeshFilter.mesh.vertices = newVertices.ToArray();
			newMeshFilter.mesh.uv = newUV.ToArray();
			newMeshFilter.mesh.triangles = newIndices.ToArray();
			newMeshFilter.mesh.Optimize();
			// Advancing by the piece's vertex count minus one pair makes the last cross-section
			// the first one of the next piece.
			counter += newVertices.Count - 2;
		}
	}
	
	void DisableScreenDarkening()
	{
		// The flag is written true and then false, which leaves the screen unable to dim.
		iPhoneSettings.screenCanDarken = true;
		iPhoneSettings.screenCanDarken = false;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Resets per-level state, puts the ship at the start of segment 1, removes the
		// loading-screen objects and tells the GUI that the game has started. It relies on Awake
		// having built the path and the spawn tables.
		gameLoaded = false;
		if(Debug.isDebugBuild)
			Debug.Log("TrackRacer.Start():  begin " + Time.realtimeSinceStartup);
		GameController.IncrementProgressBar();

		musicTimer = 0;
		
		startText.material.color = Color.white;
		startText.text = startTextShadow.text = "";
		DisableScreenDarkening();

		// Setup billboards so none is initially active.
		for(int i = 0; i < BillboardObjects.Length; i++)
			BillboardObjects[i].active = false;
		// All billboards start hidden, and no billboard animation is running.
		billboardIndex = 0;
		billboardIsFading = false;
		billboardIsSliding = false;

		// Setup powerup bar animation vars.
		powerupBarAnimationIsPlaying = false;
		
		// Initialize ship position.
		t = 0;
		// t = 0 and count = 0 followed by GetNextPoint place the ship at the start of segment 1;
		// the GO step repeats this.
		count = 0;
		smoothSlide = 0;
		GetNextPoint();
		laserblastjetGameObject.SetActiveRecursively(false);
		// The ship sits shipHeight above the curve along its normal and looks at the same-t point
		// of the next segment, raised by the same height.
		myTransform.position = GetBezierPoint(shipBez.point, t);
		myTransform.position += GetBezierPoint(shipBez.normal, t) * (shipHeight + verticalOffset);
		myTransform.rotation = Quaternion.FromToRotation(Vector3.up, GetBezierPoint(shipBez.normal, t));
		myTransform.LookAt(GetBezierPoint(shipBez.forward, t) + GetBezierPoint(shipBez.normal, t) * shipHeight, myTransform.TransformDirection(0.0f, 1.0f, 0.0f));
		lastForward = myTransform.forward;
		lastTrackPosition = lastPosition = myTransform.position;

		// Kill loading screen.
		Destroy(GameObject.Find("LoadAsset"));
		Destroy(GameObject.Find("Loading Screen"));
		Destroy(GameObject.Find("Main Menu Music(Clone)"));
		// Play space ambience after loading is done to prevent crashes.
		if(GameController.IsDeviceAdvanced())
			Camera.main.audio.PlayOneShot(spaceAmbience, 1 * GameController.sfxVolume);
		// The level clock and the sky desaturation start from zero; colorsChanged forces the first
		// LateUpdate to write the colours.
		myTimeSinceLevelLoad=0.0f;
		skyGrayScaleAmt=0.0f;
		skyGrayScaleLerpAmt=0.0f;
		colorsChanged=true;
		
		// One tiny instance of each common prefab is created 20 units below the ship, and each
		// gets an AutoDestruct. This needs at least five geometry entries and one particle entry.
		Vector3 nowherePos = myTransform.position + new Vector3(0, -20, 0);
		Vector3 powerupScale = new Vector3(0.01f, 0.01f, 0.01f);
		GameObject spawnedObject;
		spawnedObject = Instantiate(powerUps[0], nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(GeometrySpawnObjects[0].prefabName, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(GeometrySpawnObjects[1].prefabName, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(GeometrySpawnObjects[2].prefabName, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(GeometrySpawnObjects[3].prefabName, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(GeometrySpawnObjects[4].prefabName, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(JumpRamp, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(JumpRing, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(ParticleSpawnObjects[0].prefabName, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(FanfareCheveron, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		spawnedObject = Instantiate(FanfareParticles, nowherePos, Quaternion.identity) as GameObject;
		spawnedObject.transform.localScale = powerupScale;
		spawnedObject.AddComponent(typeof(AutoDestruct));
		
		(Camera.main.GetComponent(typeof(GameGUIController)) as GameGUIController).StartGame();

		if(Debug.isDebugBuild)
			Debug.Log("TrackRacer.Start():  end " + Time.realtimeSinceStartup);
		GameController.IncrementProgressBar();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Keeps the level clock, consumes note events for spawning and animates billboards;
		// pausing freezes all of it, including myTimeSinceLevelLoad. The first call deletes the
		// Scene preference and forces one garbage collection.
		if(firstupdate)
		{
			PlayerPrefs.DeleteKey("Scene");
			System.GC.Collect();
			if(Debug.isDebugBuild)
				Debug.Log("TrackRacer.Update():  called " + Time.realtimeSinceStartup + "  (first time)");
			firstupdate = false;
		}
		// If game is paused, simply skip any processing.
		if(GameController.paused)
		{
			// Audio is paused and resumed once per pause, and only once the player has control.
			if (!pauseLock)
			{
				pauseLock = true;
				if (myTimeSinceLevelLoad >= TIME_PLAYER_GETS_CONTROL)
				{
					ALStreamingAudioPlugin.Pause();
					musicTracks[0].Pause();
					Camera.main.audio.Pause();
				}
			}
			return;
		}
		if (pauseLock)
		{
			if (myTimeSinceLevelLoad >= TIME_PLAYER_GETS_CONTROL)
			{
				musicTracks[0].volume = 1 * GameController.musicVolume;
				ALStreamingAudioPlugin.Play();
				musicTracks[0].Play();
				Camera.main.audio.Play();
			}
			pauseLock = false;
		}

		// The clock advances only while the game is not paused.
		myTimeSinceLevelLoad += Time.deltaTime;
		
		// Wait for other objects to appear, then clean up particles.
		if(myTimeSinceLevelLoad>0.5f && !trackEnvironmentHasBeenCleared)
			CleanEnvironmentAroundTrack(100f);
		
		// Track flash: the blend colour alternates every 0.1 s between 1 and 0.5 gray. A timer of
		// 0.45 gives tenth 4 (even) and 0.5; a timer of 0.35 gives 3 and 1. When the timer runs
		// out, the blend colour is reset to 0.5 gray.
		if(effectType != CUREFFECT.NONE)
		{
			effectsTimer -= Time.deltaTime;
			switch(effectType)
			{
				case CUREFFECT.TRACKFLASH:
				{
					float v = ((((int)(effectsTimer * 10)) & 1) > 0)?1:0.5f;
					if(v != trackBlendColor.r)	// don't mark colors as changed unless they have
					{
						trackBlendColor = new Color(v, v, v,0.5f);
						colorsChanged=true;
					}
				}
				break;
			}
			if(effectsTimer < 0)
			{
				trackBlendColor = new Color(0.5f,0.5f,0.5f,0.5f); // reset track to normal
				effectsTimer = 0;
			}
		}
		
		
		// Cue intro sound.
		if (myTimeSinceLevelLoad >= 8.3f)
			musicTimer += Time.deltaTime;
		
		// Flash track on beat.
		if(GameController.musicBeatLevel > 0)
			GameController.musicBeatLevel -= Time.deltaTime;
		else
			GameController.musicBeatLevel = 60 / musicBPM;
		
		// musicTimer counts only after 8.3 s of level time and is zeroed at GO, so event times
		// count from 8.3 s. The beat counter above reloads 60 / musicBPM, about 0.43 s at 141 BPM.
		// Each while loop below drains every event whose trigger time has passed, so a slow frame
		// catches up on several events.
		if(midiData != null && myTimeSinceLevelLoad >= TIME_START_SPAWNING_SPHERES)
		{
			// Powerup events fire at their own time minus initialEventPadding.
			while(!bPowerupEventListDone && musicTimer >= nextPowerupEvent.EventTime - initialEventPadding)
			{
				// Skip events at the very start of the song.
				if(nextPowerupEvent.EventTime < 0.3f)
				{
					if(!MidiReadNextPowerupEvent())
						break;
					continue;
				}
				// Ramp keys spawn ramps and ring keys spawn rings; any other key spawns a powerup
				// in the lane eventKeyMap gives it, and an unmapped key spawns nothing.
				if(nextPowerupEvent.EventKey == jumpEventKey1)
					SpawnRamp(0, 3, jumpDuration1);
				else if(nextPowerupEvent.EventKey == jumpEventKey2)
					SpawnRamp(0, 5, jumpDuration2);
				else if(nextPowerupEvent.EventKey == jumpEventKey3)
					SpawnRamp(0, 7, jumpDuration3);
				else if(nextPowerupEvent.EventKey == jumpPowerupKey1)
					SpawnJumpRing(0);
				else if(nextPowerupEvent.EventKey == jumpPowerupKey2)
					SpawnJumpRing(0);
				else if(nextPowerupEvent.EventKey == jumpPowerupKey3)
					SpawnJumpRing(0);
				else
				{
					int targetIndex;
					for(targetIndex = 0; targetIndex < eventKeyMap.Length; targetIndex++)
					{
						if(nextPowerupEvent.EventKey == eventKeyMap[targetIndex])
							break;
					}
					if(targetIndex != eventKeyMap.Length)
						SpawnPowerup(targetIndex);
				}

				MidiReadNextPowerupEvent();
			}

			// Geometry events fire 3.4 s early with the default offset. Key 13 spawns the finish
			// line once.
			while(!bGeometryEventListDone && musicTimer >= nextGeometryEvent.EventTime - (initialEventPadding + initialEventPaddingOffsetGeometry))
			{
				int geoeventindex;
				for(geoeventindex = 0; geoeventindex < GeometrySpawnObjects.Length; geoeventindex++)
				{
					if(nextGeometryEvent.EventKey == GeometrySpawnObjects[geoeventindex].midiKey)
					{
						if(displayEvents)
							SpawnGeometry(0, geoeventindex);
						break;
					}
					else if(nextGeometryEvent.EventKey == 13 && !displayedFinishLine)
					{
						SpawnFinishLine();
						displayedFinishLine = true;
					}
				}
				if (!MidiReadNextGeometryEvent() && !displayedFinishLine) // emergency place track finish line if it wasn't put...
				{
					SpawnFinishLine();
					displayedFinishLine = true;
				}
			}
			// Particle events fire 2 s after their time with the default offset.
			while(!bParticleEventListDone && musicTimer >= nextParticleEvent.EventTime - (initialEventPadding + initialEventPaddingOffsetParticles))
			{
				int peventindex;
				for(peventindex = 0; peventindex < ParticleSpawnObjects.Length; peventindex++)
				{
					if(nextParticleEvent.EventKey == ParticleSpawnObjects[peventindex].midiKey)
						break;
				}
				if(peventindex != ParticleSpawnObjects.Length && displayEvents)
					SpawnParticle(0, peventindex);

				if(!MidiReadNextParticleEvent())
					break;
			}
			
			// With the default offset, the ship cursor passes an event 2 s after its time.
			// Powerups are placed the same 2 s of travel ahead, so nextShipEvent tracks the note
			// the ship is approaching. The cursor stops once the finish line is out.
			while(!displayedFinishLine && musicTimer >= nextShipEvent.EventTime - (initialEventPadding + initialEventPaddingOffsetParticles))
			{
				if(!MidiReadNextShipEvent())
					break;
			}

			// Then skips effect keys (5..14 and above 19), so the pending ship event is a lane
			// note or a jump key.
			while((nextShipEvent.EventKey >= 5) && ((nextShipEvent.EventKey < 15) || (nextShipEvent.EventKey > 19)))
			{
				if(!MidiReadNextShipEvent())
					break;
			}
		}
		UpdateBillboardStuff();
	}

	void UpdateBillboardStuff()
	{
		// Steps the active billboard's fade and slide each frame, then applies billboard events.
		// The steps are per frame, so a fade of 0.01 per frame takes 100 frames.
		if(billboardIsFading)
		{
			billboardFadeValue += billboardFadeIncrement;
            Color guiTextureColor = BillboardObjects[billboardIndex].guiTexture.color;
			guiTextureColor.a = billboardFadeValue;
			BillboardObjects[billboardIndex].guiTexture.color = guiTextureColor;
			// A finished fade-out hides the billboard; a finished fade-in just stops.
			if(billboardFadeValue >= 1 || billboardFadeValue <= 0)
			{
				if(billboardFadeIncrement < 0)
					BillboardObjects[billboardIndex].active = false;
				billboardIsFading = false;
			}
		}
		if(billboardIsSliding)
		{
			billboardSlideValue += billboardSlideIncrement;
            Vector3 guiTexturePosition = BillboardObjects[billboardIndex].transform.position;
			guiTexturePosition.x = billboardSlideValue;
			BillboardObjects[billboardIndex].transform.position = guiTexturePosition;
			// A slide that ends past 0.9 or below 0.1 has left the screen and hides the billboard;
			// one that ends at 0.5 stays shown.
			if(billboardSlideIncrement > 0 && billboardSlideValue >= billboardSlideTargetValue)
			{
				if(billboardSlideTargetValue > 0.9f)
					BillboardObjects[billboardIndex].active = false;
				billboardIsSliding = false;
			}
			else if(billboardSlideIncrement < 0 && billboardSlideValue <= billboardSlideTargetValue)
			{
				if(billboardSlideTargetValue < 0.1f)
					BillboardObjects[billboardIndex].active = false;
				billboardIsSliding = false;
			}
		}
		
		// Billboard events fire at their own time, stop once the finish line is out, and start
		// only after 6 s of level time, like the other spawns.
		if(midiData != null && myTimeSinceLevelLoad >= 6)
		{
			while(!displayedFinishLine && musicTimer >= nextBillboardEvent.EventTime - (initialEventPadding + initialEventPaddingOffsetBillboard))
			{
				// Select next event type.
				if(nextBillboardEvent.EventKey >= billboardEventsStartKey && nextBillboardEvent.EventKey <= billboardEventsStopKey)
				{
					// A selection key picks billboard key - billboardEventsStartKey and hides it;
					// every action below ignores an index past the array.
					billboardIndex = nextBillboardEvent.EventKey - billboardEventsStartKey;
					if(BillboardObjects.Length > billboardIndex)
						BillboardObjects[billboardIndex].active = false;
				}
				
				// Process current event.
				if(BillboardObjects.Length > billboardIndex)
				{
					// Instant on/off
					if(nextBillboardEvent.EventKey == billboardOnKey)
						BillboardObjects[billboardIndex].active = true;
					if(nextBillboardEvent.EventKey == billboardOffKey)
						BillboardObjects[billboardIndex].active = false;
					
					// Fade on/off
					if(nextBillboardEvent.EventKey == billboardFadeOnKey)
					{
						BillboardObjects[billboardIndex].active = true;
                        Color guiTextureColor = BillboardObjects[billboardIndex].guiTexture.color;
						guiTextureColor.a = 0;
						BillboardObjects[billboardIndex].guiTexture.color = guiTextureColor;
						billboardFadeValue = 0;
						// Fade-in and fade-out move the alpha by 0.01 per frame.
						billboardFadeIncrement = 0.01f;
						billboardIsFading = true;
					}
					if(nextBillboardEvent.EventKey == billboardFadeOffKey)
					{
						BillboardObjects[billboardIndex].active = true;
						billboardFadeValue = 1;
						billboardFadeIncrement = -0.01f;
						billboardIsFading = true;
					}
					
					// Slide in.
					if(nextBillboardEvent.EventKey == billboardSlideLeftOnKey)
					{
						BillboardObjects[billboardIndex].active = true;
                        Color guiTextureColor = BillboardObjects[billboardIndex].guiTexture.color;
						guiTextureColor.a = 1;
						BillboardObjects[billboardIndex].guiTexture.color = guiTextureColor;
						// Slides move the billboard's x between the left edge 0, the centre 0.5
						// and the right edge 1, by billboardSlideSpeed per frame.
						billboardSlideValue = 0;
						billboardSlideTargetValue = 0.5f;
						billboardSlideIncrement = billboardSlideSpeed;
						billboardIsSliding = true;
					}
					// Slide out.
					if(nextBillboardEvent.EventKey == billboardSlideLeftOffKey)
					{
						BillboardObjects[billboardIndex].active = true;
                        Color guiTextureColor = BillboardObjects[billboardIndex].guiTexture.color;
						guiTextureColor.a = 1;
						BillboardObjects[billboardIndex].guiTexture.color = guiTextureColor;
						billboardSlideValue = 0.5f;
						billboardSlideTargetValue = 0;
						billboardSlideIncrement = -billboardSlideSpeed;
						billboardIsSliding = true;
					}
					
					// Slide in from right side.
					if(nextBillboardEvent.EventKey == billboardSlideRightOnKey)
					{
						BillboardObjects[billboardIndex].active = true;
                        Color guiTextureColor = BillboardObjects[billboardIndex].guiTexture.color;
						guiTextureColor.a = 1;
						BillboardObjects[billboardIndex].guiTexture.color = guiTextureColor;
						billboardSlideValue = 1;
						billboardSlideTargetValue = 0.5f;
						billboardSlideIncrement = -billboardSlideSpeed;
						billboardIsSliding = true;
					}
					// Slide out.
					if(nextBillboardEvent.EventKey == billboardSlideRightOffKey)
					{
						BillboardObjects[billboardIndex].active = true;
                        Color guiTextureColor = BillboardObjects[billboardIndex].guiTexture.color;
						guiTextureColor.a = 1;
						BillboardObjects[billboardIndex].guiTexture.color = guiTextureColor;
						billboardSlideValue = 0.5f;
						billboardSlideTargetValue = 1;
						billboardSlideIncrement = billboardSlideSpeed;
						billboardIsSliding = true;
					}
				}
			
				if(!MidiReadNextBillboardEvent())
					break;
			}
		}
	}
	
	bool AllowSpawnForThisDevice(_OBJECTSPAWNINFO spawninfo)
	{
		// Entries marked for advanced devices spawn only when GameController reports an advanced
		// device.
		if(spawninfo.advancedDevicesOnly)
			return GameController.IsDeviceAdvanced();
		return true;
	}
	
	void SpawnGeometry(int lane, int geometry_index)
	{
		// Places a geometry prefab on the track ahead of the ship, facing back toward it, at a
		// lead of (22 + positionOffset) / 4 seconds of travel.
		if(geometry_index >= GeometrySpawnObjects.Length)
			return;
		if(!AllowSpawnForThisDevice(GeometrySpawnObjects[geometry_index]))	// decide based on device type
			return;
		
		int bo = GeometrySpawnObjects[geometry_index].positionOffset + 22;
		// Lead in segments: t moves moveSpeed segments per second, so 22 * moveSpeed / 4 is 5.5 s
		// of travel, and the second term subtracts the time already passed since the trigger.
		// Example with moveSpeed 0.5, offset 0 and a trigger 0.02 s late: 2.75 - 0.01 = 2.74,
		// split into 2 whole segments and 0.74.
		float f = bo * moveSpeed / 4 + moveSpeed * (nextGeometryEvent.EventTime - (initialEventPadding + initialEventPaddingOffsetGeometry) - musicTimer);
		bo = (int)f;
		f -= bo;
		for(; f < 0 && bo > 0; f++, bo--);
		// Builds customBez for the target segment. With t = 0.4 and f = 0.74, f + t passes 1, so
		// the curve starts at segment count + 3 and ct = (0.4 + 0.74 + 4) % 1 = 0.14. The + 4
		// keeps the remainder positive for f down to -4.
		ComputeCustomPointFloatOffset(bo, f);
		float ct = (t + f + 4) % 1;
		Vector3 pos = GetBezierPoint(customBez.point, ct);
		Vector3 normal = GetBezierPoint(customBez.normal, ct);
		Vector3 forward = GetBezierPoint(customBez.forward, ct) - pos;
		Quaternion rot = Quaternion.LookRotation(-forward, normal);
		GameObject spawnedObject;
		spawnedObject = Instantiate(GeometrySpawnObjects[geometry_index].prefabName, pos, rot) as GameObject;
		// Objects spawned before the player has control get 8 more seconds of AutoDestruct
		// lifespan, when the prefab has that component.
		if(myTimeSinceLevelLoad < TIME_PLAYER_GETS_CONTROL)
		{
			AutoDestruct ad = spawnedObject.GetComponent(typeof(AutoDestruct)) as AutoDestruct;
			if(ad != null)
				ad.lifeSpan += 8;
		}
	}
	
	void SpawnParticle(int lane, int particle_index)
	{
		if(particle_index >= ParticleSpawnObjects.Length)
			return;
		if(!AllowSpawnForThisDevice(ParticleSpawnObjects[particle_index]))	// decide based on device type
			return;
		
		// Particle events use a base of 2 points and take their timing from the particle event.
		int bo = ParticleSpawnObjects[particle_index].positionOffset + 2;
		// Same lead calculation with a base of 2, which is half a second of travel, using the
		// particle cursor's time.
		float f = bo * moveSpeed / 4 + moveSpeed * (nextParticleEvent.EventTime - (initialEventPadding + initialEventPaddingOffsetParticles) - musicTimer);
		bo = (int)f;
		f -= bo;
		for(; f < 0 && bo > 0; f++, bo--);
		ComputeCustomPointFloatOffset(bo, f);
		float ct = (t + f + 4) % 1;
		Vector3 pos = GetBezierPoint(customBez.point, ct);
		Vector3 normal = GetBezierPoint(customBez.normal, ct);
		Vector3 forward = GetBezierPoint(customBez.forward, ct) - pos;
		// Particles face along the track and sit 10 units above it, and every emitter in the
		// instance is switched on.
		Quaternion rot = Quaternion.LookRotation(forward, normal);
		pos += normal * 10;
		GameObject spawnedObject;
		spawnedObject = Instantiate(ParticleSpawnObjects[particle_index].prefabName, pos, rot) as GameObject;
		Component[] particleEmitters;
		particleEmitters = spawnedObject.GetComponentsInChildren(typeof(ParticleEmitter));
		foreach(ParticleEmitter pe in particleEmitters)
		{
			pe.emit = true;
		}
	}
	
	void SpawnPowerup(int lane)
	{
		// Places a powerup in the given lane 2 s of travel ahead (8 * moveSpeed / 4 segments),
		// minus the time since its trigger, and records it in the ring buffer.
		float f = 8 * (moveSpeed / 4) + moveSpeed * (nextPowerupEvent.EventTime - initialEventPadding - musicTimer);
		int bo = (int)f;
		f -= bo;
		for(; f < 0 && bo > 0; f++, bo--);
		ComputeCustomPointFloatOffset(bo, f);
		float ct = (t + f + 4) % 1;
		
		int laneCalculation;
		float realTrackWidth;
		// Lane centres are at (lane - 2) times trackWidth / 2.5 normally, and at (lane - 3) times
		// trackWidth / 2.5 * 1.1 / 1.4 for Hard7. With trackWidth 87 that is 34.8 or about 27.3
		// units between lanes.
		if(difficultySetting == DIFFICULTY.Hard7)
		{
			laneCalculation = lane - 3;
			realTrackWidth = trackWidth / 2.5f * widthMultiplier7lanes / 1.4f;
		}
		else
		{
			laneCalculation = lane - 2;
			realTrackWidth = trackWidth / 2.5f;
		}

		Vector3 pos = GetBezierPoint(customBez.point, ct);
		Vector3 normal = GetBezierPoint(customBez.normal, ct);
		Vector3 forward = GetBezierPoint(customBez.forward, ct) - pos;
		forward.Normalize();
		// axis is the track's side direction. Subtracting it places lane k where the ship is at
		// offset (2 - k) * trackWidth / 2.5, so lane 0 lies on the side a positive offset moves
		// the ship to.
		Vector3 axis = Vector3.Cross(forward, normal);
		// The powerup is raised powerupHeight * 2 along the normal.
		Vector3 posObstacle = pos - axis * laneCalculation * realTrackWidth + normal * powerupHeight * 2;
		Quaternion rot = Quaternion.LookRotation(forward, normal);
		// Every spawned powerup is counted in HUDScreenController.TotalNumBalls.
		HUDScreenController.TotalNumBalls++;
		powerupList[powerupIndex].gameObject = Instantiate(powerUps[lane], posObstacle, rot) as GameObject;
		// This snippet finds the Transform attached to the child (actual shader-processed powerup), and stores it in
		// the list along with the parent transform.  This allows only the block to spin while the child sphere looks at
		// the main camera rather than the track.
		Component[] pickups;
		// The last non-root Transform found becomes childTransform, which FixedUpdate turns toward
		// the camera every fourth step.
		pickups = powerupList[powerupIndex].gameObject.GetComponentsInChildren(typeof(Transform));

		foreach(Transform pu in pickups)
		{
			if(pu != powerupList[powerupIndex].gameObject.transform)
				powerupList[powerupIndex].childTransform = pu;
		}
		// Destroy the existing powerup at the next powerup index.  This allows the overwriting of the ring buffer without
		// holding onto a Game Object that should have been destroyed by the animation system after opening up the next powerup.
		powerupIndex = (powerupIndex + 1) % powerupList.Length;
		if(powerupList[powerupIndex].gameObject != null)
		{
			Destroy(powerupList[powerupIndex].gameObject);
			powerupList[powerupIndex].gameObject = null;
		}
	}
	
	void SpawnFinishLine()
	{
		float f = 22 * (moveSpeed / 4) + moveSpeed * (nextPowerupEvent.EventTime - initialEventPadding - musicTimer);
		int bo = (int)f;
		f -= bo;
		for(; f < 0 && bo > 0; f++, bo--);
		ComputeCustomPointFloatOffset(bo, f);
		float ct = (t + f + 4) % 1;
		Vector3 pos = GetBezierPoint(customBez.point, ct);
		Vector3 normal = GetBezierPoint(customBez.normal, ct);
		Vector3 forward = GetBezierPoint(customBez.forward, ct) - pos;
		forward.Normalize();
		Quaternion rot = Quaternion.LookRotation(forward, normal);
		Instantiate(FinishLine, pos + normal * 50, rot);	// add additional height because of track geometry above it
	}
	
	void SpawnRamp(int lane, int ring_count, float jump_length)
	{
		// Places a jump ramp 2 s of travel ahead; callers in this class pass lane 0, which puts it
		// on the centre line. It records the ramp's event time and jump length for the rings that
		// follow and for the jump itself, and takes a ring-buffer slot with no child to turn.
		float f = 8 * (moveSpeed / 4) + moveSpeed * (nextPowerupEvent.EventTime - initialEventPadding - musicTimer);
		int bo = (int)f;
		f -= bo;
		for(; f < 0 && bo > 0; f++, bo--);
		ComputeCustomPointFloatOffset(bo, f);
		float ct = (t + f + 4) % 1;
		Vector3 pos = GetBezierPoint(customBez.point, ct);
		Vector3 normal = GetBezierPoint(customBez.normal, ct);
		Vector3 forward = GetBezierPoint(customBez.forward, ct) - pos;
		forward.Normalize();
		Vector3 axis = Vector3.Cross(forward, normal);
		Vector3 posObstacle = pos - axis * lane * (trackWidth / 2.5f) + normal * powerupHeight * 2;
		Quaternion rot = Quaternion.LookRotation(forward, normal);
		powerupList[powerupIndex].gameObject = Instantiate(JumpRamp, posObstacle, rot) as GameObject;
		powerupList[powerupIndex].childTransform = null;
		lastJumpTime=nextPowerupEvent.EventTime;
		lastJumpDuration = jump_length;
		ringCounter=0;
		// Destroy the existing powerup at the next powerup index.  This allows the overwriting of the ring buffer without
		// holding onto a Game Object that should have been destroyed by the animation system after opening up the next powerup.
		powerupIndex = (powerupIndex + 1) % powerupList.Length;
		if(powerupList[powerupIndex].gameObject != null)
		{
			Destroy(powerupList[powerupIndex].gameObject);
			powerupList[powerupIndex].gameObject = null;
		}
	}
	
	void SpawnJumpRing(int lane)
	{
		// Places a ring 2 s of travel ahead, at the height the ship will have then: the ramp is
		// also placed 2 s ahead and the jump starts when the ramp is hit, so the time since the
		// ramp event equals the jump time at the ring. Rings are counted in TotalNumRings but not
		// kept in the ring buffer.
		ringCounter++;
		float f = 8 * (moveSpeed / 4) + moveSpeed * (nextPowerupEvent.EventTime - initialEventPadding - musicTimer);
		int bo = (int)f;
		f -= bo;
		for(; f < 0 && bo > 0; f++, bo--);
		ComputeCustomPointFloatOffset(bo, f);
		float ct = (t + f + 4) % 1;
		Vector3 pos = GetBezierPoint(customBez.point, ct);
		Vector3 normal = GetBezierPoint(customBez.normal, ct);
		Vector3 forward = GetBezierPoint(customBez.forward, ct) - pos;
		forward.Normalize();
		normal.Normalize();
		Vector3 axis = Vector3.Cross(forward, normal);
		Vector3 posObstacle = pos - axis * lane * (trackWidth / 2.5f);
		Quaternion rot = Quaternion.LookRotation(-forward, normal);
		HUDScreenController.TotalNumRings++;
		ringFlip =!ringFlip;

		// Place the ring at the height the ship will have during the jump.
		float jumpTime = nextPowerupEvent.EventTime - lastJumpTime;
		// Example: with powerupHeight 5, jump length 3.9 s and a ring 1.95 s after the ramp,
		// GetJumpHeight gives sin(π * 0.51) * 140 ≈ 139.9, so the ring sits at 2.5 + 139.9 =
		// 142.4. The value 11 is the floor for rings near the ends of the jump.
		float jumpHeight = Mathf.Max(powerupHeight * 2.2f, powerupHeight * 0.5f + GetJumpHeight(jumpTime));
		GameObject JumpRingGO = Instantiate(JumpRing, posObstacle + normal * jumpHeight, rot) as GameObject;
		// Every other ring reverses its AutoRotate speed, when it has that component.
		if (ringFlip)
		{
			AutoRotate ar = JumpRingGO.GetComponent(typeof(AutoRotate)) as AutoRotate;
			if(ar != null)
				ar.rotateSpeed = - ar.rotateSpeed;
		}
	}
	
	void StartBarrelRoll(int numberOfRolls)
	{
		// Starts numberOfRolls full rolls. The step is 0.03 plus 0.01 per roll, so 2 rolls move
		// 0.05 per FixedUpdate and take 40 steps. The step is negative when tilt is positive.
		barrelrollActive = true;

		// making the step base on the player level for value and direction
		barrelrollPos = 0;
		barrelrollStep = (0.03f) + (0.01f)*numberOfRolls;
		barrelrollCount=numberOfRolls;
		if(tilt > 0)
			barrelrollStep = -barrelrollStep;
	}
	
	void ProcessInputEditor(float sensitivity)
	{
		// Editor steering from the mouse: the horizontal distance from the screen centre, as
		// -0.5..0.5 of the width, times sensitivity is the wanted tilt. tilt moves toward it by at
		// most 8 per call and stays within ±20; with sensitivity 30 the right edge asks for 15.
		float mouseX = (Input.mousePosition.x - Screen.width / 2) / Screen.width;
		mouseX = Mathf.Clamp(mouseX, -1, 1);
		float newTilt = mouseX * sensitivity;
		tilt += Mathf.Clamp(newTilt - tilt, -8, 8);
		tilt = Mathf.Clamp(tilt, -20, 20);
		tiltVisual = Mathf.Lerp(tiltVisual, tilt, 0.5f);
	}
	
	void ProcessInputMarksSmoothing(float sensitivity)
	{
		int i;
		// Process input event log.
		for(i = 0; i < Input.accelerationEventCount; i++)
		{
			// Each accelerometer event since the last frame is negated, calibrated, stored in the
			// four-slot ring and folded into the 0.667 exponential average.
			AccelerationEvent ae = Input.GetAccelerationEvent(i);
			devicePrevTiltArrayX[devicePrevTiltIndex] = -(ae.acceleration.x + GameController.calibrationX);
			devicePrevTiltArrayY[devicePrevTiltIndex] = -(ae.acceleration.y + GameController.calibrationY);
			lerpTiltX = Mathf.Lerp(lerpTiltX, -(ae.acceleration.x + GameController.calibrationX), 0.667f);
			lerpTiltY = Mathf.Lerp(lerpTiltY, -(ae.acceleration.y + GameController.calibrationY), 0.667f);
			devicePrevTiltIndex = (devicePrevTiltIndex + 1) % prevTiltArraySize;
		}
		
		float tempMinX = devicePrevTiltArrayX[0];
		float tempMaxX = devicePrevTiltArrayX[0];
		float tempMinY = devicePrevTiltArrayY[0];
		float tempMaxY = devicePrevTiltArrayY[0];
		for(i = 0; i < prevTiltArraySize; i++)
		{
			tempMinX = Mathf.Min(tempMinX, devicePrevTiltArrayX[i]);
			tempMaxX = Mathf.Max(tempMaxX, devicePrevTiltArrayX[i]);
			tempMinY = Mathf.Min(tempMinY, devicePrevTiltArrayY[i]);
			tempMaxY = Mathf.Max(tempMaxY, devicePrevTiltArrayY[i]);
		}
		// Tilt mixes the running average, counted twice, with the minimum and maximum of the last
		// four samples, then divides by 4. It flips sign in right landscape orientation.
		deviceTiltY = (lerpTiltY+lerpTiltY + tempMinY + tempMaxY) * 0.25f;
		if(Screen.orientation == ScreenOrientation.LandscapeRight)
			deviceTiltY = -deviceTiltY;
		tiltInput = deviceTiltY;
		// The shaping 0.75x + 0.25x|x| softens small tilts more than large ones while keeping the
		// sign: 0.4 becomes 0.34. The result times 1.25 * sensitivity is added to the tilt that
		// ProcessInput reset, on top of any touch tilt.
		float shapedTilt = tiltInput > 0?(tiltInput + tiltInput + tiltInput + tiltInput * tiltInput) * 0.25f
									:(tiltInput + tiltInput + tiltInput - tiltInput * tiltInput) * 0.25f;
		float newTilt = shapedTilt * 1.25f * sensitivity;
		tilt += newTilt;
		tiltVisual = Mathf.Lerp(tiltVisual, tilt, 0.5f);
	}

	void ProcessInputButton(float sensitivity)
	{
		// One finger on the right half steers at 0.1 * sensitivity and one on the left at minus
		// that. No finger, or several, leave tilt at the 0 set by ProcessInput.
		if(Input.touchCount == 1)
		{
			Vector2 v = Input.GetTouch(0).position;
			if(v.x > Screen.width / 2) // right side
				tilt = 0.1f * sensitivity;
			else // left side
				tilt = -0.1f * sensitivity;
		}
		tiltVisual = Mathf.Lerp(tiltVisual, tilt, 0.5f);
	}
	
	void ProcessInputSlide(float sensitivity)
	{
		if(Input.touchCount == 1)
		{
			Vector2 v = Input.GetTouch(0).position;
			// Tilt is proportional to the finger's distance from the screen centre, -1..1, times
			// half the sensitivity: at sensitivity 30, a finger at three quarters of the width
			// gives 7.5.
			tilt = (v.x - Screen.width / 2) / (Screen.width / 2);
			tilt *= 0.5f * sensitivity;
		}
		tiltVisual = Mathf.Lerp(tiltVisual, tilt, 0.5f);
	}
	
	void ProcessInputTapAbsolute(float sensitivity)
	{
		// Each new touch sets offset directly: the left edge gives +trackWidth * 1.1, the centre 0
		// and the right edge -trackWidth * 1.1. The touch time gates powerup scoring in
		// FixedUpdate.
		if(Input.touchCount == 1 && !handledLastTouch)
		{
			Vector2 v = Input.GetTouch(0).position;
			offset = v.x / (Screen.width / 2) - 1;
			offset *= -trackWidth * widthMultiplier7lanes;
			handledLastTouch = true;
			lastTouchTime = Time.time;
		}
		if(Input.touchCount == 0)
			handledLastTouch = false;
		tiltVisual = 0;
	}
	
	void ProcessInputTapRelative(float sensitivity)
	{
		// Each new touch adds between +trackWidth (left edge) and -trackWidth (right edge) to
		// offset.
		if(Input.touchCount == 1 && !handledLastTouch)
		{
			Vector2 v = Input.GetTouch(0).position;
			offset += (v.x / (Screen.width / 2) - 1) * -trackWidth;
			handledLastTouch = true;
		}
		if(Input.touchCount == 0)
			handledLastTouch = false;
		tiltVisual = 0;
	}
	
	void ProcessInputTapFixed(float sensitivity)
	{
		// Each new touch moves offset by trackWidth / 5, half the lane spacing, so two taps cross
		// one lane.
		if(Input.touchCount == 1 && !handledLastTouch)
		{
			Vector2 v = Input.GetTouch(0).position;
			if(v.x > Screen.width / 2) // right
				offset -= trackWidth / 5;
			else // left
				offset += trackWidth / 5;
			handledLastTouch = true;
		}
		if(Input.touchCount == 0)
			handledLastTouch = false;
		tiltVisual = 0;
	}

	void ProcessInput()
	{
		// Sensitivity ranges from 10 to 50 with GameController.sensitivityValue. Outside the
		// editor tilt is cleared each step, so touch tilt lasts only while the finger is down, and
		// tilt steering adds to it when it is on.
		float sensitivity = Mathf.Lerp(10, 50, GameController.sensitivityValue);
		if(Application.isEditor)
			ProcessInputEditor(sensitivity);
		else
		{
			tilt = 0;
			switch(touchSteering)
			{
				case TOUCH_STEERING.BUTTON:
				{
					ProcessInputButton(sensitivity);
				}
				break;
				case TOUCH_STEERING.SLIDE:
				{
					ProcessInputSlide(sensitivity);
				}
				break;
				case TOUCH_STEERING.TAP_ABSOLUTE:
				{
					ProcessInputTapAbsolute(sensitivity);
				}
				break;
				case TOUCH_STEERING.TAP_RELATIVE:
				{
					ProcessInputTapRelative(sensitivity);
				}
				break;
				case TOUCH_STEERING.TAP_FIXED:
				{
					ProcessInputTapFixed(sensitivity);
				}
				break;
			}
			if(tiltSteering == TILT_STEERING.ON)
				ProcessInputMarksSmoothing(sensitivity);
		}
	}
	
	void InitStartText(string text, Color color, float alpha, float decayTime, float startScale, float scaleRate)
	{
		// Shows the status text with its shadow at half alpha. The scale starts at startScale
		// times 0.44 by 0.66, and the fade lasts decayTime seconds.
		startText.enabled = startTextShadow.enabled = true;
		Color c = color;
		c.a = alpha;
		textBaseAlpha = alpha;
		startText.material.color = c;
		startTextShadow.material.color = new Color(0, 0, 0, 0.5f);
		startText.text = startTextShadow.text = text;
		startText.transform.localScale = new Vector3(0.44f, 0.66f, 1) * startScale;
		textDecayTime = decayTime;
		textDecayCount = 0;
		textScaleRate = scaleRate;
	}
	
	void AnimateStartText()
	{
		// Called every FixedUpdate while text is shown. The local t hides the ship's t field, so
		// nothing here moves the ship.
		Vector3 v = startText.transform.localScale;
		textDecayCount += Time.deltaTime;
		Color c;
		float t;
		// Handle text scaling.
		t = Mathf.Clamp01(textDecayCount / textDecayTime);
		// Alpha = base * (1 - u⁴), with u = elapsed / decayTime. At u = 0.5 it is still about 94%,
		// so the text stays solid and drops near the end.
		t = textBaseAlpha * (1 - t * t * t * t);
		// The scale is multiplied by the rate on each call and compounds: a rate of 0.98 over 50
		// calls shrinks the text to about 36%.
		v.x *= textScaleRate;
		v.y *= textScaleRate;
		v.z *= textScaleRate;
		startText.transform.localScale = v;
		// Handle foreground text.
		c = startText.material.color;
		c.a = t;
		startText.material.color = c;
		// Handle shadow text.
		c = startTextShadow.material.color;
		c.a = t * 0.5f;
		startTextShadow.material.color = c;
		// Text and shadow turn off once the decay time is spent.
		if(textDecayCount >= textDecayTime)
			startText.enabled = startTextShadow.enabled = false;
	}
	
	void FixedUpdate()
	{
		// One physics step: intro countdown, steering, ship placement on the curve, jump and roll,
		// hit detection along the step's motion, segment advance and camera. Pausing stops it
		// except after the finish, so the end orbit keeps moving.
		if(GameController.paused && !finishedLevel)
			return;
		
		fixedUpdateCount++;
		// Get track normal at position "t" BEFORE calling processinput
		shipBezierNormal = GetBezierPoint(shipBez.normal, t);
		shipBezierNormal.Normalize();
		
		// pos and rot start from the transform; pos is replaced by the curve point further down.
		Vector3 pos = myTransform.position;
		Quaternion rot = myTransform.rotation;
		
		// Read and handle input.
		ProcessInput();
		
		// Refresh screen countdown timer
		if(myTimeSinceLevelLoad < TIME_PLAYER_GETS_CONTROL || finishedLevel)
		{
			// Show the congradulations text.
			if(finishedLevel && !finishedLevelText)
			{
				// The end text shows once. After the finish this block only animates text and
				// counts finishedTimer, and movement then continues under AI.
				InitStartText("CONGRATULATIONS!", Color.white, 1, 1.5f, 0.8f, 1.01f);
				finishedLevelText = true;
			}
			
			// Stop game when on the grid.
			if(myTimeSinceLevelLoad < TIME_DISPLAY_READY_START)
			{
				// Before 4 s: the title and artist text show once, the sound cue plays after 2 s,
				// a one-time GameController call runs outside the editor before 3 s, and the text
				// turns off from 3 s. The camera still follows the flythrough and the ship does
				// not move.
				if(!countdown[0])
				{
					if(Application.isEditor)
					{
						PlayerPrefs.SetString("TrackTitle", PlayerPrefs.GetString("ShowTrackName"));
						PlayerPrefs.SetString("TrackArtist", PlayerPrefs.GetString("ShowArtistName"));
					}
					string temp = "\"" + PlayerPrefs.GetString("TrackTitle") + "\"\n" + PlayerPrefs.GetString("TrackArtist");
					InitStartText(temp, Color.white, 1, 3, 1, 0.99f);
					countdown[0] = true;
				}
				if(myTimeSinceLevelLoad > TIME_PLAY_ONESHOT && !countdown[1])
				{
					Camera.main.audio.Stop();
					// The cue plays only at normal time scale, so it is skipped while the
					// half-speed setting from Awake is active.
					if(GameController.IsDeviceAdvanced() && Time.timeScale == 1)
						Camera.main.audio.PlayOneShot(powerUpClip, 1 * GameController.sfxVolume);
					countdown[1] = true;
				}
				// Hide all ui elements.
				if(myTimeSinceLevelLoad < TIME_DISPLAY_ARTISTSONG_END)
				{
					if(!gameLoaded)
					{
						if(!Application.isEditor)
						{
							GameController.MelmeLioHideFrontEnd();
						}
						gameLoaded = true;
					}
				}
				else
				{
					startText.enabled = startTextShadow.enabled = false;
				}
				UpdateMainCamera();
				AnimateStartText();
				return;
			}
			// Fade up on main camera.
			else if(myTimeSinceLevelLoad < TIME_DISPLAY_READY_END)
			{
				// READY shows from 4 s and SET from 6 s, each once. In both stages the step ends
				// after the camera update, so the ship waits on the grid.
				if(!countdown[2])
				{
					InitStartText("READY", Color.white, 1, 2, 1, 0.98f);
					countdown[2] = true;
				}
			}
			// Play readygo sound and fade camera up.
			else if (myTimeSinceLevelLoad < TIME_PLAYER_GETS_CONTROL)
			{
				if(!countdown[3])
				{
					InitStartText("SET", Color.white, 1, 2, 1, 0.98f);
					countdown[3] = true;
				}
			}
			AnimateStartText();
			if(finishedLevel)
				finishedTimer += Time.deltaTime;
			else
			{
				UpdateMainCamera();
				return;
			}
		}
		
		// Start the level.
		if(!countdown[4])
		{
			// GO runs once at 8 s. With note data, the music and streaming audio restart from 0,
			// the ship returns to the start of segment 1 and musicTimer is zeroed. The jet then
			// turns on and the flythrough is destroyed, together with its parent when it has one,
			// so UpdateMainCamera uses the game pose alone.
			if(midiData != null)
			{
				musicTracks[0].Play();
				musicTracks[0].volume = 1 * GameController.musicVolume;
				musicTracks[0].time=0.0f;
				ALStreamingAudioPlugin.Play();
				count = 0;
				t = 0;
				GetNextPoint();
				musicTimer = 0;
			}
			laserblastjetGameObject.SetActiveRecursively(true);
			InitStartText("GO!", Color.white, 1, 2, 1, 0.98f);
			
			// Destroy flythrough.
			if(flythroughController.transform.parent)
				Destroy(flythroughController.transform.parent.gameObject);
			else
				Destroy(flythroughController);
			flythroughController = null;
			
			DisableScreenDarkening();
			
			// Restores normal speed for the half-speed device case set in Awake.
			Time.timeScale = 1.0f;
			countdown[4] = true;
		}
		if(startText.enabled)
			AnimateStartText();

		// The ship's track point at t. lastForward is the step from it back to the previous track
		// point, measured before lastTrackPosition is updated.
		pos = GetBezierPoint(shipBez.point, t);
		lastForward = lastTrackPosition - pos;
		lastForward.Normalize();
		lastTrackPosition = pos;
		Quaternion alignNormal = Quaternion.FromToRotation(myTransform.up, shipBezierNormal);
		rot = alignNormal * rot;
		
		// Jump height follows GetJumpHeight until the elapsed music time passes lastJumpDuration,
		// then drops to 0.
		if(isJumping)
		{
			float elapsedJumpTime = musicTimer - jumpStartTime;
			verticalOffset = GetJumpHeight(elapsedJumpTime);
			if(elapsedJumpTime > lastJumpDuration)
			{
				isJumping = false;
				verticalOffset = 0;
			}
		}
		
		// Finalize ship position, NOTE: shipBezierNormal must have been normalized
		pos += shipBezierNormal * (shipHeight + verticalOffset);
		// The ship looks at the next segment's point at the same t, raised by the same height, so
		// it faces along the track.
		rot = Quaternion.LookRotation(GetBezierPoint(shipBez.forward, t) + shipBezierNormal * (shipHeight + verticalOffset) - pos, shipBezierNormal);
		
		// Barrel roll effect.
		float jumpRotation = 0;
		float rotz = 0;
		// The roll ends when barrelrollPos reaches barrelrollCount in size; until then rotz eases
		// through SmoothStep toward count * 360 degrees.
		if(barrelrollActive)
		{
			barrelrollPos += barrelrollStep;
			if(Mathf.Abs(barrelrollPos) >= barrelrollCount)
			{
				barrelrollPos = 0;
				barrelrollActive = false;
			}
		}
		if(barrelrollActive || isJumping)
		{
			float brollPos;
			float jrollRot = 0;
			// A negative position runs the ease from the far end, which mirrors the roll.
			if(barrelrollPos>0)
				brollPos = Mathf.SmoothStep(0,barrelrollCount,barrelrollPos/barrelrollCount);
			else
				brollPos = Mathf.SmoothStep(barrelrollCount,0,-barrelrollPos/barrelrollCount);
			if(isJumping)
			{
				float elapsedJumpTime = musicTimer - jumpStartTime;
				jrollRot = GetJumpRotation(elapsedJumpTime);
			}
			jumpRotation = jrollRot;
			rotz = brollPos * 360;
		}
		
		// Animate powerups when hit.
		if(powerupBarAnimationIsPlaying)
		{
			// boomPos is a point up and to the left in front of the camera. Each step the bar
			// boxes shrink by 10% and move toward it with a growing lerp factor; after 0.5 s they
			// are destroyed and, on advanced devices, fanfare particles appear near that spot.
			Vector3 boomPos = cameraTransform.position + cameraTransform.forward * 50 + cameraTransform.up * 35 - cameraTransform.right * 30;
			powerupBarAnimationTime += Time.deltaTime;
			
			if(powerupBarAnimationTime >= 0.5f)
			{
				Vector3 boomPosTemp = cameraTransform.position + cameraTransform.forward * 10 + cameraTransform.up * 7 - cameraTransform.right * 6.5f;
				if(GameController.IsDeviceAdvanced())
				{
					GameObject boom = Instantiate(FanfareParticles, boomPosTemp, cameraTransform.rotation) as GameObject;
					boom.transform.parent = cameraTransform;
				}
				foreach(GameObject pb in powerupBarAnimation)
					Destroy(pb);
				powerupBarAnimationIsPlaying = false;
			}
			else
			{
				for(int i = 0; i < powerupBarAnimation.Length; i++)
				{
					powerupBarAnimation[i].transform.localScale *= 0.9f;
					powerupBarAnimation[i].transform.position = Vector3.Lerp(powerupBarAnimation[i].transform.position, boomPos, powerupBarAnimationTime);
				}
			}
		}
		
		// if player is not AI
		if(!isAI)
		{
			// Apply slide from bend.
			Vector3 nextPosition = GetBezierPoint(shipBez.forward, t);
			// dir and offsetAxis are the track's forward and side directions at the ship; offset
			// is applied along offsetAxis.
			Vector3 dir = nextPosition - pos;
			dir.Normalize();
			Vector3 offsetAxis = Vector3.Cross(shipBezierNormal, dir);
			if(!isJumping)
			{
				// On bends, the step back to the previous track point has a sideways part. Its dot
				// with the side axis times 1000 is the drift, added to offset at 0.4 per second
				// when drifting is on. Drift stops while the ship is in the air.
				float dot = Vector3.Dot(lastForward, offsetAxis);
				smoothSlide = dot * 1000;
				if(driftingType==DRIFTING_TYPE.ON)
					offset += smoothSlide * Time.deltaTime * 0.4f;
			}

			// road bump, will attempt to keep player near the lane of the current key
			if (nextShipEvent.EventKey<5 || (nextShipEvent.EventKey>=15 && nextShipEvent.EventKey<=19))
			{
				// Road bump: the lane range spans the pending note's lane (2 for a jump key) and
				// nextShipEventDifferentKey. For a single lane the range is the lane centre ±
				// trackWidth / 5, so lane 1 with trackWidth 87 gives 17.4..52.2.
				int eventKeyIfInRange = nextShipEvent.EventKey<5?nextShipEvent.EventKey:2;
				int minLane = Mathf.Min(nextShipEventDifferentKey,eventKeyIfInRange);
				int maxLane = Mathf.Max(nextShipEventDifferentKey,eventKeyIfInRange);
				float minLaneOffset, maxLaneOffset;
				if(minLane==maxLane)
				{
					float minAdd = trackWidth / 5;
					minLaneOffset = (2 - maxLane) * (trackWidth / 2.5f) - minAdd;
					maxLaneOffset = minLaneOffset + minAdd * 2;
				}
				else
				{
					minLaneOffset = (2 - maxLane) * (trackWidth / 2.5f);
					maxLaneOffset = (2 - minLane) * (trackWidth / 2.5f);
				}
				
				// Steering that moves further out of the range is damped by 10% per step; steering
				// back toward it is not.
				if(tilt > 0 && offset < minLaneOffset)
					tilt *= 0.9f;
				if(tilt < 0 && offset > maxLaneOffset)
					tilt *= 0.9f;
			}
			// Tilt changes offset 60 times per second of its value, so tilt 1 held for one second
			// moves it 60 units. The clamps follow each difficulty's track width.
			offset -= tilt * Time.deltaTime * 60;
			if(difficultySetting == DIFFICULTY.Easy)
			{
				offset = Mathf.Clamp(offset, -trackWidth*0.6f, trackWidth*0.6f);
			}
			else if(difficultySetting == DIFFICULTY.Hard7)
				offset = Mathf.Clamp(offset, -trackWidth * widthMultiplier7lanes, trackWidth * widthMultiplier7lanes);
			else
				offset = Mathf.Clamp(offset, -trackWidth, trackWidth);
			// In the air, offset decays toward the centre line by 30% per step for the first
			// second, then by 10%, then by 5%.
			if(isJumping)
			{
				float elapsedJumpTime = musicTimer - jumpStartTime;
				if(elapsedJumpTime < 1)
					offset *= 0.7f;
				else if(elapsedJumpTime < 2)
					offset *= 0.9f;
				else
					offset *= 0.95f;
			}
			// pos moves sideways by offset. The ship model rolls 5 degrees per unit of tiltVisual,
			// plus the jump pitch and barrel roll.
			pos -= offsetAxis * offset;
			// Apply visual tilt rotation.
			rot *= Quaternion.Euler(0, 0, -tiltVisual * 5);
			Quaternion jumpRot = Quaternion.Euler(jumpRotation, 0, rotz);
			guitarshipTransform.rotation = rot * jumpRot;
		}
		// player is AI
		else
		{
			// Apply slide from bend & AI following another ship.
			RaycastHit hit;
			// The AI steers toward whatever lies straight ahead within 1000 units, adds a little
			// noise, clamps the slide to ±5 and pulls back toward the centre by at most 0.01 per
			// step.
			if (Physics.Raycast(myTransform.position, myTransform.forward, out hit, 1000))
			{
				Vector3 v3 = myTransform.InverseTransformPoint(hit.transform.position);
				smoothSlide = -v3.x;
			}
			smoothSlide += Random.Range(-0.01f, 0.01f);
			smoothSlide = Mathf.Clamp(smoothSlide, -5, 5);
			smoothSlide -= Mathf.Clamp( offset, -0.01f, 0.01f);
			offset += smoothSlide;
			offset = Mathf.Clamp(offset, -trackWidth, trackWidth);
			
			// Apply position and new rotation.
			pos -= myTransform.right * offset;
			myTransform.Rotate(0, 0, -smoothSlide * 5);
			Quaternion jumpRot = Quaternion.Euler(jumpRotation, 0, rotz);
			guitarshipTransform.rotation = rot * jumpRot;
		}
		
		// Power regen when not hitting powerboxes.
		HUDScreenController.Power = Mathf.Clamp01(HUDScreenController.Power + powerIncrement);
		
		// t advances for the next step; this step's pos was computed from the old t.
		t += moveSpeed * Time.deltaTime;
		
		// Power box collision detection via ray tracing
		RaycastHit ray;
		// The ray spans this step's motion from lastPosition to pos, so objects crossed between
		// steps are still found.
		Vector3 diff = pos - lastPosition;
		Debug.DrawRay(lastPosition, diff);

		int hitCount=0;
		// Each Raycast returns the nearest hit along the segment; at most two hits are handled per
		// step.
		while(Physics.Raycast(lastPosition, diff, out ray, diff.magnitude))
		{
			// Limit the number of hits handled per frame.
			if (++hitCount>2)
				break;

			// Hitting the ramp's jump child starts a jump timed from musicTimer and destroys the
			// ramp 0.2 s later.
			if(ray.collider.gameObject.tag == "Jump")
			{
				Destroy(ray.collider.gameObject.transform.parent.gameObject, 0.2f);
				Camera.main.audio.PlayOneShot(maxSpeedClip, 0.5f * GameController.sfxVolume);
				isJumping = true;
				jumpStartTime = musicTimer;
			}
			else if(ray.collider.gameObject.tag == "Powerup")
			{
				// Powerup hit: the hit child loses its collider and camera-facing script and is
				// reparented into the powerup bar before its parent is removed from the ring
				// buffer and destroyed, so the child survives.
				GameObject powerupParentGO = ray.collider.gameObject.transform.parent.gameObject;
				// Destroy the oncoming powerup object (which also keeps it from being hit twice).
				Destroy(ray.collider.gameObject.GetComponent(typeof(Collider)));
				Destroy(ray.collider.gameObject.GetComponent(typeof(LookAtCamera)));
				// In absolute tap mode, a hit more than 0.5 s after the last tap scores nothing; a
				// scored hit clears lastTouchTime.
				if(touchSteering == TOUCH_STEERING.TAP_ABSOLUTE && Time.time - lastTouchTime > 0.5f)
					continue;
				else
					lastTouchTime = 0;
				
				// Create box on GUI bar
				powerupBar[powerupBarPos] = ray.collider.gameObject;
				// Bar slots sit 50 units in front of and 35 below the camera, 12 units apart: slot
				// 0 at -54 and slot 9 at +54, at half scale and parented to the camera.
				powerupBar[powerupBarPos].transform.localScale *= 0.5f;
				if(iPhoneSettings.generation == iPhoneGeneration.iPad1Gen || Application.isEditor)
					powerupBar[powerupBarPos].transform.position = cameraTransform.position + cameraTransform.forward * 50 - cameraTransform.up * 35 + cameraTransform.right * (powerupBarPos - 4.5f) * 12;
				else
					powerupBar[powerupBarPos].transform.position = cameraTransform.position + cameraTransform.forward * 50 - cameraTransform.up * 35 + cameraTransform.right * (powerupBarPos - 4.5f) * 12;
				powerupBar[powerupBarPos].transform.parent = cameraTransform;
				powerupBar[powerupBarPos].transform.rotation = cameraTransform.rotation;
				powerupBar[powerupBarPos].transform.forward = -powerupBar[powerupBarPos].transform.forward;
				
				// Find the maching parent object in the powerup list, and delete it from the list (preventing the objects
				// from entering the list while they should be destroyed).
				for(int i = 0; i < powerupList.Length; i++)
				{
					if(powerupList[i].gameObject == powerupParentGO)
						powerupList[i].gameObject = null;
				}
				// Destroy the powerup.
				Destroy(powerupParentGO);
				
				// powerupBarPos returns to 0 whenever Streak reaches a multiple of 10, and both
				// reset on a counted miss, so while they start together the slot stays within
				// 0..9.
				powerupBarPos++;
				
				// Each hit moves the sky desaturation target down by a fifth.
				skyGrayScaleAmt = Mathf.Max(skyGrayScaleAmt - 0.2f, 0);
				
				// The child's name, 1 to 5, selects the colour particle powerUpParticles[type -
				// 1].
				int type = int.Parse(ray.collider.gameObject.name);
				laserblastjetGameObject.SetActiveRecursively(true);
				
				// Handle streaks and multipliers.
				powerIncrement = Mathf.Abs(powerIncrement);
				// A hit turns power regeneration positive again.
				HUDScreenController.Streak++;
				// On every 10th hit in a streak, the bar animates away and the ship rolls
				// min(max(Streak / 10, 1), 4) times. A multiplier sound plays and the multiplier
				// effect is updated. When there are at least two track colours, a different one is
				// picked with a half-second flash.
				if(HUDScreenController.Streak % 10 == 0)
				{
					// animate the "combo" boxes
					powerupBarAnimationIsPlaying = true;
					powerupBarAnimationTime = 0;
					for(int i = 0; i < 10; i++)
						powerupBarAnimation[i] = powerupBar[i];
					powerupBarPos = 0;

					if (trackColors.Count >= 2) // if there are less than two colors, we can never change color
					{
						int newColor; // Prevent choosing the same color as last time
						do {
						newColor=Random.Range(0, trackColors.Count);
						} while(newColor==trackColorIndex);
						
						trackColorIndex = newColor;
						colorsChanged=true;

						effectType = CUREFFECT.TRACKFLASH;
						effectsTimer = 0.5f;
					}

					GameObject spinParticlesGO = Instantiate(SpinParticles, pos, rot) as GameObject;
					spinParticlesGO.transform.parent = guitarshipTransform;
					
					StartBarrelRoll(Mathf.Clamp(HUDScreenController.Streak/10, 1, 4));
					Camera.main.audio.PlayOneShot(soundEffects[(HUDScreenController.Streak / 10 - 1) % soundEffects.Length], 1 * GameController.sfxVolume);
					if(FXController != null)
					{
						int mL=HUDScreenController.Streak/10;
						FXController.FxSetMultiplier(mL,musicBPM,GameController.IsDeviceAdvanced());
					}
					
					if(HUDScreenController.Streak % 20 == 0)
					{
						if(HUDScreenController.Streak < 50)
							InitStartText(cheers01[Random.Range(0, cheers01.Length)], Color.white, 0.75f, 1, 0.7f, 1.01f);
						else
							InitStartText(cheers02[Random.Range(0, cheers02.Length)], Color.white, 0.75f, 1, 0.7f, 1.01f);
					}
				}
				
				// Score is multiplied by the streak multiplier.
				int streakMultiple = HUDScreenController.Streak / powerupNumPerMultiplier + 1;

				if(difficultySetting == DIFFICULTY.Easy)
					HUDScreenController.Score += 25 * streakMultiple;
				else if(difficultySetting == DIFFICULTY.Hard)
					HUDScreenController.Score += 500 * streakMultiple;
				else
					HUDScreenController.Score += 100 * streakMultiple;

				// Also add points for each "current" streak
				HUDScreenController.Score += HUDScreenController.CurrentStreak;

				// increment the streak for tracking "XX powerups in a row"
				HUDScreenController.ScoredNumBalls++;
				HUDScreenController.CurrentStreak++;
				
				if(HUDScreenController.CurrentStreak > HUDScreenController.LongestStreak)
					HUDScreenController.LongestStreak = HUDScreenController.CurrentStreak;
			
				musicTracks[0].volume = 1*GameController.musicVolume ;
				ALStreamingAudioPlugin.Volume = 1*GameController.musicVolume;
				myTransform.position = pos;
				myTransform.rotation = rot;
				if(powerUpParticlesOnBar)
				{
					if(powerupBarPos != 0)
					{
						GameObject psGO = Instantiate(powerUpParticles[type - 1], powerupBar[powerupBarPos - 1].transform.position, cameraTransform.rotation) as GameObject;
						psGO.transform.parent = powerupBar[powerupBarPos - 1].transform;
					}
				}
				else
				{
					GameObject psGO = Instantiate(powerUpParticles[type - 1], pos - cameraTransform.forward * 10 - myTransform.forward * 20, cameraTransform.rotation) as GameObject;
					psGO.transform.parent = myTransform;
				}
			}
			// Powerup miss.
			else if(ray.collider.gameObject.tag == "Powerup Miss")
			{
				if(!noLose)
				{
					// Destroy all the powerups in the powerup ship bar.
					for(int i = 0; i < powerupBarPos; i++)
						Destroy(powerupBar[i]);
					powerupBarPos = 0;
					skyGrayScaleAmt = 1;
					
					if(HUDScreenController.CurrentStreak == HUDScreenController.LongestStreak && HUDScreenController.LongestStreak >= 20)
						InitStartText(HUDScreenController.LongestStreak.ToString() + " STREAK!", Color.white, 0.75f, 1.2f, 0.7f, 1.01f);
					
					// Reset the multiplier and the streak.
					powerIncrement = -Mathf.Abs(powerIncrement);
					if(FXController != null)
						FXController.FxSetMultiplier(0,musicBPM,GameController.IsDeviceAdvanced());
					HUDScreenController.CurrentStreak = 0;
					laserblastjetGameObject.SetActiveRecursively(false);
					if(HUDScreenController.Streak > 0)
						HUDScreenController.Streak = 0;
					
					musicTracks[0].volume = 0.5f * GameController.musicVolume;
					ALStreamingAudioPlugin.Volume = 0.5f * GameController.musicVolume;
				}
				// Destroy the oncoming powerup object (which also keeps it from being hit twice).
				Destroy(ray.collider.gameObject, 0.2f);
			}
			else if(ray.collider.gameObject.tag == "Finish Line")
			{
				// Destroy power bar.
				for(int i = 0; i < powerupBarPos; i++)
					Destroy(powerupBar[i]);
				powerupBarPos = 0;
				
				smoothSlide = 0;
				finishedLevel = true;
				isAI = true;
				// restore sound
  				musicTracks[0].volume = 1*GameController.musicVolume ;
				ALStreamingAudioPlugin.Volume = 1*GameController.musicVolume;
			}
			// Jump rings. NOTE: see flat powerup above.
			else if(ray.collider.gameObject.tag == "Jump Ring")
			{
				// Removed at once: a pending Destroy would leave the ring for the next ray of this sweep.
				DestroyImmediate(ray.collider.gameObject.GetComponent(typeof(Collider)));
				int streakMultiple = HUDScreenController.Streak / powerupNumPerMultiplier + 1;
				HUDScreenController.ScoredNumRings++;
				HUDScreenController.Score += 1000 * streakMultiple;
				
				Camera.main.audio.PlayOneShot(chimeClip, 0.8f * GameController.sfxVolume);
				GameObject ringParticles = Instantiate(JumpRingParticles, pos, rot) as GameObject;
				ringParticles.transform.parent = this.transform;
			}
			// Jump misses.
			else if(ray.collider.gameObject.tag == "Jump Miss")
			{
				Destroy(ray.collider.gameObject, 0.2f);
			}
		}
		lastPosition = pos;
		
		if(t >= 1.0f)
		{
			t = t % 1.0f;
			GetNextPoint();
		}
		if (skyGrayScaleLerpAmt!=skyGrayScaleAmt)
		{
			if (skyGrayScaleLerpAmt>skyGrayScaleAmt)
				skyGrayScaleLerpAmt=skyGrayScaleAmt;
			else
				skyGrayScaleLerpAmt=Mathf.Min(skyGrayScaleAmt,skyGrayScaleLerpAmt+0.05f);

			colorsChanged=true;
		}
		myTransform.position = pos;
		myTransform.rotation = rot;

		UpdateMainCamera();
		if((fixedUpdateCount&3)==0)
		foreach(_POWERUPENTRY powerupEntry in powerupList)
		{
			if(powerupEntry.gameObject != null && powerupEntry.childTransform != null)
			{
				powerupEntry.childTransform.LookAt(Camera.main.transform, powerupEntry.childTransform.up);
			}
		}
	}
	
	private void PositionGameCamera()
	{
		Quaternion rotation;
		float camHeight=cameraHeight*GameController.cameraValue*2.0f;
		float camDistance=camHeight-cameraDistance*GameController.cameraValue*GameController.cameraValue*GameController.cameraValue*5.0f;
		if(cameraFollow == CAMERA_FOLLOW.TRACK)
		{
			Vector3 v = GetBezierPoint(shipBez.point, t);
			Vector3 v2 = GetBezierPoint(shipBez.forward, t);
			Vector3 nextCamPos = v2-v;
			rotation = Quaternion.LookRotation(nextCamPos + shipBezierNormal * camHeight*0.5f*GameController.cameraValue, shipBezierNormal);
			destCameraRotation = Quaternion.Slerp(destCameraRotation, rotation, Time.deltaTime * cameraRotationDamping);
			Vector3 cp = v + shipBezierNormal * camHeight * 1.5f - nextCamPos;
			destCameraPosition = Vector3.Lerp(destCameraPosition, cp, Time.deltaTime * cameraPositionDamping+(1-GameController.cameraValue)*(1-GameController.cameraValue));
		}
		else
		{
			rotation = Quaternion.LookRotation(myTransform.position + shipBezierNormal * camHeight*GameController.cameraValue - destCameraPosition, shipBezierNormal);
			destCameraRotation = Quaternion.Slerp(destCameraRotation, rotation, Time.deltaTime * cameraRotationDamping);
			Vector3 cp = myTransform.TransformPoint(0, camHeight, -camDistance);
			destCameraPosition = Vector3.Lerp(destCameraPosition, cp, Time.deltaTime * cameraPositionDamping+(1-GameController.cameraValue)*(1-GameController.cameraValue));
		}
		// Update camera parameters if final level.
		if(finishedLevel)
		{
			// Camera position.
			Quaternion camRot = Quaternion.AngleAxis(finishedTimer * 50, myTransform.up) * myTransform.rotation;
			Vector3 camPos = camRot * new Vector3(0, finishedTimer * 0.05f + cameraHeight * 0.2f, cameraDistance * finishedTimer * 0.1f)
							 + myTransform.position;
			destCameraPosition = Vector3.Lerp(destCameraPosition, camPos, Time.deltaTime * (finishedTimer + cameraPositionDamping / 2));
			// Camera rotation.
			rotation = Quaternion.LookRotation(myTransform.position - destCameraPosition, shipBezierNormal);
			destCameraRotation = Quaternion.Slerp(destCameraRotation, rotation, Time.deltaTime * finishedTimer);
		}
	}
	
	private void UpdateMainCamera()
	{
		PositionGameCamera();
		if(myTimeSinceLevelLoad < TIME_PLAYER_GETS_CONTROL && flythroughController != null)
		{
			Transform fcTransform = flythroughController.transform;
			float lerpValue = Mathf.Clamp((myTimeSinceLevelLoad - TIME_CAMERA_FINAL_LERP) * 0.5f, 0, 1);
			cameraTransform.position = Vector3.Lerp(fcTransform.position, destCameraPosition, lerpValue);
			cameraTransform.rotation = Quaternion.Slerp(fcTransform.rotation, destCameraRotation, lerpValue);
		}
		else
		{
			cameraTransform.position = destCameraPosition;
			cameraTransform.rotation = destCameraRotation;
		}
	}
	
	void AICollision(float otherTilt)
	{
		smoothSlide -= otherTilt * 50;
		offset -= otherTilt * 5;
	}
	
	Vector3 GetBezierPoint(TrackRacer._BEZIERSAMPLE._BEZIERTRIPLET b, float t)
	{
		float t1 = (1.0f - t) * (1.0f - t);
		float t2 = 2.0f * (1.0f - t) * t;
		float t3 = t * t;
		return new Vector3(t1 * b.p1.x + t2 * b.p2.x + t3 * b.p3.x, t1 * b.p1.y + t2 * b.p2.y + t3 * b.p3.y, t1 * b.p1.z + t2 * b.p2.z + t3 * b.p3.z);
	}
	
	void GetNextPoint()
	{
		count += dir;
		CheckPoints();
		ComputePoints();
	}
	
	void CheckPoints()
	{
		if(count >= pointcount)
			count = count - pointcount;
		if(count < 0)
			count = pointcount + count - 1;
	}
	
	void ComputePoints()
	{
		int nextIndex = (count + dir + pointcount) % pointcount;
		int afterNextIndex = (count + dir * 2 + pointcount) % pointcount;
		shipBez.point.p1 = pathBezierPoint[count];
		shipBez.point.p2 = pathPoint[nextIndex];
		shipBez.point.p3 = pathBezierPoint[nextIndex];
		shipBez.forward.p1 = pathBezierPoint[nextIndex];
		shipBez.forward.p2 = pathPoint[afterNextIndex];
		shipBez.forward.p3 = pathBezierPoint[afterNextIndex];
		shipBez.normal.p1 = pathBezierNormal[count];
		shipBez.normal.p2 = pathNormal[nextIndex];
		shipBez.normal.p3 = pathBezierNormal[nextIndex];
	}
	
	void GetNextPointEx()
	{
		count += dir;
		CheckPoints();
		ComputePointsEx();
	}

	void ComputePointsEx()
	{
		int nextIndex = (count + dir + pointcount) % pointcount;
		int afterNextIndex = (count + dir * 2 + pointcount) % pointcount;
		shipBez.point.p1 = pathPoint[count];
		shipBez.point.p2 = pathBezierPoint[count];
		shipBez.point.p3 = pathPoint[nextIndex];
		shipBez.forward.p1 = pathPoint[nextIndex];
		shipBez.forward.p2 = pathBezierPoint[nextIndex];
		shipBez.forward.p3 = pathPoint[afterNextIndex];
		shipBez.normal.p1 = pathNormal[count];
		shipBez.normal.p2 = pathBezierNormal[count];
		shipBez.normal.p3 = pathNormal[nextIndex];
	}
	
	void ComputeCustomPoint(int bezier_offset)
	{
		int prevIndex = (count + bezier_offset + pointcount) % pointcount;
		int nextIndex = (count + dir + bezier_offset + pointcount) % pointcount;
		int afterNextIndex = (count + dir * 2 + bezier_offset + pointcount) % pointcount;
		customBez.point.p1 = pathBezierPoint[prevIndex];
		customBez.point.p2 = pathPoint[nextIndex];
		customBez.point.p3 = pathBezierPoint[nextIndex];
		customBez.forward.p1 = pathBezierPoint[nextIndex];
		customBez.forward.p2 = pathPoint[afterNextIndex];
		customBez.forward.p3 = pathBezierPoint[afterNextIndex];
		customBez.normal.p1 = pathBezierNormal[prevIndex];
		customBez.normal.p2 = pathNormal[nextIndex];
		customBez.normal.p3 = pathBezierNormal[nextIndex];
	}

	void ComputeCustomPointFloatOffset(int bezier_offset, float f)
	{
		if(f + t % 1 >= 1)
			bezier_offset++;
		if(f + t < 0)
		{
			bezier_offset--;
			f++;
		}
		if(f + t < 0)
		{
			bezier_offset--;
			f++;
		}
		int prevIndex = (count + bezier_offset + pointcount) % pointcount;
		int nextIndex = (count + dir + bezier_offset + pointcount) % pointcount;
		int afterNextIndex = (count + dir * 2 + bezier_offset + pointcount) % pointcount;
		customBez.point.p1 = pathBezierPoint[prevIndex];
		customBez.point.p2 = pathPoint[nextIndex];
		customBez.point.p3 = pathBezierPoint[nextIndex];
		customBez.forward.p1 = pathBezierPoint[nextIndex];
		customBez.forward.p2 = pathPoint[afterNextIndex];
		customBez.forward.p3 = pathBezierPoint[afterNextIndex];
		customBez.normal.p1 = pathBezierNormal[prevIndex];
		customBez.normal.p2 = pathNormal[nextIndex];
		customBez.normal.p3 = pathBezierNormal[nextIndex];
	}
	
	void LoadTrackColors()
	{
		if(trackColorFile != null)
		{
			StringReader reader = new StringReader(trackColorFile.text);
			string line;
			float[] rgb;
			Regex whitespace = new Regex(@"\s+"); // For removing extra whitespaces in current line.
			while((line = reader.ReadLine()) != null)
			{
				// Remove extra whitespaces.
				string trimmedLine = whitespace.Replace(line, " ");
				// Setup string arrays and attempt to grab all floats.
				string[] fields = trimmedLine.Split(new char[0]);
				if(string.Compare(fields[0], "RGB", true) != 0)
					continue;
				if(fields.Length < 4)
					continue;
				rgb = new float[fields.Length];
				float.TryParse(fields[1], out rgb[0]);
				float.TryParse(fields[2], out rgb[1]);
				float.TryParse(fields[3], out rgb[2]);
				if(rgb.Length >= 3)
				{
					const float mul = 1.0f / 255;
					float r = rgb[0] * mul;
					float g = rgb[1] * mul;
					float b = rgb[2] * mul;
					trackColors.Add(new Color(r, g, b));
				}
			}
		}
	}
	
	void LateUpdate()
	{
		if(!colorsChanged)
			return;
		colorsChanged=false;
        if (trackColorIndex >= 0)
        {
            float desaturatedColor = Vector3.Dot((Vector3)(Vector4)trackColors[trackColorIndex], new Vector3(0.3f, 0.6f, 0.1f));
            Color blendColor = Color.Lerp(trackColors[trackColorIndex], new Color(desaturatedColor, desaturatedColor, desaturatedColor), skyGrayScaleLerpAmt);
            Color fogColor = blendColor * 0.5f;
            if(changeTrackColor)
            {
                path.renderer.material.SetColor("_Color", blendColor);
                path.renderer.material.SetColor("_FogColor", fogColor);
                path.renderer.material.SetColor("_BlendCtrl", trackBlendColor);
            }
            if(skysphereGameObject != null)
                skysphereGameObject.renderer.material.color = new Color(blendColor.r, blendColor.g, blendColor.b, 0);
            if(trackPieces != null && changeTrackColor)
            {
                trackPieces[0].renderer.sharedMaterial.SetColor("_Color", blendColor);
                trackPieces[0].renderer.sharedMaterial.SetColor("_FogColor", fogColor);
                trackPieces[0].renderer.sharedMaterial.SetColor("_BlendCtrl", trackBlendColor);
            }
        }
        else
        {
            Color clrBGstandard = new Color(0.2f, 0.2f, 0.2f, 1);
            Color clrFGStandard = new Color(0.05f, 0.05f, 0.05f, 1);
            if(changeTrackColor)
            {
                path.renderer.material.SetColor("_Color", clrBGstandard);
                path.renderer.material.SetColor("_FogColor", clrBGstandard);
                path.renderer.material.SetColor("_BlendCtrl", trackBlendColor);
            }
            if(skysphereGameObject != null)
                skysphereGameObject.renderer.material.SetColor("_Color", new Color(startingSkyColor.r, startingSkyColor.g, startingSkyColor.b, 1 - skyGrayScaleLerpAmt));
            if(trackPieces != null && changeTrackColor)
            {
                trackPieces[0].renderer.sharedMaterial.SetColor("_Color", clrBGstandard);
                trackPieces[0].renderer.sharedMaterial.SetColor("_FogColor", clrFGStandard);
                trackPieces[0].renderer.sharedMaterial.SetColor("_BlendCtrl", trackBlendColor);
            }
        }	
	}

	// Height of the ship over the track during a jump.
	float GetJumpHeight(float time_elapsed)
	{
		// Height of the sine jump motion.
		float amp = 140;
		return Mathf.Sin(3.14159f * Mathf.Min(((time_elapsed / lastJumpDuration) * 0.98f) + 0.02f, 1)) * amp;
	}

	// Pitch of the ship during a jump.
	float GetJumpRotation(float time_elapsed)
	{
		// Amplitude of the pitch motion.
		float amp = -20;
		return Mathf.Sin(6.28318f * Mathf.Min(((time_elapsed / lastJumpDuration) * 0.8f) + 0.2f, 1)) * amp;
	}
	
	void OnGUI()
	{
		if(GameController.paused && !finishedLevel)
		{
			if(!ignoreTouchInput)
			{
				accelAvg.x = Mathf.Lerp(accelAvg.x, GameController.calibrationX + Input.acceleration.x, 0.15f);
				accelAvg.y = Mathf.Lerp(accelAvg.y, GameController.calibrationY + Input.acceleration.y, 0.15f);
			}

			int	calibrationX = (Screen.width >> 1) - 36;
			int	calibrationY = (Screen.height - 20) - 72;
			GUI.Label(new Rect((Screen.width >> 1) - 48, calibrationY + 68, 96, 20), "Tap to calibrate");
			if(GUI.Button(new Rect(calibrationX, calibrationY, 72, 72), texCalibrateBG))
			{
				if(!ignoreTouchInput)
				{
					GameController.calibrationX -= accelAvg.x;
					GameController.calibrationY -= accelAvg.y;
				}
			}
			
			int	indX = calibrationX + 4, indY = calibrationY + 4;
			float deviceTilt = -accelAvg.y;
			if(Screen.orientation == ScreenOrientation.LandscapeRight)
				deviceTilt = -deviceTilt;
			int	ox = Mathf.Clamp((int)(deviceTilt * 40), -24, 24),
				oy = (int)(accelAvg.x * 12);
			GUI.DrawTexture(new Rect(ox + indX, oy + indY, 64, 64), texCalibrateFG);
		}
	}
	
	void OnApplicationPause()
	{
		if(Time.realtimeSinceStartup >= 1.0f)
			PlayerPrefs.SetFloat("AppPlaytime", Time.realtimeSinceStartup);
		musicTracks[0].Pause();
		Camera.main.audio.Pause();
	}

	public struct _BEZIERSAMPLE
	{
		public TrackRacer._BEZIERSAMPLE._BEZIERTRIPLET point;
		public TrackRacer._BEZIERSAMPLE._BEZIERTRIPLET normal;
		public TrackRacer._BEZIERSAMPLE._BEZIERTRIPLET forward;

		public struct _BEZIERTRIPLET
		{
			public Vector3 p1;
			public Vector3 p2;
			public Vector3 p3;
		}
	}
}
