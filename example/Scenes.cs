// The host's scenes: what Unity would load from the game's scene files, built in code with only the
// objects and components the scripts look up or that carry them, and the inspector values they need.
using System;
using UnityEngine;

public static class Scenes
{
	// Build order: front end, the "Blank" hand-off, one scene per track, the two plug-in test screens.
	public const string FrontEnd = "FrontEnd";
	public const string Blank = "Blank";
	public static readonly string[] Tracks = { "Track2", "Track3", "DLC101" };
	public const string OpenFeintTest = "OpenFeintTest";
	public const string MobclixTest = "MobclixTest";

	public static readonly string[] Names = { FrontEnd, Blank, Tracks[0], Tracks[1], Tracks[2], OpenFeintTest, MobclixTest };

	public static int IndexOf(string name)
	{
		return Array.IndexOf(Names, name);
	}

	public static void Register(string serverUrl)
	{
		Player.RegisterScene(0, FrontEnd, () => BuildFrontEnd(serverUrl));
		Player.RegisterScene(1, Blank, BuildBlank);
		for (int i = 0; i < Tracks.Length; i++)
		{
			string track = Tracks[i];
			Player.RegisterScene(2 + i, track, () => BuildTrack(track));
		}
		Player.RegisterScene(5, OpenFeintTest, BuildOpenFeintTest);
		Player.RegisterScene(6, MobclixTest, BuildMobclixTest);
	}

	// ---------------------------------------------------------------- helpers

	static T Add<T>(GameObject go) where T : Component
	{
		return (T)go.AddComponent(typeof(T));
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// A prefab-like template kept out of the scene (not updated, not found by Find).
	static GameObject Template(string name, bool withEmitter)
	{
		GameObject go = new GameObject(name);
		if (withEmitter)
			((ParticleEmitter)go.AddComponent(typeof(ParticleEmitter))).emit = false;	// emits when the scripts say so
		go.MarkAsAsset();
		return go;
	}

	static GameObject PrefabOrTemplate(string resourcePath, string name)
	{
		GameObject prefab = Resources.Load(resourcePath) as GameObject;
		return prefab != null ? prefab : Template(name, true);
	}

	// ---------------------------------------------------------------- scene 0: the front end

	static void BuildFrontEnd(string serverUrl)
	{
		// The menu's level root: StandardGUI destroys it when a track scene is loaded additively.
		GameObject levelRoot = new GameObject("Menu Level");
		levelRoot.tag = "Level";
		GameObject camObj = Child(levelRoot, "Menu Camera");
		camObj.tag = "MainCamera";
		Add<Camera>(camObj);

		// The five pickers StandardGUI drives (it sets their rects, sizes and ranges in Awake).
		SwipeControl levelSwipe = Add<SwipeControl>(new GameObject("Level Selection SwipeControl"));
		SwipeControl difficultySwipe = Add<SwipeControl>(new GameObject("Difficulty Selection SwipeControl"));
		SwipeControl controlSwipe = Add<SwipeControl>(new GameObject("Control Type Selection SwipeControl"));
		SwipeControl infoSwipe = Add<SwipeControl>(new GameObject("Info SwipeControl"));
		SwipeControl creditsSwipe = Add<SwipeControl>(new GameObject("Credits SwipeControl"));

		GameObject guiObj = new GameObject("StandardGUI");
		Add<AudioSource>(guiObj);
		AudioController sounds = Add<AudioController>(guiObj);
		// PlaySound(0) previews a new sound level, PlaySound(1) is every menu button.
		sounds.sounds = new AudioClip[] { Resources.Load("Sounds/UI Start") as AudioClip, Resources.Load("Sounds/UI Click") as AudioClip };
		StandardGUI gui = Add<StandardGUI>(guiObj);

		GUISkin skin = Resources.Load("GUI/100percent/StandardSkin") as GUISkin;
		if (skin == null)
		{
			skin = new GUISkin();
			skin.name = "StandardSkin";
		}
		gui.mySkin = skin;
		gui.currentlyLoadedLevelRoot = levelRoot;

		gui.levelSceneNames = (string[])Tracks.Clone();
		gui.levelImgName = new string[] { "Level_Track2", "Level_Track3", "Level_DLC101" };
		gui.levelStatus = new int[] { 0, 0, -1 };	// DLC101 is locked
		gui.levelArtistNames = new string[] { "King Atom", "Kill the Alarm", "Boston" };
		gui.levelSongNames = new string[] { "Hydraulic", "Fire Away", "Smokin'" };

		gui.difficultyIdentifiers = new string[] { "Easy", "Medium", "Hard" };
		gui.difficultyImgName = new string[] { "Difficulty_Easy", "Difficulty_Medium", "Difficulty_Hard" };
		gui.difficultyStatus = new int[] { 0, 0, 0 };

		// The steering types TrackRacer understands.
		gui.controlTypeIdentifiers = new string[] { "tilt", "touch", "tap" };
		gui.controlTypeImgName = new string[] { "Control_tilt", "Control_touch", "Control_tap" };
		gui.controlTypeStatus = new int[] { 0, 0, 0 };

		gui.infoImgName = new string[] { "Info_1", "Info_2" };
		gui.creditsImgName = new string[] { "Credits_1", "Credits_2" };
		gui.creditsText = new string[] { "CREDITS", "Game Design", "!Programming", "Music", "Thanks for playing" };

		gui.levelSelectionSwipeControl = levelSwipe;
		gui.difficultySelectionSwipeControl = difficultySwipe;
		gui.controlTypeSelectionSwipeControl = controlSwipe;
		gui.infoSwipeControl = infoSwipe;
		gui.creditsSwipeControl = creditsSwipe;

		if (!string.IsNullOrEmpty(serverUrl))
		{
			string url = serverUrl.TrimEnd('/');
			gui.motdURL = url;				// impressions go to <motdURL>/impressions_proxy.php
			gui.newsURL = url + "/news";	// news comes from <newsURL>?gid=..&v=..&pf=..&l=..
		}

		// The menu music is a prefab instance ("Main Menu Music(Clone)"); the race finds and ends it.
		if (GameObject.Find("Main Menu Music(Clone)") == null)
		{
			GameObject musicPrefab = Resources.Load("Prefabs/Main Menu Music") as GameObject;
			if (musicPrefab == null)
			{
				musicPrefab = new GameObject("Main Menu Music");
				Add<AudioSource>(musicPrefab);
				Add<MusicController>(musicPrefab);
				musicPrefab.MarkAsAsset();
			}
			UnityEngine.Object.Instantiate(musicPrefab);
		}
	}

	// ---------------------------------------------------------------- scene 1: "Blank"

	static void BuildBlank()
	{
		Add<LoadLevel>(new GameObject("LoadLevel"));
	}

	// ---------------------------------------------------------------- scenes 2..4: the tracks

	static void BuildTrack(string track)
	{
		GameObject root = new GameObject(track);
		root.tag = "Level";

		LoadAsset loader = Add<LoadAsset>(Child(root, "LoadAsset"));
		loader.track = (LoadAsset._TRACK)Enum.Parse(typeof(LoadAsset._TRACK), track);

		GameObject camObj = Child(root, "Main Camera");
		camObj.tag = "MainCamera";
		Add<Camera>(camObj);
		Add<AudioSource>(camObj);
		Add<GameGUIController>(camObj);
		Add<AudioSource>(Child(camObj, "Music Track 1"));

		// The countdown texts: centred, each with its own font material (TrackRacer colours them apart).
		StatusText(root, "Status Text", 1f);
		StatusText(root, "Status Text Shadow", 0f);

		Add<MeshRenderer>(Child(root, "Skybox Sphere"));	// LoadAsset sets its material

		MultiplierEffect fx = Add<MultiplierEffect>(Child(root, "MultiplierFX"));
		fx.fireworksParticles = new GameObject[]
		{
			PrefabOrTemplate("FX/Particles/Particle Event Fireworks 1", "Fireworks 1"),
			PrefabOrTemplate("FX/Particles/Particle Event Fireworks 2", "Fireworks 2"),
			PrefabOrTemplate("FX/Particles/Particle Event Fireworks 3", "Fireworks 3"),
		};
		fx.FanfareChevron = PrefabOrTemplate("FX/Particles/Chevron Parent", "Chevron Parent");
		fx.FanfareParticles = PrefabOrTemplate("FX/Particles/Fanfare Parent", "Fanfare Parent");

		// Scene decoration carrying the small behaviours.
		PulseScale pulse = Add<PulseScale>(Child(root, "Pulse Orb"));
		pulse.scale = 2f;
		pulse.pulseSize = 0.5f;
		Add<LockTranslateOnly>(Child(root, "Locked Beacon"));
		DelayedEmit delayed = Add<DelayedEmit>(Child(root, "Delayed Emitter"));
		delayed.FirstEffect = Template("First Effect", true);
		delayed.SecondEffect = Template("Second Effect", true);
		delayed.delay = 0.5f;
	}

	static void StatusText(GameObject root, string name, float z)
	{
		GUIText text = Add<GUIText>(Child(root, name));
		text.transform.position = new Vector3(0.5f, 0.5f, z);
		text.anchor = TextAnchor.MiddleCenter;
		text.alignment = TextAlignment.Center;
		text.font = Resources.Load("_fonts/RussellSquare24") as Font;
		text.material = text.font != null ? new Material(text.font.material) : new Material((Shader)null);
		text.material.color = Color.white;
	}

	// ---------------------------------------------------------------- scenes 5, 6: plug-in test screens

	static void BuildOpenFeintTest()
	{
		GameObject go = new GameObject("OpenFeintTest");
		Add<OpenFeintPlugin>(go);
		Add<global::OpenFeintTest>(go);
	}

	static void BuildMobclixTest()
	{
		Add<global::MobclixTest>(new GameObject("MobclixTest"));
	}
}
