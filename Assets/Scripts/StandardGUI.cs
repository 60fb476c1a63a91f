/*
 * Drives the game's whole front end with Unity's immediate-mode GUI: a main menu, settings,
 * instructions, credits and a three-step track, difficulty and control-type picker that ends by
 * loading the chosen scene, plus an in-game pause menu, a full-screen fader and a yes/no popup.
 * Awake reads saved preferences, picks 1x or 2x resources and scales every layout rect; Start
 * streams the menu images from an asset bundle and begins the intro animation; OnGUI redraws every
 * visible panel on each call. Panels are addressed by index 0 to 6 into matPos, matAngle, matScale
 * and guiOpacity, and coroutines such as AnimateMenu, AnimateBars and the fade routines change
 * that shared state over real time while OnGUI only reads it. It also posts launch and play
 * records and fetches news and message-of-the-day text over WWW, caching the results in
 * PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;

public class StandardGUI : MonoBehaviour
{
	
	/// <summary>
	/// The instructions panel draws this one character per digit, so "100" appears as "(V1.0.0)".
	/// The drawing code indexes characters 0 to 2, so the string needs at least three characters.
	/// The value is also stored under the "version" pref and sent with the launch record and the
	/// news query.
	/// </summary>
	public string version = "100";
	/// <summary>
	/// Sent as the gid parameter of the news request.
	/// </summary>
	private int gameID;
	/// <summary>
	/// Awake loads this from the LaunchCount pref and increments it when the process is younger
	/// than 15 seconds; it is sent as the l parameter of the news request.
	/// </summary>
	private int launchCount;
	
	/// <summary>
	/// Awake replaces this with the skin of the same name loaded from the 1x or 2x resource folder.
	/// The assigned skin therefore only supplies the name to look up, and a skin with that name
	/// must exist under both folders.
	/// </summary>
	public GUISkin mySkin;
	/// <summary>
	/// Forces the 2x resource folder and a layout scale of 2, even on a screen that the size checks
	/// in Awake would treat as 1x.
	/// </summary>
	public bool testRetinaDisplay;
	
	private string resourcePath100Percent = "GUI/100percent/";
	private string resourcePath200Percent = "GUI/200percent/";
	/// <summary>
	/// Awake sets this to whichever of the two paths was chosen, and Start hands it to
	/// LoadResourcesAsync, so the bundle is read from the same scale folder as the skin.
	/// </summary>
	private string loadFromResourcePath;
	
	/// <summary>
	/// When set, Awake lets the on-screen keyboard rotate to exactly the orientations allowed
	/// below. When clear, Awake turns keyboard autorotation off for all four orientations.
	/// </summary>
	public bool autoRotateKeyboard;
	/// <summary>
	/// When set, RotateScreenTo ends each animated turn by setting the real screen orientation and
	/// resetting matrixAngle to 0, instead of leaving the GUI drawn rotated.
	/// </summary>
	public bool alignCoordinateSystemToScreenOrientation;
	
	/// <summary>
	/// RotateScreenTo ignores any request for an orientation whose flag is clear.
	/// </summary>
	public bool allowOrientationLandscapeLeft = true;
	public bool allowOrientationLandscapeRight = true;
	public bool allowOrientationPortrait = true;
	public bool allowOrientationPortraitUpsideDown = true;
	
	/// <summary>
	/// These hold the angle from the current screen orientation to each device orientation, in
	/// steps of 90 degrees. SetupDeviceOrientationAngles rewrites all four whenever the screen
	/// orientation is one of the four known values, so the current orientation always maps to 0.
	/// </summary>
	private float PortraitUpsideDownAngleOffset = 270;
	private float LandscapeRightAngleOffset = 180;
	private float PortraitAngleOffset = 90;
	private float LandscapeLeftAngleOffset = 0;
	
	/// <summary>
	/// Together with adjustCameraFOV, this makes RotateScreenTo tween every camera's field of view
	/// while the GUI rotates.
	/// </summary>
	public bool rotateCamerasWithMatrixAngle = true;
	public Camera[] cams;
	/// <summary>
	/// SetupCameras fills this with one base field of view per camera, in the same order as cams.
	/// RotateScreenTo treats the value as the landscape field of view and uses 0.8 of it for
	/// portrait.
	/// </summary>
	private float[] camFOV;
	public bool adjustCameraFOV = true;
	
	public DeviceOrientation currentDeviceOrientation;
	
	
	//------------------- Fader and Background
	
	public Color faderColor = Color.black;
	public Texture2D faderImg;
	/// <summary>
	/// Alpha of the full-screen fader that OnGUI draws last. It starts at 1 so the first frames are
	/// covered, and the FadeOut call in Start brings it to 0 over one second.
	/// </summary>
	public float currentFaderOpacity = 1;
	
	public Texture2D backgroundImg;
	/// <summary>
	/// Extra margin added on each side of the square background, as a fraction of the longer screen
	/// side. A value of 0 gives a square exactly as wide as the longer side.
	/// </summary>
	public float backgroundSizeFactor;
	public Color backgroundColor = new Color(0.15f,0.15f,0.15f);
	/// <summary>
	/// FadeBackground tweens this value. It is multiplied by backgroundMaxOpacity when the
	/// background is drawn, and it also hides the in-game pause button once it reaches 1.
	/// </summary>
	public float currentBGOpacity = 0f;
	public float backgroundMaxOpacity = 1.0f;
	
	//------------------- Freeze Time --------------
	
	public bool freezeTime = false;
	/// <summary>
	/// FreezeTime holds this for the length of its transition, so a second call waits instead of
	/// tweening Time.timeScale from a half-finished value.
	/// </summary>
	private bool freezeTimeBusy;
	/// <summary>
	/// Seconds over which FreezeTime tweens Time.timeScale between 0 and 1.
	/// </summary>
	public float freezeTimeTransitionDuration = 1.0f;
	
	//------------------- Main Menu --------------
	
	private Texture2D mainMenuTitleImg;
	
	/// <summary>
	/// The image names below are looked up in the StandardGUI subfolder of the chosen resource
	/// path. The button names are the captions drawn on the main menu buttons.
	/// </summary>
	public string mainMenuTitleImgName = "TitleMainMenu";
	public string startButtonName = "Start Game";
	public string settingsButtonName = "Settings";
	public string openfeintButtonName = "OpenFeint";
	public string infoButtonName = "Info";
	public string creditsButtonName = "Credits";
	
	//------------------- Level Selection --------------
	
	
	public string levelSelectionTitle = "SELECT LEVEL";
	private Texture2D levelSelectionTitleImg;
	public string levelSelectionTitleImgName = "TitleLevelSelection";
	
	
	private Texture2D bracketImg;
	public string bracketImgName = "Bracket";
	
	/// <summary>
	/// When set, the Start button loads a fixed scene straight away, and Awake disables the level
	/// swipe control instead of setting it up.
	/// </summary>
	public bool skipLevelSelection;
	
	
	/// <summary>
	/// LoadResourcesAsync fills these from the asset bundle using levelImgName. An entry stays null
	/// until its load finishes, and OnGUI skips null images.
	/// </summary>
	private Texture2D[] levelImg;
	public string[] levelImgName;
	
	private Texture2D levelImgOverlayLocked;
	public string levelImgOverlayLockedName = "LevelLocked";
	private Texture2D levelImgOverlayComplete;
	public string levelImgOverlayCompleteName = "LevelComplete";
	
	/// <summary>
	/// Holds one state per level. A value of -1 means locked, which draws the locked overlay and a
	/// disabled "Locked" button. A value of 1 means complete, which draws the complete overlay. Any
	/// value of 0 or more counts as unlocked when Awake picks the starting level. Awake saves these
	/// defaults as LevelStatus0, LevelStatus1 and so on only on the first run, then replaces them
	/// with the saved values.
	/// </summary>
	public int[] levelStatus;
	/// <summary>
	/// Indexed by selectedLevel, so it needs at least as many entries as levelStatus. Each entry is
	/// both the scene to load and part of the high-score key and the TrackID pref; the artist and
	/// song arrays are indexed the same way.
	/// </summary>
	public string[] levelSceneNames;
	public string[] levelArtistNames;
	public string[] levelSongNames;
	
	/// <summary>
	/// Recomputed on each OnGUI call while the level panel is visible, as the swipe value rounded
	/// to the nearest level. The Play button on the control-type panel reads it later to pick the
	/// scene.
	/// </summary>
	public int selectedLevel;
	
	/// <summary>
	/// When set, levels load on top of this scene and the previous level root is destroyed. When
	/// clear, the chosen scene name goes into the "Level To Load" pref and the "Blank" scene is
	/// loaded instead.
	/// </summary>
	public bool loadLevelsAdditively = true;
	/// <summary>
	/// Root object of the level now loaded. LoadLevelAndCloseMenu destroys it after the next level
	/// finishes loading, then looks up the new root by the "Level" tag.
	/// </summary>
	public GameObject currentlyLoadedLevelRoot;
	
	/// <summary>
	/// Supplies the smoothed index of the level card being viewed. Awake and
	/// LoadResourcesAndScaleRects size its item width and touch area from levelSelectionImgRect.
	/// </summary>
	public SwipeControl levelSelectionSwipeControl;
	
	
	//------------------- Difficulty Selection --------------
	
	
	public string difficultySelectionTitle = "SELECT DIFFICULTY";
	private Texture2D difficultySelectionTitleImg;
	public string difficultySelectionTitleImgName = "TitleDifficultySelection";
	
	private Texture2D[] difficultyImg;
	public string[] difficultyImgName;
	
	private Texture2D difficultyImgOverlayLocked;
	public string difficultyImgOverlayLockedName = "LevelLocked";
	private Texture2D difficultyImgOverlayComplete;
	public string difficultyImgOverlayCompleteName = "LevelComplete";
	/// <summary>
	/// Means the same as levelStatus, but only the values -1 (locked) and 1 (complete) are read.
	/// Its length sets the swipe range and the number of dots.
	/// </summary>
	public int[] difficultyStatus;
	
	/// <summary>
	/// Starts the difficulty swipe at index 1, the middle of the three default identifiers.
	/// </summary>
	public int selectedDifficulty = 1;
	/// <summary>
	/// The chosen name is stored as the "Level Difficulty" pref and sent with the play record.
	/// Every name also forms part of a high-score key that is read when a level is chosen.
	/// </summary>
	public string[] difficultyIdentifiers = new string[3]{"Easy","Medium","Hard"};
	
	/// <summary>
	/// Holds the high scores for the selected level, one per difficulty identifier, filled when
	/// Next is pressed on the level panel. It has three slots, so it matches only up to three
	/// identifiers.
	/// </summary>
	private int[] highScores = new int[3];
	
	public SwipeControl difficultySelectionSwipeControl;
	
	//------------------- Control Type Selection --------------
	
	public string controlTypeSelectionTitle = "SELECT CONTROL TYPE";
	private Texture2D controlTypeSelectionTitleImg;
	public string controlTypeSelectionTitleImgName = "TitleControlTypeSelection";
	
	private Texture2D[] controlTypeImg;
	public string[] controlTypeImgName;
	public int[] controlTypeStatus;
	
	public int selectedControlType;
	/// <summary>
	/// The chosen entry is stored as the "Steering Type" pref and sent with the play record.
	/// </summary>
	public string[] controlTypeIdentifiers = new string[2]{"tilt","touch"};
	
	public SwipeControl controlTypeSelectionSwipeControl;
	
	//------------------- Control Settings --------------
	
	
	public string settingsTitle = "SETTINGS";
	private Texture2D settingsTitleImg;
	public string settingsTitleImgName = "TitleSettings";
	
	/// <summary>
	/// The settings sliders bind these values in the range 0 to 1. Once saved prefs exist, Awake
	/// replaces the inspector defaults with them.
	/// </summary>
	public float musicLevel = 0.7f;
	public float soundLevel = 0.8f;
	public float sensitivityLevel = 0.5f;
	/// <summary>
	/// These hold the values last written to PlayerPrefs, and SaveSettings writes and reacts only
	/// when a live value differs from its saved copy. On the very first run Awake leaves these at
	/// their defaults. The first SaveSettings call then writes the levels again, reinitialises the
	/// music and sound controllers, and sends any toggle that starts on to its target.
	/// </summary>
	private float savedMusicLevel;
	private float savedSoundLevel;
	private float savedSensitivityLevel;
	
	/// <summary>
	/// The settings panel draws each toggle only when its label is non-null.
	/// </summary>
	private string settingsToggle1Label;
	private string settingsToggle2Label;
	
	/// <summary>
	/// Each toggle is stored by key presence. Toggle1 or Toggle2 exists with value 1 when on and is
	/// deleted when off, and Awake reads the state back with HasKey alone.
	/// </summary>
	public bool toggle1;
	public bool toggle2 = true;
	/// <summary>
	/// These objects receive toggle1TargetFunctionName or toggle2TargetFunctionName through
	/// SendMessage when the matching toggle changes. Awake falls back to this object when none is
	/// assigned.
	/// </summary>
	public GameObject toggle1Target;
	public GameObject toggle2Target;
	
	private bool savedToggle1;
	private bool savedToggle2;
	
	/// <summary>
	/// Method names passed to SendMessage together with the new bool. Because DontRequireReceiver
	/// is used, a name with no matching method does nothing and logs nothing.
	/// </summary>
	public string toggle1TargetFunctionName = "ToggleParticles";
	public string toggle2TargetFunctionName = "DownloadNews";
	
	/// <summary>
	/// Switch positions from 0 to 1 for the landscape on/off switches. A value above 0.5 turns the
	/// matching toggle on.
	/// </summary>
	private float toggle1Val;
	private float toggle2Val;
	
	
	/// <summary>
	/// While the settings panel is visible, OnGUI calls SaveSettings once this many seconds have
	/// passed since lastTimeSettingsWereChecked.
	/// </summary>
	private float checkSettingsAtThisInterval = 0.3f;
	private float lastTimeSettingsWereChecked = 0;
	
	
	//------------------- Information --------------
	
	public string infoTitle = "INSTRUCTIONS";
	private Texture2D infoTitleImg;
	public string infoTitleImgName = "TitleInfo";
	
	private Texture2D[] infoImg;
	public string[] infoImgName;
	
	public SwipeControl infoSwipeControl;
	
	/// <summary>
	/// When set, the instruction pages advance vertically on a timer with user input turned off.
	/// When clear, the user swipes the pages sideways and dots are drawn underneath.
	/// </summary>
	public bool infoScrollsInsteadOfSwipe = true;
	/// <summary>
	/// Real time that the instruction cycle counts from. The Info button sets it 2.5 seconds in the
	/// past, so the cycle starts partway into its first step.
	/// </summary>
	private float infoStartTimeOffset;
	
	public string creditsTitle = "CREDITS";
	private Texture2D creditsTitleImg;
	public string creditsTitleImgName = "TitleCredits";
	
	private Texture2D[] creditsImg;
	public string[] creditsImgName;
	
	public SwipeControl creditsSwipeControl;
	
	public bool creditsScrollsInsteadOfSwipe = true;
	/// <summary>
	/// Real time that the credits animation counts from, set when the Credits button is pressed.
	/// </summary>
	private float creditsStartTimeOffset;
	
	/// <summary>
	/// When set, the credits are drawn from creditsText as scrolling labels, and no credits images
	/// are allocated or loaded.
	/// </summary>
	public bool useFontForCredits;
	/// <summary>
	/// A line whose first character is '!' is drawn in red without that character. Every line must
	/// be non-empty, because the drawing code reads the first character.
	/// </summary>
	public string[] creditsText;
	/// <summary>
	/// Scroll distance in pixels, recomputed on each OnGUI call as elapsed real time times
	/// creditsSpeed.
	/// </summary>
	public float creditsOffset;
	/// <summary>
	/// When font credits are used, LoadResourcesAndScaleRects multiplies both the speed and the
	/// spacing by the scale step. On a 2x screen a speed of 50 becomes 100 pixels per second.
	/// </summary>
	public float creditsSpeed = 50;
	public float creditsVerticalSpacing = 25;
	
	
	/// <summary>
	/// While the background is below full opacity, the pause button is drawn in the top corner.
	/// </summary>
	public bool showInGamePauseButton = true;
	private Texture2D pauseButtonImg;
	public string pauseButtonImgName = "PauseButton";
	
	//------------------- Main Menu Specific Vars --------------
	
	
	public string newsURL = String.Empty;
	/// <summary>
	/// Text shown in the main menu news box, replaced by DownloadNews. The box is drawn only when
	/// both this text and newsURL are non-empty.
	/// </summary>
	public string newsText = "Welcome!";
	public string newsTextIfOffline = "News disabled! If enabled, news are downloaded once per session.\nA unique ID is used to allow for personalized messages.";
	/// <summary>
	/// OpenLink opens this link after the user confirms the popup. DownloadNews sets it from the
	/// second '|' field of the reply and clears it when news is off.
	/// </summary>
	private string newsTextTargetURL = "http://www.studio.example";
	public string playerPrefsOnlineToggleName = "Toggle2";
	
	
	/// <summary>
	/// Base address for the message-of-the-day request and the impression posts. Awake inserts
	/// "_dev" before "/server" in debug builds and removes every "_dev" otherwise, so the same
	/// value serves both build types.
	/// </summary>
	public string motdURL = "http://tracking.example/tracking/rhythmracerx_dev/server";
	public string motdText = "Welcome!";
	public string motdTextIfOffline = "News disabled! If enabled, news are downloaded once per session.\nA unique ID is used to allow for personalized messages.";
	private string motdTextTargetURL = String.Empty;
	
	//------------------- Control Stettings Specific Vars --------------
	
	
	public Vector3 globalPos;
	/// <summary>
	/// Rotation in degrees applied around the screen centre to the whole menu. RotateScreenTo
	/// tweens it, and OnGUI adds offsetAngle before drawing.
	/// </summary>
	public float matrixAngle;
	/// <summary>
	/// The pause button reads this to choose between its landscape and portrait placement.
	/// </summary>
	private float matrixAngleClamped;
	public float offsetAngle;
	
	public Vector3 globalScale = Vector3.one;
	
	/// <summary>
	/// Layout scale of the loaded resources, either 1 or 2. The rects are scaled once by
	/// LoadResourcesAndScaleRects, but bar positions, the dot height and the on/off switches are
	/// multiplied by this value at draw time.
	/// </summary>
	public float scaleFactor = 1;
	/// <summary>
	/// The scale the rects currently carry. LoadResourcesAndScaleRects multiplies the rects by the
	/// new scale divided by this value, so a second call with the same factor leaves them
	/// unchanged.
	/// </summary>
	private float prevScaleFactor = 1;
	
	/// <summary>
	/// Centre-and-rotate matrix for the current OnGUI call. Each panel multiplies its own
	/// translation, rotation and scale onto it.
	/// </summary>
	public Matrix4x4 guiMatrix = Matrix4x4.identity;
	private Quaternion quat = Quaternion.identity;
	
	/// <summary>
	/// These arrays, and guiOpacity below, are indexed by panel: 0 main, 1 settings, 2
	/// instructions, 3 level, 4 difficulty, 5 control type, 6 credits. Positions are fractions of
	/// the screen size measured from its centre, so x = 1.5 parks a panel off to the right and -1.5
	/// off to the left. Panel 0 starts with opacity 1 but at x = -1.5, so it appears only once
	/// ShowMenu slides it to 0.
	/// </summary>
	public Vector3[] matAngle = new Vector3[7];
	public Vector3[] matPos = new Vector3[7]{new Vector3(-1.5f,0,0),new Vector3(1.5f,0,0),new Vector3(1.5f,0,0),new Vector3(1.5f,0,0),new Vector3(1.5f,0,0),new Vector3(1.5f,0,0),new Vector3(1.5f,0,0)};
	public Vector3[] matScale = new Vector3[7]{Vector3.one,Vector3.one,Vector3.one,Vector3.one,Vector3.one,Vector3.one,Vector3.one};
	
	private Vector3 matPixelPos;
	
	//------------------- GUI Specific Vars --------------
	
	
	public float[] guiOpacity = new float[7]{1,0,0,0,0,0,0};
	
	/// <summary>
	/// Vertical edges of the top and bottom bars, in unscaled points from the screen centre.
	/// ShowMenu first parks them half a screen height above and below the centre, then AnimateBars
	/// slides them in.
	/// </summary>
	private float topBarPos;
	private float bottomBarPos;
	
	/// <summary>
	/// Picks between the portrait rects and the L-suffixed landscape rects in every panel.
	/// </summary>
	private bool orientationIsLandscape = true;
	
	/// <summary>
	/// Screen size last recorded by DetermineScreenDimensions.
	/// </summary>
	private int savedScreenWidth;
	private int savedScreenHeight;
	
	/// <summary>
	/// Either flag makes OnGUI draw the menu layer. CloseMenu clears both once its exit animation
	/// has had a second to run.
	/// </summary>
	private bool mainMenuOn;
	private bool pauseMenuOn;
	
	/// <summary>
	/// AnimateBars holds barsBusy for its whole tween, so later calls queue behind it.
	/// RotateScreenTo sets rotationBusy for the length of an allowed turn.
	/// </summary>
	private bool barsBusy;
	private bool rotationBusy;
	
	/// <summary>
	/// Popup state: the message text, plus the names of methods on this object that SendMessage
	/// calls when No or Yes is pressed. An empty name means the button only closes the popup.
	/// </summary>
	private string popupString = String.Empty;
	private string popupMessageNo = String.Empty;
	private string popupMessageYes = String.Empty;
	private bool showPopupWindow;
	
	/// <summary>
	/// Layout rects in 1x points with the origin at the screen centre. LoadResourcesAndScaleRects
	/// scales them in place, first growing each button rect by buttonExpansion on every side. Rects
	/// whose names end in L are the landscape variants.
	/// </summary>
	private Rect mainMenuTitleRect = new Rect(-240,-160,480,92);
	
	private Rect mainMenuB1Rect = new Rect(-120,-72,240,40);
	private Rect mainMenuB2Rect = new Rect(-120,-5,240,40);
	private Rect mainMenuB3Rect = new Rect(-120,62,240,40);
	private Rect mainMenuB4Rect = new Rect(-120,89,240,40);
	
	private Rect mainMenuNewsRect = new Rect(-150,125,300,77);
	private Rect mainMenuNewsLRect = new Rect(-230,125,460,47);
	
	private Rect settingsTitleRect = new Rect(-160,-160,480,88);
	private Rect settingsSlider1Rect = new Rect(-140,-60,280,42);
	private Rect settingsSlider2Rect = new Rect(-140,-9,280,42);
	private Rect settingsSlider3Rect = new Rect(-140,42,280,42);
	private Rect settingsToggle1Rect = new Rect(-140,52,135,21);
	private Rect settingsToggle2Rect = new Rect(5,52,135,21);
	private Rect settingsB1Rect = new Rect(-143,112,120,40);
	private Rect settingsB2Rect = new Rect(23,112,120,40);
	
	private Rect settingsTitleLRect = new Rect(-240,-160,480,88);
	private Rect settingsSlider1LRect = new Rect(-220,-60,440,42);
	private Rect settingsSlider2LRect = new Rect(-220,-9,440,42);
	private Rect settingsSlider3LRect = new Rect(-220,42,440,42);
	private Rect settingsToggle1LRect = new Rect(-220,42,215,41);
	private Rect settingsToggle2LRect = new Rect(5,42,215,41);
	private Rect settingsB1LRect = new Rect(-223,112,120,40);
	private Rect settingsB2LRect = new Rect(103,112,120,40);
	
	private Rect infoTitleRect = new Rect(-160,-160,480,88);
	private Rect infoRect = new Rect(-160,-72,320,145);
	private Rect infoB1Rect = new Rect(-143,112,120,40);
	private Rect infoB2Rect = new Rect(23,112,120,40);
	
	private Rect infoTitleLRect = new Rect(-240,-160,480,88);
	private Rect infoB1LRect = new Rect(-223,112,120,40);
	private Rect infoB2LRect = new Rect(103,112,120,40);
	
	private Rect creditsTitleRect = new Rect(-160,-160,480,88);
	private Rect creditsRect = new Rect(-160,-72,320,145);
	private Rect creditsB1Rect = new Rect(-143,112,120,40);
	
	private Rect creditsTitleLRect = new Rect(-240,-160,480,88);
	private Rect creditsB1LRect = new Rect(-223,112,120,40);
	
	private Rect levelSelectionImgRect = new Rect(-160,-72,320,145);
	private Rect levelSelectionTitleRect = new Rect(-160,-160,480,88);
	private Rect levelSelectionB1Rect = new Rect(-143,112,120,40);
	private Rect levelSelectionB2Rect = new Rect(23,112,120,40);
	
	private Rect levelSelectionTitleLRect = new Rect(-240,-160,480,88);
	private Rect levelSelectionB1LRect = new Rect(-223,112,120,40);
	private Rect levelSelectionB2LRect = new Rect(103,112,120,40);
	
	private Rect difficultySelectionImgRect = new Rect(-160,-72,320,145);
	private Rect difficultySelectionHighScoreRect = new Rect(-160,-72,320,145);
	private Rect difficultySelectionTitleRect = new Rect(-160,-160,480,88);
	private Rect difficultySelectionB1Rect = new Rect(-143,112,120,40);
	private Rect difficultySelectionB2Rect = new Rect(23,112,120,40);
	
	private Rect difficultySelectionTitleLRect = new Rect(-240,-160,480,88);
	private Rect difficultySelectionB1LRect = new Rect(-223,112,120,40);
	private Rect difficultySelectionB2LRect = new Rect(103,112,120,40);
	
	private Rect controlTypeSelectionImgRect = new Rect(-160,-72,320,145);
	private Rect controlTypeSelectionTitleRect = new Rect(-160,-160,480,88);
	private Rect controlTypeSelectionB1Rect = new Rect(-143,112,120,40);
	private Rect controlTypeSelectionB2Rect = new Rect(23,112,120,40);
	
	private Rect controlTypeSelectionTitleLRect = new Rect(-240,-160,480,88);
	private Rect controlTypeSelectionB1LRect = new Rect(-223,112,120,40);
	private Rect controlTypeSelectionB2LRect = new Rect(103,112,120,40);
	
	private Rect bracketLeftRect = new Rect(-240,-96,80,200);
	/// <summary>
	/// The negative width makes the same bracket texture draw mirrored, extending left from x = 240
	/// to x = 160.
	/// </summary>
	private Rect bracketRightRect = new Rect(240,-96,-80,200);
	/// <summary>
	/// Vertical offset of the page dots below the centre, multiplied by scaleFactor when drawn.
	/// </summary>
	private float dotsHeight = 92;
	
	private Rect popupRect = new Rect(-160,-64,320,156);
	private Rect popupNoRect = new Rect(-125,34,120,40);
	private Rect popupYesRect = new Rect(5,34,120,40);
	
	/// <summary>
	/// Points added on every side of each button rect before scaling. The drawn and clickable area
	/// is therefore 40 points wider and taller than the size listed in the rect.
	/// </summary>
	private int buttonExpansion = 20;
	
	/// <summary>
	/// Awake sets this from render-texture support. It chooses between asynchronous and blocking
	/// additive level loading.
	/// </summary>
	private bool isUnityPro = true;
	
	/// <summary>
	/// Ad plugin created in Awake. Start shows its rectangle ad when returning from a level, the
	/// SKIP button swaps that ad for a banner, and loading a level hides the banner.
	/// </summary>
	private MobclixPlugin mobclix;
	/// <summary>
	/// While this is set, OnGUI draws the SKIP button, and the intro menu animation waits until
	/// SKIP is pressed.
	/// </summary>
	private bool showingFullscreenAd;
	
	
	//------------------- Set Get Methods --------------
	
	public static String AssetbundleBaseURL
	{
		get 
		{
			if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
				return Application.dataPath + "/StreamingAssets/";
			if (Application.platform == RuntimePlatform.Android)
				return "jar:file://" + Application.dataPath + "!/assets/";
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
				return "file://" + Application.dataPath + "/StreamingAssets/";
			// For iOS and other platforms we move things into a folder called Raw
			return "file://" + Application.dataPath + "/Raw/";
		}
	}
	
	
	//----------------------------------------
	
	private void SetGuiAlpha(float a)
	{
		// Changes only the alpha of GUI.color and keeps its tint, so later draws fade without
		// losing a colour set earlier.
		Color c = GUI.color;
		c.a = a;
		GUI.color = c;
	}
	
	/// <summary>
	/// Runs once before Start and does all synchronous setup in this order: address handling,
	/// editor warnings, 1x1 fader and background textures, orientation and camera state, keyboard
	/// rotation, saved preferences, resource scale, level status, swipe controls and launch count.
	/// The resource step must come before the swipe section, because it scales the rects that the
	/// swipe controls are sized from.
	/// </summary>
	void Awake()
	{
		if (Debug.isDebugBuild) 
		    Debug.Log("Awake");

		
		// Lets the device dim its screen while the menu sits idle.
		iPhoneSettings.screenCanDarken = true;
		
		// MOTD ADJUST FOR DEVELOPER BUILD
		
		if (Debug.isDebugBuild)
		{
			// Debug builds point at the development endpoint. If "_dev" is absent it is inserted
			// before "/server", so a path ending ".../game/server" becomes ".../game_dev/server".
			// An address without "/server" is only reported.
			if (motdURL.IndexOf("_dev") == -1)
			{
				if (motdURL.IndexOf("/server") == -1)
				    Debug.Log("MotdURL invalide");
				else
					motdURL = motdURL.Replace("/server", "_dev/server");
			}
		}
		else
			motdURL = motdURL.Replace("_dev","");
		
		
		// WARNINGS THAT THE USER WON'T WANT TO SEE AFTER TESTING FOR A WHILE
		
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			// These checks run only in the editor, and each one only logs a warning.
			if (alignCoordinateSystemToScreenOrientation && Debug.isDebugBuild)
				Debug.LogWarning("alignCoordinateSystemToScreenOrientation will work on the device, but might look like it's stuck in rotation in the Editor! (UnityRemote sends new Orientation, but the Editor can't actually set it and so it tries to rotate again and again and again...)", this.gameObject);

			if (alignCoordinateSystemToScreenOrientation && !rotateCamerasWithMatrixAngle && Debug.isDebugBuild)
				Debug.LogWarning("You might want to enable rotateCamerasWithMatrixAngle since you have alignCoordinateSystemToScreenOrientation enabled!", this.gameObject);

			// pauseButtonImgName has a default value. The first warning therefore fires only when
			// the name is cleared to null, and the second fires whenever the pause button is
			// switched off while the name is still set.
			if (showInGamePauseButton && pauseButtonImgName == null && Debug.isDebugBuild)
				Debug.LogWarning("You're trying to show the ingame pause button, but haven't assigned an image for it! (pauseButtonImg)", this.gameObject);
			
			if(pauseButtonImgName != null && showInGamePauseButton == false && Debug.isDebugBuild)
				Debug.LogWarning("You have an image for the pause Button, but you're not using it! = waste of memory. You might want to either enable showInGamePauseButton, or remove the image from pauseButtonImg...", this.gameObject);
			
		}
		
		///// ######## UNITY VERSION CHECK ########!!!!!!!
		
		if (SystemInfo.supportsRenderTextures) isUnityPro = true;
		else isUnityPro = false;
	
		
		// ############### FADER TEXTURE CREATION
		
		if (!faderImg)
		{
			// When no fader image is assigned, this builds a one-pixel texture of faderColor,
			// which DrawTexture stretches over the whole screen. SetPixels shows no effect until
			// Apply uploads the pixels.
			faderImg = new Texture2D(1,1);
			Color[] faderColors = faderImg.GetPixels();
			for (int i=0;i<faderColors.Length;i++)
			{
				faderColors[i] = faderColor;
			}
			faderImg.SetPixels(faderColors);
			faderImg.Apply();
		}
	
		// ############### BACKGROUND TEXTURE CREATION
		
		if (!backgroundImg)
		{
			// Builds the background texture the same way from backgroundColor when no image is
			// assigned.
			backgroundImg = new Texture2D(1,1);
			Color[] bgColors = backgroundImg.GetPixels();
			for (int i=0;i<bgColors.Length;i++)
			{
				bgColors[i] = backgroundColor;
			}
			backgroundImg.SetPixels(bgColors);
			backgroundImg.Apply();
		}
		
		// ############### DEVICE ORIENTATION ANGLES
		
		SetupDeviceOrientationAngles();
		
		
		// ############### SET SCREEN ORIENTATION
	
		DetermineScreenDimensions();
		
		// ############### SETUP CAMERAS

		SetupCameras();
		
		// ############### SETUP KEYBOARD/ NATIVE GUI ORIENTATION SETTINGS
		
		if (autoRotateKeyboard)
		{
			// Mirrors each allowed-orientation flag onto the matching keyboard autorotation
			// setting.
			if (allowOrientationPortrait) iPhoneKeyboard.autorotateToPortrait = true;
			else iPhoneKeyboard.autorotateToPortrait = false;
			
			if (allowOrientationPortraitUpsideDown) iPhoneKeyboard.autorotateToPortraitUpsideDown = true;
			else iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
			
			if (allowOrientationLandscapeLeft) iPhoneKeyboard.autorotateToLandscapeLeft = true;
			else iPhoneKeyboard.autorotateToLandscapeLeft = false;
			
			if (allowOrientationLandscapeRight) iPhoneKeyboard.autorotateToLandscapeRight = true;
			else iPhoneKeyboard.autorotateToLandscapeRight = false;
		}
		else
		{
			// Clears all four settings, so the keyboard keeps a single orientation.
			iPhoneKeyboard.autorotateToPortrait = false;
			iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
			iPhoneKeyboard.autorotateToLandscapeLeft = false;
			iPhoneKeyboard.autorotateToLandscapeRight = false;
		}
		
		
		// ############### LOAD SAVED PLAYER PREFS
	
		if (!PlayerPrefs.HasKey("MusicLevel"))
		{
			// This is the first run, detected by the missing MusicLevel pref. The inspector values
			// are written as the saved settings. A toggle that is off writes no key, because off
			// is stored as an absent key.
			PlayerPrefs.SetFloat("MusicLevel", musicLevel);
			PlayerPrefs.SetFloat("SoundLevel", soundLevel);
			PlayerPrefs.SetFloat("Sensitivity", sensitivityLevel);
			
			if (toggle1)
			{
				PlayerPrefs.SetInt("Toggle1", 1);
				toggle1Val = 1;
			}
			else toggle1Val = 0;
			
			if (toggle2)
			{
				PlayerPrefs.SetInt("Toggle2", 1);
				toggle2Val = 1;
			}
			else toggle2Val = 0;
	
		}
		else
		{
			// On later runs the three levels are loaded into both the live and the saved copies,
			// so SaveSettings sees no change until the user moves a slider.
			musicLevel = savedMusicLevel = PlayerPrefs.GetFloat("MusicLevel");
			soundLevel = savedSoundLevel = PlayerPrefs.GetFloat("SoundLevel");
			sensitivityLevel = savedSensitivityLevel = PlayerPrefs.GetFloat("Sensitivity");
		
			// The presence of the key alone means on; the stored value is never read.
			if (PlayerPrefs.HasKey("Toggle1")) 
			{
				toggle1 = true;
				toggle1Val = 1;
				savedToggle1 = true;
			}
			else 
			{
				toggle1 = false;
				toggle1Val = 0;
				savedToggle1 = false;
			}
		
			if (PlayerPrefs.HasKey("Toggle2")) 
			{
				toggle2 = true;
				toggle2Val = 1;
				savedToggle2 = true;
			}
			else 
			{
				toggle2 = false;
				toggle2Val = 0;
				savedToggle2 = false;
			}
		}
		
		// If no function target objects were selected, use this StandardGUI Object
		
		if (!toggle1Target) toggle1Target = this.gameObject;
		if (!toggle2Target) toggle2Target = this.gameObject;
		
		
		
		//############## RESOURCE PATH SELECTION

	
		bool retinaDevice = false;
		
		// Any one of three checks selects 2x: a width of exactly 960 or 640, the iPhone 4
		// generation, or a screen at least 960 by 640. A 1024 by 768 screen passes the third
		// check, while 480 by 320 passes none and loads 1x.
		if (Screen.width == 960 ||Screen.width == 640) retinaDevice = true;
		if (iPhoneSettings.generation == iPhoneGeneration.iPhone4) retinaDevice = true;
		if (Screen.width >=960 && Screen.height >= 640) retinaDevice = true;
		
		if (retinaDevice || testRetinaDisplay)
		{
			if (Debug.isDebugBuild) Debug.Log("retinaDevice " + Screen.width + " " + iPhoneSettings.generation);
			// Remembers the path so Start loads the bundle from the same scale folder. It then
			// loads the skin and title images and scales every rect by 2.
			loadFromResourcePath = resourcePath200Percent;
			LoadResourcesAndScaleRects(resourcePath200Percent, 2.0f);
		}
		else
		{
			loadFromResourcePath = resourcePath100Percent;
			LoadResourcesAndScaleRects(resourcePath100Percent, 1.0f);
		}
		
		
		//################ CHECK VERSION / SAVE LEVEL STATUS
		
		string savedVersion = "000";
		// A missing "version" key marks a first run, and only then are the inspector levelStatus
		// defaults saved as LevelStatus0, LevelStatus1 and so on. On later runs the saved statuses
		// are kept, even when the version string has changed.
		if (PlayerPrefs.HasKey("version"))
		{
			savedVersion = PlayerPrefs.GetString("version");
		}
		else
		{
			for (int n=0; n<levelStatus.Length; n++)
			{
				PlayerPrefs.SetInt("LevelStatus"+n, levelStatus[n]);
			}
		}
			
		// Stores the current version whenever it differs from the saved one. This includes the
		// first run, where the saved value starts as "000".
		if (savedVersion != version)
		{
			PlayerPrefs.SetString("version", version);
		}
		
		//############## AFTER SAVE STATUS CHANGED DO STUFF - EXAMPLE / UPGRADE MENU
		
		for (int n=0; n<levelStatus.Length; n++)
		{
			// Reads back every status. PlayerPrefs.GetInt returns 0 for a missing key, so a level
			// without a saved entry counts as unlocked.
			levelStatus[n] = PlayerPrefs.GetInt("LevelStatus"+n);
		}
		
		
		//################ SETUP SWIPECONTROLS
		
		if (!skipLevelSelection)
		{				
			// A partWidth of 0 means unset, so it takes the scaled image width. The touch area
			// spans the full screen width but only the image's rows, and the edge rects are
			// derived from the image rect.
			if (levelSelectionSwipeControl.partWidth == 0)
				levelSelectionSwipeControl.partWidth = levelSelectionImgRect.width;	
			
			levelSelectionSwipeControl.SetMouseRect(new Rect(Screen.width*-0.5f,levelSelectionImgRect.y,Screen.width,levelSelectionImgRect.height));
			levelSelectionSwipeControl.CalculateEdgeRectsFromMouseRect(levelSelectionImgRect);
			
			// A maxValue of 0 is read as unset and becomes the last level index. With a single
			// level the value stays 0 either way.
			if (levelSelectionSwipeControl.maxValue == 0) levelSelectionSwipeControl.maxValue = levelStatus.Length-1;
			
			levelSelectionSwipeControl.Setup();
			
			//If startValue isn't set before, find recently unlocked track
			
			int lastUnlockedLevel = 0;
			// Finds the highest index whose status is 0 or more; for statuses {1, 0, -1} the
			// result is 1. That level becomes the starting swipe position only when startValue is
			// still 0.
			for (int n=0; n<levelStatus.Length; n++)
			{	
				if (levelStatus[n] >= 0)
				{
					lastUnlockedLevel = n;
				}
			}
			if (levelSelectionSwipeControl.startValue == 0)
				levelSelectionSwipeControl.startValue = lastUnlockedLevel;
		}
		else levelSelectionSwipeControl.enabled = false;
		
		
		// Sized like the level control, but startValue is always overwritten with
		// selectedDifficulty.
		if (difficultySelectionSwipeControl.partWidth == 0)
			difficultySelectionSwipeControl.partWidth = difficultySelectionImgRect.width;		
		difficultySelectionSwipeControl.SetMouseRect(new Rect(Screen.width*-0.5f,difficultySelectionImgRect.y,Screen.width,difficultySelectionImgRect.height));
		difficultySelectionSwipeControl.CalculateEdgeRectsFromMouseRect(difficultySelectionImgRect);
		
		if (difficultySelectionSwipeControl.maxValue == 0) difficultySelectionSwipeControl.maxValue = difficultyStatus.Length-1;
		difficultySelectionSwipeControl.startValue = selectedDifficulty;
		difficultySelectionSwipeControl.Setup();

		// The control-type control is configured the same way and starts at selectedControlType.
		if (controlTypeSelectionSwipeControl.partWidth == 0)
			controlTypeSelectionSwipeControl.partWidth = controlTypeSelectionImgRect.width;		
		controlTypeSelectionSwipeControl.SetMouseRect(new Rect(Screen.width*-0.5f,controlTypeSelectionImgRect.y,Screen.width,controlTypeSelectionImgRect.height));
		controlTypeSelectionSwipeControl.CalculateEdgeRectsFromMouseRect(controlTypeSelectionImgRect);
		
		if (controlTypeSelectionSwipeControl.maxValue == 0) controlTypeSelectionSwipeControl.maxValue = controlTypeStatus.Length-1;
		controlTypeSelectionSwipeControl.startValue = selectedControlType;
		controlTypeSelectionSwipeControl.Setup();
		
		if (infoSwipeControl.partWidth == 0)
			infoSwipeControl.partWidth = infoRect.width;	
		
		// In scroll mode, currentValue starts at -1 and both input and edge clicks are off,
		// because OnGUI drives the value from the clock.
		if (infoScrollsInsteadOfSwipe)
		{
			infoSwipeControl.currentValue = -1;
			infoSwipeControl.maxValue = infoImg.Length-1;
			infoSwipeControl.clickEdgeToSwitch = false;
			infoSwipeControl.allowInput = false;
		}
		else
		{
			// In swipe mode, the range covers every instruction page and the touch area is a
			// full-width strip over the page rect.
			infoSwipeControl.maxValue = infoImg.Length-1;
			infoSwipeControl.SetMouseRect(new Rect(Screen.width*-0.5f,infoRect.y,Screen.width,infoRect.height));
			infoSwipeControl.CalculateEdgeRectsFromMouseRect(infoRect);
			infoSwipeControl.allowInput = true;
		}
		
		infoSwipeControl.Setup();
		
		// With font credits no image array exists, so the credits swipe control is left
		// unconfigured.
		if (!useFontForCredits)
		{	
			if (creditsSwipeControl.partWidth == 0)
				creditsSwipeControl.partWidth = creditsRect.width;	
	
			if (creditsScrollsInsteadOfSwipe)
			{
				creditsSwipeControl.currentValue = -1;
				creditsSwipeControl.maxValue = creditsImg.Length-1;
				creditsSwipeControl.clickEdgeToSwitch = false;
				creditsSwipeControl.allowInput = false;
			}
			else
			{
				creditsSwipeControl.maxValue = creditsImg.Length-1;
				creditsSwipeControl.SetMouseRect(new Rect(Screen.width*-0.5f,creditsRect.y,Screen.width,creditsRect.height));
				creditsSwipeControl.CalculateEdgeRectsFromMouseRect(creditsRect);
				creditsSwipeControl.allowInput = true;
			}
			
			creditsSwipeControl.Setup();
		}
		
		
		
		// ############### Manage Version/Launch Count (not in Start, because when the GameObject is disabled for additive Scene Loading, Start isn't called again...
		
		
		launchCount  = PlayerPrefs.GetInt("LaunchCount");
		// A new launch is counted only when Awake runs in the first 15 seconds of the process. A
		// later Awake, such as a reload of this scene, does not increase the count.
		if (Time.realtimeSinceStartup < 15) //App wasn't terminated by OS yet (killed in background)
		{
			launchCount++;
			PlayerPrefs.SetInt("LaunchCount", launchCount);
		}
		
		
		// #################### NEW PLUGINS

		mobclix = new MobclixPlugin();

	}

	
	/// <summary>
	/// Runs as a coroutine once, after Awake. Resource streaming starts first and is not awaited,
	/// so the menu can appear before all images arrive. On return from a level it shows the
	/// rectangle ad and defers the menu until SKIP. Otherwise it posts the launch record, starts
	/// ShowMenu and lifts the fader after a half-second wait.
	/// </summary>
	public IEnumerator Start()
	{
		if (Debug.isDebugBuild) 
		    Debug.Log("Start");
		
		// ############### LOAD RESOURCES
		
		StartCoroutine(LoadResourcesAsync(loadFromResourcePath));
		
		
		
		// The flag is deleted at once, so only the first Start after a level shows the ad.
		if (PlayerPrefs.HasKey("Returning From Level"))
		{
			PlayerPrefs.DeleteKey("Returning From Level");
			
			mobclix.ShowRectangleAd();
			showingFullscreenAd = true;
			
		}
		else
		{
			//Log Impression
			
			StartCoroutine(HandleImpression());
		
			
			// ############### START MENU
	
			StartCoroutine(ShowMenu(false));	
			
			yield return StartCoroutine(Wait.WaitForSecRealtime(0.5f));
			StartCoroutine(FadeOut());
		}
	}
	
	
	//########### HANDLE CAMERA STUFF ################
	
	private void SetupCameras(Camera[] camArr)
	{
		// Stores the cameras and records each one's field of view. In portrait the stored value is
		// 1.25 times the current one, so it holds the landscape value. A portrait camera at 60
		// stores 75, and RotateScreenTo's 0.8 factor brings portrait back to 60.
		cams = camArr;
		camFOV = new float[cams.Length];
		
		for (int n=0; n<cams.Length; n++)
		{
			camFOV[n] = cams[n].fieldOfView;
			
			if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
				camFOV[n] *=1.25f;
		}
		
		if (Debug.isDebugBuild) Debug.Log("New Cameras set up for this scene!");
		
	}
	private void SetupCameras()
	{
		// An empty cams array falls back to the main camera.
		Camera[] camArr = cams;
		
		//If no cameras were selected, use main camera
		if (cams.Length < 1) 
		{
			camArr = new Camera[1];
			camArr[0] = Camera.main;
		}
		SetupCameras(camArr);
	}
	
	
	//############# LOAD RESOURCES STUFF ####################
	
	private void LoadResourcesAndScaleRects(string basePath, float newScaleFactor)
	{
		//Transform GUI
		
		float scaleFactor = newScaleFactor / prevScaleFactor;
		
		// The local scaleFactor shadows the field and holds the relative step, new divided by
		// previous: 2 / 1 = 2 on the first 2x call. The field receives the absolute scale. Calling
		// again with 2 gives a step of 1 and leaves the rects unchanged.
		if (Debug.isDebugBuild) Debug.Log("Scale GUI by factor "+ scaleFactor);
		
		this.scaleFactor = newScaleFactor;
		prevScaleFactor = newScaleFactor;

		//Load Resources
		
		if (Debug.isDebugBuild) Debug.Log("Looking for GUISkin "+basePath + mySkin.name);
		// Reuses the assigned skin's name to find its scaled copy. If no asset with that name
		// exists under basePath, Resources.Load returns null and mySkin becomes null.
		mySkin = Resources.Load(basePath + mySkin.name) as GUISkin;
		
		mainMenuTitleImg = Resources.Load(basePath+"StandardGUI/" + mainMenuTitleImgName) as Texture2D;
		
		bracketImg = Resources.Load(basePath + "StandardGUI/" + bracketImgName) as Texture2D;

		// Only the arrays are allocated here, with every entry null; LoadResourcesAsync fills them
		// later. Their lengths come from the name arrays, and the credits array is created only
		// when the credits use images.
		infoImg = new Texture2D[infoImgName.Length];
		if (!useFontForCredits) creditsImg = new Texture2D[creditsImgName.Length];
		levelImg = new Texture2D[levelImgName.Length];
		difficultyImg = new Texture2D[difficultyImgName.Length];
		controlTypeImg = new Texture2D[controlTypeImgName.Length];
		
		// Scale the Rects
		
		mainMenuTitleRect = MultiplyRectBy(mainMenuTitleRect, scaleFactor);
		
		// Button rects pass true so they grow before scaling. For example, (-120,-72,240,40)
		// becomes (-140,-92,280,80) after expansion and then (-280,-184,560,160) at scale 2.
		mainMenuB1Rect = MultiplyRectBy(mainMenuB1Rect, scaleFactor, true);
		mainMenuB2Rect = MultiplyRectBy(mainMenuB2Rect, scaleFactor, true);
		mainMenuB3Rect = MultiplyRectBy(mainMenuB3Rect, scaleFactor, true);
		mainMenuB4Rect = MultiplyRectBy(mainMenuB4Rect, scaleFactor, true);
		
		mainMenuNewsRect = MultiplyRectBy(mainMenuNewsRect, scaleFactor);
		mainMenuNewsLRect = MultiplyRectBy(mainMenuNewsLRect, scaleFactor);
		
		settingsTitleRect = MultiplyRectBy(settingsTitleRect, scaleFactor);
		settingsSlider1Rect = MultiplyRectBy(settingsSlider1Rect, scaleFactor);
		settingsSlider2Rect = MultiplyRectBy(settingsSlider2Rect, scaleFactor);
		settingsSlider3Rect = MultiplyRectBy(settingsSlider3Rect, scaleFactor);
		settingsToggle1Rect = MultiplyRectBy(settingsToggle1Rect, scaleFactor);
		settingsToggle2Rect = MultiplyRectBy(settingsToggle2Rect, scaleFactor);
		settingsB1Rect = MultiplyRectBy(settingsB1Rect, scaleFactor, true);
		settingsB2Rect = MultiplyRectBy(settingsB2Rect, scaleFactor, true);
		
		settingsTitleLRect = MultiplyRectBy(settingsTitleLRect, scaleFactor);
		settingsSlider1LRect = MultiplyRectBy(settingsSlider1LRect, scaleFactor);
		settingsSlider2LRect = MultiplyRectBy(settingsSlider2LRect, scaleFactor);
		settingsSlider3LRect = MultiplyRectBy(settingsSlider3LRect, scaleFactor);
		settingsToggle1LRect = MultiplyRectBy(settingsToggle1LRect, scaleFactor);
		settingsToggle2LRect = MultiplyRectBy(settingsToggle2LRect, scaleFactor);
		settingsB1LRect = MultiplyRectBy(settingsB1LRect, scaleFactor, true);
		settingsB2LRect = MultiplyRectBy(settingsB2LRect, scaleFactor, true);
		
		infoTitleRect = MultiplyRectBy(infoTitleRect, scaleFactor);
		infoRect = MultiplyRectBy(infoRect, scaleFactor);
		infoB1Rect = MultiplyRectBy(infoB1Rect, scaleFactor, true);
		infoB2Rect = MultiplyRectBy(infoB2Rect, scaleFactor, true);
		
		infoTitleLRect = MultiplyRectBy(infoTitleLRect, scaleFactor);
		infoB1LRect = MultiplyRectBy(infoB1LRect, scaleFactor, true);
		infoB2LRect = MultiplyRectBy(infoB2LRect, scaleFactor, true);
		
		creditsTitleRect = MultiplyRectBy(creditsTitleRect, scaleFactor);
		creditsRect = MultiplyRectBy(creditsRect, scaleFactor);
		creditsB1Rect = MultiplyRectBy(creditsB1Rect, scaleFactor, true);
		
		creditsTitleLRect = MultiplyRectBy(creditsTitleLRect, scaleFactor);
		creditsB1LRect = MultiplyRectBy(creditsB1LRect, scaleFactor, true);
		
		levelSelectionImgRect = MultiplyRectBy(levelSelectionImgRect, scaleFactor);
		
		levelSelectionTitleRect = MultiplyRectBy(levelSelectionTitleRect, scaleFactor);
		levelSelectionB1Rect = MultiplyRectBy(levelSelectionB1Rect, scaleFactor, true);
		levelSelectionB2Rect = MultiplyRectBy(levelSelectionB2Rect, scaleFactor, true);
		
		levelSelectionTitleLRect = MultiplyRectBy(levelSelectionTitleLRect, scaleFactor);
		levelSelectionB1LRect = MultiplyRectBy(levelSelectionB1LRect, scaleFactor, true);
		levelSelectionB2LRect = MultiplyRectBy(levelSelectionB2LRect, scaleFactor, true);
		
		difficultySelectionImgRect = MultiplyRectBy(difficultySelectionImgRect, scaleFactor);
		difficultySelectionHighScoreRect = MultiplyRectBy(difficultySelectionHighScoreRect, scaleFactor);
		
		difficultySelectionTitleRect = MultiplyRectBy(difficultySelectionTitleRect, scaleFactor);
		difficultySelectionB1Rect = MultiplyRectBy(difficultySelectionB1Rect, scaleFactor, true);
		difficultySelectionB2Rect = MultiplyRectBy(difficultySelectionB2Rect, scaleFactor, true);
		
		difficultySelectionTitleLRect = MultiplyRectBy(difficultySelectionTitleLRect, scaleFactor);
		difficultySelectionB1LRect = MultiplyRectBy(difficultySelectionB1LRect, scaleFactor, true);
		difficultySelectionB2LRect = MultiplyRectBy(difficultySelectionB2LRect, scaleFactor, true);
		
		controlTypeSelectionImgRect = MultiplyRectBy(controlTypeSelectionImgRect, scaleFactor);
		
		controlTypeSelectionTitleRect = MultiplyRectBy(controlTypeSelectionTitleRect, scaleFactor);
		controlTypeSelectionB1Rect = MultiplyRectBy(controlTypeSelectionB1Rect, scaleFactor, true);
		controlTypeSelectionB2Rect = MultiplyRectBy(controlTypeSelectionB2Rect, scaleFactor, true);
		
		controlTypeSelectionTitleLRect = MultiplyRectBy(controlTypeSelectionTitleLRect, scaleFactor);
		controlTypeSelectionB1LRect = MultiplyRectBy(controlTypeSelectionB1LRect, scaleFactor, true);
		controlTypeSelectionB2LRect = MultiplyRectBy(controlTypeSelectionB2LRect, scaleFactor, true);
		
		bracketLeftRect = MultiplyRectBy(bracketLeftRect, scaleFactor);
		bracketRightRect = MultiplyRectBy(bracketRightRect, scaleFactor);
		
		popupRect = MultiplyRectBy(popupRect, scaleFactor);
		popupNoRect = MultiplyRectBy(popupNoRect, scaleFactor, true);
		popupYesRect = MultiplyRectBy(popupYesRect, scaleFactor, true);
		
		
		//Scale the SwipeControllers
		
		levelSelectionSwipeControl.partWidth = levelSelectionImgRect.width;	
        // The swipe controls are resized from the newly scaled rects and set up again. Awake's own
        // swipe section runs after this, so it finds partWidth already non-zero and keeps it.
        levelSelectionSwipeControl.SetMouseRect( new Rect( Screen.width*-0.5f,levelSelectionImgRect.y,Screen.width,levelSelectionImgRect.height) );
        levelSelectionSwipeControl.CalculateEdgeRectsFromMouseRect(levelSelectionImgRect);
		levelSelectionSwipeControl.Setup();
		
		difficultySelectionSwipeControl.partWidth = difficultySelectionImgRect.width;	
        difficultySelectionSwipeControl.SetMouseRect( new Rect( Screen.width*-0.5f,difficultySelectionImgRect.y,Screen.width,difficultySelectionImgRect.height) );
        difficultySelectionSwipeControl.CalculateEdgeRectsFromMouseRect(difficultySelectionImgRect);
		difficultySelectionSwipeControl.Setup();
		
		controlTypeSelectionSwipeControl.partWidth = controlTypeSelectionImgRect.width;	
        controlTypeSelectionSwipeControl.SetMouseRect( new Rect( Screen.width*-0.5f,controlTypeSelectionImgRect.y,Screen.width,controlTypeSelectionImgRect.height) );
        controlTypeSelectionSwipeControl.CalculateEdgeRectsFromMouseRect(controlTypeSelectionImgRect);
		controlTypeSelectionSwipeControl.Setup();

		// Scroll-mode pages have no touch area, so only swipe mode is resized here.
		if (!infoScrollsInsteadOfSwipe)
		{
			infoSwipeControl.partWidth = infoRect.width;
			infoSwipeControl.maxValue = infoImg.Length-1;
			infoSwipeControl.SetMouseRect( new Rect( Screen.width*-0.5f,infoRect.y,Screen.width,infoRect.height) );
			infoSwipeControl.CalculateEdgeRectsFromMouseRect(infoRect);
			infoSwipeControl.Setup();
		}
		
		if (!creditsScrollsInsteadOfSwipe)
		{
			creditsSwipeControl.partWidth = creditsRect.width;
			creditsSwipeControl.maxValue = creditsImg.Length-1;
			creditsSwipeControl.SetMouseRect( new Rect( Screen.width*-0.5f,creditsRect.y,Screen.width,creditsRect.height) );
			creditsSwipeControl.CalculateEdgeRectsFromMouseRect(creditsRect);
			creditsSwipeControl.Setup();
		}
			
			
			
		if (useFontForCredits)
		{
			// Scroll speed and line spacing are scaled in place by the step, so each call
			// multiplies them again by its step.
			creditsSpeed = creditsSpeed  * scaleFactor;
			creditsVerticalSpacing = creditsVerticalSpacing * scaleFactor;
		}
		
	}
	
	
	/// <summary>
	/// Loads every menu image from Resources under basePath and yields after each load, so only one
	/// image is loaded per frame. It uses the same arrays and name lists as LoadResourcesAsync, so
	/// those arrays must already be allocated.
	/// </summary>
	private IEnumerator LoadResourcesSyncronous(string basePath)
	{
		if (Debug.isDebugBuild) 
		    Debug.Log("LoadResourcesSyncronous start: " + Time.realtimeSinceStartup);
		for (int n=0; n<levelImg.Length; n++)
		{
			levelImg[n] = Resources.Load(basePath + "StandardGUI/" + levelImgName[n]) as Texture2D;
			yield return 0;
		}
		for (int n=0; n<difficultyImg.Length; n++)
		{
			difficultyImg[n] = Resources.Load(basePath + "StandardGUI/" + difficultyImgName[n]) as Texture2D;
			yield return 0;
		}
		for (int n=0; n<controlTypeImg.Length; n++)
		{
			controlTypeImg[n] = Resources.Load(basePath + "StandardGUI/" + controlTypeImgName[n]) as Texture2D;
			yield return 0;
		}
		for (int n=0; n<infoImg.Length; n++)
		{
			infoImg[n] = Resources.Load(basePath + "StandardGUI/" + infoImgName[n]) as Texture2D;
			yield return 0;
		}	
		if (!useFontForCredits)
		{
			for (int n=0; n<creditsImg.Length; n++)
			{
				creditsImg[n] = Resources.Load(basePath + "StandardGUI/" + creditsImgName[n]) as Texture2D;
				yield return 0;
			}
		}
		if (Debug.isDebugBuild) 
		    Debug.Log("LoadResourcesSyncronous end: " + Time.realtimeSinceStartup);
	}
	
	
/// <summary>
/// Kept so that LoadLevelAndCloseMenu can unload the bundle, along with the textures taken from it,
/// before a level loads.
/// </summary>
private WWW guiResourcesWWW;

/// <summary>
/// Downloads GUIBundle.assetbundle from the chosen scale folder under AssetbundleBaseURL, then
/// pulls textures out one request at a time, waiting for each. A few entries are fetched first in a
/// fixed order: level images 0 to 2, instruction page 0, difficulty 1 (the starting
/// selectedDifficulty) and control type 0. The loops afterwards load the rest. It needs at least
/// three level names, two difficulty names and one name each for control types and instructions.
/// </summary>
private IEnumerator LoadResourcesAsync(string basePath)
{
	if (Debug.isDebugBuild) 
	    Debug.Log("LoadResourcesAsync start: " + Time.realtimeSinceStartup);
	if (Debug.isDebugBuild) 
	    Debug.Log("AssetBundleURL: " + AssetbundleBaseURL + basePath + "GUIBundle.assetbundle");
	
	guiResourcesWWW = new WWW(AssetbundleBaseURL + basePath + "GUIBundle.assetbundle");
	yield return guiResourcesWWW;
	
	var request = guiResourcesWWW.assetBundle.LoadAsync(levelImgName[0], typeof(Texture2D));
	yield return request;
	levelImg[0] = (Texture2D)request.asset;	
	
	request = guiResourcesWWW.assetBundle.LoadAsync(infoImgName[0], typeof(Texture2D));
	yield return request;
	infoImg[0] = (Texture2D)request.asset;	

	request = guiResourcesWWW.assetBundle.LoadAsync(levelImgName[1], typeof(Texture2D));
	yield return request;
	levelImg[1] = (Texture2D)request.asset;	
	
	request = guiResourcesWWW.assetBundle.LoadAsync(difficultyImgName[1], typeof(Texture2D));
	yield return request;
	difficultyImg[1] = (Texture2D)request.asset;	
	
	request = guiResourcesWWW.assetBundle.LoadAsync(controlTypeImgName[0], typeof(Texture2D));
	yield return request;
	controlTypeImg[0] = (Texture2D)request.asset;	
	
	request = guiResourcesWWW.assetBundle.LoadAsync(levelImgName[2], typeof(Texture2D));
	yield return request;
	levelImg[2] = (Texture2D)request.asset;	
	
	
	
	// Index 1 was already loaded above, so this loop skips it. The control-type, level and
	// instruction loops likewise start after their entries already loaded.
	for (int n=0; n<difficultyImg.Length; n++)
	{
		if (n==1)
			continue;
		request = guiResourcesWWW.assetBundle.LoadAsync(difficultyImgName[n], typeof(Texture2D));
		yield return request;
		difficultyImg[n] = (Texture2D)request.asset;	
	}
	for (int n=1; n<controlTypeImg.Length; n++)
	{
		request = guiResourcesWWW.assetBundle.LoadAsync(controlTypeImgName[n], typeof(Texture2D));
		yield return request;
		controlTypeImg[n] = (Texture2D)request.asset;	
	}
	for (int x=3; x<levelImg.Length; x++)
	{
		request = guiResourcesWWW.assetBundle.LoadAsync(levelImgName[x], typeof(Texture2D));
		yield return request;
		levelImg[x] = (Texture2D)request.asset;	
	}	
	for (int n=1; n<infoImg.Length; n++)
	{
		request = guiResourcesWWW.assetBundle.LoadAsync(infoImgName[n], typeof(Texture2D));
		yield return request;
		infoImg[n] = (Texture2D)request.asset;	
	}	
	if (!useFontForCredits)
	{
		for (int n=0; n<creditsImg.Length; n++)
		{
			request = guiResourcesWWW.assetBundle.LoadAsync(creditsImgName[n], typeof(Texture2D));
			yield return request;
			creditsImg[n] = (Texture2D)request.asset;	
		}
	}
	if (Debug.isDebugBuild) 
	    Debug.Log("LoadResourcesAsync end: " + Time.realtimeSinceStartup);
}
	
	
//############# TELEMETRICS #################

	private IEnumerator AddLevelImpression()
	{
		//Record Level Impression
		
		Debug.Log("Recording Level Impression: " + motdURL + "/impressions_proxy.php");
		// Posts a "play" record carrying the device identifier, track index, difficulty name and
		// control type of the current selection. The request is started without waiting for a
		// reply, and the coroutine ends on the next frame.
		WWWForm form = new WWWForm();
		
		form.AddField("X_AL_OP", "play");
		form.AddField("X_AL_DEVICE_ID", iPhoneSettings.uniqueIdentifier);
		form.AddField("X_AL_TRACK_ID", selectedLevel);
		form.AddField("X_AL_DIFFICULTY", difficultyIdentifiers[selectedDifficulty]);
		form.AddField("X_AL_CONTROL_TYPE", controlTypeIdentifiers[selectedControlType]);
		
		new WWW(motdURL + "/impressions_proxy.php", form);
	
			
		yield return 0;
	}
	
	/// <summary>
	/// On the normal Start path, posts one record per launch. The first time the operation is
	/// "download"; after that the AppDownloadReported pref makes it "launch". The form carries the
	/// device, model, OS, app version, time zone, language and play time. The reply is only logged,
	/// and the request is disposed once it completes.
	/// </summary>
	private IEnumerator HandleImpression()
	{
		//Check Platform and Determine operation
		
		string operation = "launch";
		if (!PlayerPrefs.HasKey("AppDownloadReported"))
		{
			operation = "download";
			PlayerPrefs.SetInt("AppDownloadReported", 1);
		}
		
		if (Debug.isDebugBuild) 
		    Debug.Log("Recording Impression: " + motdURL + "/impressions_proxy.php");
		WWWForm form = new WWWForm();
		
		form.AddField("X_AL_OP", operation);
		form.AddField("X_AL_DEVICE_ID", iPhoneSettings.uniqueIdentifier);
		form.AddField("X_AL_MODEL", iPhoneSettings.model);
		form.AddField("X_AL_SYSTEM_NAME", iPhoneSettings.systemName);
		form.AddField("X_AL_SYSTEM_VERSION", SystemInfo.operatingSystem);
		form.AddField("X_AL_APP_VERSION", version);
		form.AddField("X_AL_TIMEZONE", System.TimeZone.CurrentTimeZone.StandardName);
		form.AddField("X_AL_LANGUAGE", Application.systemLanguage.ToString());
		// Play time is the value saved by OnApplicationPause or OnApplicationQuit, truncated to
		// whole seconds, so 125.9 is sent as 125.
		form.AddField("X_AL_PLAYTIME", (int)PlayerPrefs.GetFloat("AppPlaytime"));
	
		
		WWW impressionWWW = new WWW(motdURL + "/impressions_proxy.php", form);
		yield return impressionWWW;
		
		if (impressionWWW.error !=  null)
		{
			if (Debug.isDebugBuild) Debug.Log(impressionWWW.error);
		}
		else
		{
			if (Debug.isDebugBuild) 
			    Debug.Log("Impression Submitted: " + impressionWWW.text);
		}
		impressionWWW.Dispose();	
	}	
	
	
	
	/// <summary>
	/// Fills motdText from motdURL + "/motd.php". When on is false or no address is set, it uses
	/// the offline text instead and clears the link.
	/// </summary>
	private IEnumerator DownloadMotd(bool on = true)
	{
		if(on && motdURL != String.Empty)
		{
			
			//build the url that will get the news
			string finalURL = motdURL;
			
			finalURL += "/motd.php";
			
			
			if (Debug.isDebugBuild) 
			    Debug.Log(finalURL);
		
			
			// After 20 seconds of run time, a cached message is reused instead of being fetched
			// again. Before that, for example right after launch, the message is always
			// downloaded.
			if (Time.realtimeSinceStartup > 20 && PlayerPrefs.HasKey("Motd"))
			{
				motdText = PlayerPrefs.GetString("Motd");
				motdTextTargetURL = PlayerPrefs.GetString("MotdLink");
				if (Debug.isDebugBuild) 
				    Debug.Log("Motd Loaded from PlayerPrefs, since they have been downloaded once already this session!");
			}
			else
			{
				motdText = "Loading Motd...\n\n\n";
				if (Debug.isDebugBuild) 
				    Debug.Log(motdText);

				//Creates a new www object 
				WWW www = new WWW(finalURL);
				
				//Wait until we recieve a response 
				yield return www;
				
				if (Debug.isDebugBuild) 
				    Debug.Log("After motd WWW call...");
				if(www.error != null && Debug.isDebugBuild) 
				    Debug.Log(www.error);
				
				if(www.isDone && www.error == null)
				{
					if (Debug.isDebugBuild) 
					    Debug.Log(www.text);
					// A reply of one character or less leaves the loading text in place. A reply
					// that starts with '<' is treated as an HTML error page.
					if (www.text.Length > 1)
					{
						if (www.text.Substring(0,1) == "<")
						{
							motdText = "Downloading Motd Failed\nPlease try again later!";
						}
						else
						{
							//parse the messaged we got back with lines seperated by a | symbol
							//we split every chunk between the bars | 
							string[] stringArray = www.text.Split(char.Parse("|"));
							
							// The reply format is text|link. "Hello|page" shows "Hello" and stores
							// "page" as the link target. A first field of "x" shows a failure
							// message, and "Error|reason" shows "reason". Only a successful text
							// is cached in PlayerPrefs.
							if(stringArray.Length > 1)
							{
								//If the status report is not an error or no updated news
								if(stringArray[0] != "x" && stringArray[0] != "Error")
								{
									//Set our motd text to the string in front of the bar
									motdText = stringArray[0];
									PlayerPrefs.SetString("Motd", motdText);
									
									//If the link we recieved is not null then we have recieved
									//a link for our motd text to point too. Set the motd target to this link
									if(stringArray.Length >= 2 && stringArray[1] != String.Empty)
									{
										motdTextTargetURL = stringArray[1];
										PlayerPrefs.SetString("MotdLink", motdTextTargetURL);
									}
								}
								else if(stringArray[0] == "Error")
								{
									motdText = stringArray[1];
								}
								else
								{
									motdText = "Downloading Motd Failed.\n\n\n";
								}
							}
							//We got a message but it wasnt split by a |!
							else
							{
								motdText = www.text;
								PlayerPrefs.SetString("Motd", motdText);
							}
						}
					}
				}
				else
				{
					// Any network error, or a request that has not finished, ends up here.
					motdText = "No Motd, you're offline...\n\n\n";
				}
				www.Dispose();
			}
		}
		else
		{
			motdText = motdTextIfOffline;
			motdTextTargetURL = String.Empty;
		}
	}
	
	//after finishing downloading the news text is parsed
	private IEnumerator DownloadNews(bool on = true)
	{
		
		// Follows the same flow as DownloadMotd, but requests newsURL with a query string and
		// caches results under the News and NewsLink prefs.
		if(on && newsURL != String.Empty)
		{
			//get the platform we are using
			
			int platform = 0;
			
			// Numeric platform code sent as the pf parameter; platforms not listed here send 0.
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				platform = 1;
			else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
				platform = 2;
			else if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
				platform = 3;
			else if(Application.platform == RuntimePlatform.Android)
				platform = 4;
			else if(Application.platform == RuntimePlatform.WindowsWebPlayer)
				platform = 5;
			else if(Application.platform == RuntimePlatform.OSXWebPlayer)
				platform = 6;
			else if(Application.platform == RuntimePlatform.OSXDashboardPlayer)
				platform = 7;
			else if(Application.platform == RuntimePlatform.XBOX360)
				platform = 8;
			else if(Application.platform == RuntimePlatform.PS3)
				platform = 9;
			
			//build the url that will get the news
			string finalURL = newsURL;
			// With gameID 0, version "100", an Android player and a fourth launch, this appends
			// "?gid=0&v=100&pf=4&l=4". Because the parameters begin with '?', newsURL must not
			// carry its own query string.
			finalURL += "?gid=" + gameID +"&v=" + version + "&pf=" + platform  + "&l=" + launchCount;
			
			
			if (Debug.isDebugBuild)
			    Debug.Log(finalURL);
		
			
			// The same 20-second rule as the message of the day: early in the process the news is
			// downloaded, and later it comes from the cache when one exists.
			if (Time.realtimeSinceStartup > 20 && PlayerPrefs.HasKey("News"))
			{
				newsText = PlayerPrefs.GetString("News");
				newsTextTargetURL = PlayerPrefs.GetString("NewsLink");
				if (Debug.isDebugBuild) 
				    Debug.Log("News Loaded from PlayerPrefs, since they have been downloaded once already this session!");
			}
			else
			{
				newsText = "Loading News...\n\n\n";
				
				//Creates a new www object 
				WWW www = new WWW(finalURL);
				
				//Wait until we recieve a response 
				yield return www;
				
				if (Debug.isDebugBuild) 
				    Debug.Log(www.text);
				if(www.error != null && Debug.isDebugBuild) 
				    Debug.Log(www.error);
				
				if(www.isDone && www.error == null)
				{
					if (Debug.isDebugBuild) 
					    Debug.Log(www.text);
					if (www.text.Length > 1)
					{
						if (www.text.Substring(0,1) == "<")
						{
							if (Debug.isDebugBuild) 
							    Debug.Log("Looks like an Error: " + www.text);
							newsText = "Downloading News Failed\nPlease try again later!";
						}
						else
						{
							//parse the messaged we got back with lines seperated by a | symbol
							//we split every chunk between the bars | 
							string[] stringArray = www.text.Split(char.Parse("|"));
							
							if(stringArray.Length > 1)
							{
								//If the status report is not an error or no updated news
								if(stringArray[0] != "x" && stringArray[0] != "Error")
								{
									//Set our news text to the string in front of the bar
									newsText = stringArray[0];
									PlayerPrefs.SetString("News", newsText);
									
									//If the link we recieved is not null then we have recieved
									//a link for our news text to point too. Set the news target to this link
									if(stringArray.Length >= 2 && stringArray[1] != String.Empty)
									{
										newsTextTargetURL = stringArray[1];
										PlayerPrefs.SetString("NewsLink", newsTextTargetURL);
										
										if (Debug.isDebugBuild) 
										    Debug.Log("news target url found: "+newsTextTargetURL);
									}
								}
								else if(stringArray[0] == "Error")
								{
									newsText = stringArray[1];
								}
								else
								{
									newsText = "Downloading News Failed.\n\n\n";
								}
							}
							//We got a message but it wasnt split by a |!
							else
							{
								newsText = www.text;
								PlayerPrefs.SetString("News", newsText);
							}
						}
					}
				}
				else
				{
					newsText = "No News, you're offline...\n\n\n";
				}
					
				www.Dispose();
				
			}
		}
		else
		{
			newsText = newsTextIfOffline;
			newsTextTargetURL = String.Empty;
		}
	}
	
	

	
//############# BUTTON ACTIONS ###################
	
	bool buttonWasClicked;
	
	
	/// <summary>
	/// Sets a one-shot flag. The next Next or Play button drawn on a visible selection panel then
	/// acts as if pressed and clears the flag.
	/// </summary>
	private void ButtonClick()
	{
		buttonWasClicked = true;
	}
	
	/// <summary>
	/// The popup calls this by name through SendMessage after the user confirms the news link, so
	/// renaming it breaks the popup.
	/// </summary>
	private void OpenLink()
	{
		Application.OpenURL(newsTextTargetURL);
	}
	
	/// <summary>
	/// Called by name from the Escape popup on the main menu.
	/// </summary>
	private void QuitApplication()
	{
		Application.Quit();
	}
	
	
	//############## SCREEN ORIENTATION ###############

	private void DetermineScreenDimensions()
	{
		// Records the current screen size when it has changed. RotateScreenTo calls this again
		// after setting a new screen orientation.
		if (Screen.width != savedScreenWidth || Screen.height != savedScreenHeight)
		{
			savedScreenWidth = Screen.width;
			savedScreenHeight = Screen.height;
		}
	}
	
	
	//############# AD HOC CALCULATIONS ####################
	
	private void DetermineBackgroundImgDimensions()
	{
	}
	
	
	/// <summary>
	/// Turns the whole menu to targetVal degrees over duration seconds of real time with smoothstep
	/// easing, but only if orient is allowed; otherwise it returns at once. With
	/// alignCoordinateSystemToScreenOrientation set, it then sets the real screen orientation,
	/// resets matrixAngle to 0 and recomputes the angle offsets, so the turn is carried by the
	/// screen rather than by the GUI matrix.
	/// </summary>
	private IEnumerator RotateScreenTo (float targetVal, float duration, DeviceOrientation orient)
	{
		//Only rotate device, if new device orientation is allowed
		if ( (orient == DeviceOrientation.LandscapeLeft && allowOrientationLandscapeLeft) ||
			 (orient == DeviceOrientation.LandscapeRight && allowOrientationLandscapeRight) ||
			 (orient == DeviceOrientation.Portrait && allowOrientationPortrait) ||
			 (orient == DeviceOrientation.PortraitUpsideDown && allowOrientationPortraitUpsideDown) )
		 {
			//Rotate GUI	
			rotationBusy = true;

			//Change FOV		
			if (adjustCameraFOV && rotateCamerasWithMatrixAngle)
			{
				// With a base field of view of 60, landscape tweens to 60 and portrait to 48, in
				// step with the GUI rotation.
				for (int n=0; n<cams.Length; n++)
				{
					float newFOV = camFOV[n];
					if (orient == DeviceOrientation.Portrait || orient == DeviceOrientation.PortraitUpsideDown)
					 	newFOV *=0.8f;
				
					StartCoroutine(ChangeFOV(cams[n], newFOV, duration));
				}
			}

			float currentAngle = matrixAngle;
			
			float startTime = Time.realtimeSinceStartup;
			// inverseDuration turns elapsed seconds into a 0..1 fraction, and SmoothStep clamps
			// any value above 1. The assignment after the loop makes the end value exact even if
			// the last frame fell short. A duration of 0 skips the loop entirely.
			float inverseDuration = 1/duration;
			
			while (Time.realtimeSinceStartup - startTime < duration)
			{
				matrixAngle = (Mathf.SmoothStep(currentAngle, targetVal, (Time.realtimeSinceStartup-startTime) * inverseDuration));
				yield return 0;
			}
			matrixAngle = targetVal;
			
			currentDeviceOrientation = orient;
					
			if (alignCoordinateSystemToScreenOrientation)
			{		
			
				// Defaults to LandscapeLeft. Because orient already passed the allow check, it is
				// one of the four orientations mapped below.
				ScreenOrientation newOrientation = ScreenOrientation.LandscapeLeft;
				
				if (orient == DeviceOrientation.LandscapeLeft) newOrientation = ScreenOrientation.LandscapeLeft;
				if (orient == DeviceOrientation.Portrait) newOrientation = ScreenOrientation.Portrait;
				if (orient == DeviceOrientation.LandscapeRight) newOrientation = ScreenOrientation.LandscapeRight;
				if (orient == DeviceOrientation.PortraitUpsideDown) newOrientation = ScreenOrientation.PortraitUpsideDown;
				
				
				if (Debug.isDebugBuild) 
				    Debug.Log("new iPhoneSettings.screenOrientaiton: " + Screen.orientation);
				
				
				// Waits for the end of the frame with the GUI still at the target angle, then
				// resets the angle and applies the new screen orientation.
				yield return new WaitForEndOfFrame();
				matrixAngle = 0;
				
				//Change FOV		
				if (adjustCameraFOV)
				{
					for (int n=0; n<cams.Length; n++)
					{
						// After the screen itself turns, the field-of-view rule is inverted:
						// landscape gets 0.8 of the base value and portrait gets the full base
						// value.
						float newFOV = camFOV[n] * 0.8f;
						if (orient == DeviceOrientation.Portrait || orient == DeviceOrientation.PortraitUpsideDown)
						 	newFOV = camFOV[n];
					
						cams[n].fieldOfView = newFOV;
						
						if (Debug.isDebugBuild) 
						    Debug.Log("alignCoordinateSystem: new FOV: " + newFOV);
					}
				}
				
				Screen.orientation = newOrientation;
				
				DetermineScreenDimensions();
				SetupDeviceOrientationAngles();
			}

		rotationBusy = false;
		}
		
	}
	
	
	/// <summary>
	/// Eases one camera's field of view from its current value to targetFOV over duration seconds
	/// of real time. RotateScreenTo runs one of these per camera at the same time.
	/// </summary>
	private IEnumerator ChangeFOV(Camera cam, float targetFOV, float duration)
	{
		float currentFOV = cam.fieldOfView;
		
		float startTime = Time.realtimeSinceStartup;
		float inverseDuration = 1/duration;
		
		if (Debug.isDebugBuild) 
		    Debug.Log(currentFOV + " >> " + targetFOV);
		
		while (Time.realtimeSinceStartup - startTime < duration)
		{
			cam.fieldOfView = (Mathf.SmoothStep(currentFOV, targetFOV, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			yield return 0;
		}
		cam.fieldOfView = targetFOV;
		
		if (Debug.isDebugBuild) 
		    Debug.Log("FOV: " + targetFOV);
	}
	
	/// <summary>
	/// Acts only when freezeTime is set. If the game is paused it eases Time.timeScale back to 1,
	/// otherwise down to 0, over freezeTimeTransitionDuration seconds. A call waits for an earlier
	/// one to finish through freezeTimeBusy. Timing uses real time, because scaled time stops as
	/// the scale nears 0.
	/// </summary>
	private IEnumerator FreezeTime(bool instantly = true)
	{
		if (freezeTime)
		{
			while (freezeTimeBusy)
				yield return 0; //Wait until previous call of FreezeTime has ended
			
			freezeTimeBusy = true;
			
			float targetVal = 0;
			
			//If game is already paused, resume game
			if (Time.timeScale == 0) targetVal = 1;

			
			// The eased transition runs when a duration is set or instantly is true; otherwise the
			// scale jumps straight to the target.
			if (freezeTimeTransitionDuration > 0 || instantly)
			{
				float currentVal = Time.timeScale;
				
				float startTime = Time.realtimeSinceStartup;
				float inverseDuration = 1/freezeTimeTransitionDuration;

				while (Time.realtimeSinceStartup - startTime < freezeTimeTransitionDuration)
				{
					Time.timeScale = (Mathf.SmoothStep(currentVal, targetVal, (Time.realtimeSinceStartup-startTime) * inverseDuration));
					yield return 0;
				}
			}
			Time.timeScale = targetVal;
			freezeTimeBusy = false;
		}
		
	}
	
	/// <summary>
	/// Raises the fader to full over one second, while FadeOut lowers it. Both wait for FadeInOut,
	/// so callers can yield on them.
	/// </summary>
	private IEnumerator FadeIn()
	{
		yield return StartCoroutine(FadeInOut(1, 1));
	}
	
	private IEnumerator FadeOut()
	{
		yield return StartCoroutine(FadeInOut(0, 1));
	}
	
	/// <summary>
	/// Eases currentFaderOpacity from its present value, so a fade started midway continues
	/// smoothly. There is no lock, so two overlapping fades both write the value on each frame.
	/// </summary>
	private IEnumerator FadeInOut(float targetVal, float duration)
	{
		float currentOpacity = currentFaderOpacity;
		
		float startTime = Time.realtimeSinceStartup;
		float inverseDuration = 1/duration;

		while (Time.realtimeSinceStartup - startTime < duration)
		{
			currentFaderOpacity = (Mathf.SmoothStep(currentOpacity, targetVal, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			yield return 0;
		}
		currentFaderOpacity = targetVal;
	}
	
	/// <summary>
	/// Eases currentBGOpacity the same way. With a duration of 0 the loop never runs and the
	/// opacity jumps straight to the target.
	/// </summary>
	private IEnumerator FadeBackground(float targetVal, float duration)
	{
		float currentOpacity = currentBGOpacity;
		
		float startTime = Time.realtimeSinceStartup;
		float inverseDuration = 1/duration;

		while (Time.realtimeSinceStartup - startTime < duration)
		{
			currentBGOpacity = (Mathf.SmoothStep(currentOpacity, targetVal, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			yield return 0;
		}
		currentBGOpacity = targetVal;
	}
	
	/// <summary>
	/// Moves the bars one animation at a time. A call that arrives while another runs waits for it,
	/// then starts from wherever the bars stopped. Positions are in unscaled points, and OnGUI
	/// multiplies them by scaleFactor.
	/// </summary>
	private IEnumerator AnimateBars(float topTarget, float bottomTarget, float duration)
	{
		while(barsBusy)
		{
			yield return 0;
		}
		
		barsBusy = true;
		
		float currentTopBarPos = topBarPos;
		float currentBottomBarPos = bottomBarPos;
		
		float startTime = Time.realtimeSinceStartup;
		float inverseDuration = 1/duration;
		
		while (Time.realtimeSinceStartup - startTime < duration)
		{
			topBarPos = (Mathf.SmoothStep(currentTopBarPos, topTarget, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			bottomBarPos = (Mathf.SmoothStep(currentBottomBarPos, bottomTarget, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			
			yield return 0;
		}
		
		topBarPos = topTarget;
		bottomBarPos = bottomTarget;

		barsBusy = false;
	}
	
	
	/// <summary>
	/// Eases one panel's position and opacity to the targets. The loop runs 0.1 seconds past
	/// duration, where SmoothStep has already clamped at the target, then assigns the exact values.
	/// There is no lock, so two calls on the same panel both write on each frame until the later
	/// one ends.
	/// </summary>
	private IEnumerator AnimateMenu(int menuID, Vector3 targetPos, float targetOpacity, float duration)
	{
		Vector3 currentMenuPos = matPos[menuID];
		float currentOpacity = guiOpacity[menuID];
		
		
		float startTime = Time.realtimeSinceStartup;
		float inverseDuration = 1/duration;
		
		while (Time.realtimeSinceStartup - startTime < duration+0.1f)
		{
			matPos[menuID].x = (Mathf.SmoothStep(currentMenuPos.x, targetPos.x, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			matPos[menuID].y = (Mathf.SmoothStep(currentMenuPos.y, targetPos.y, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			matPos[menuID].z = (Mathf.SmoothStep(currentMenuPos.z, targetPos.z, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			guiOpacity[menuID] = (Mathf.SmoothStep(currentOpacity, targetOpacity, (Time.realtimeSinceStartup-startTime) * inverseDuration));
			yield return 0;
		}
		
		matPos[menuID] = targetPos;
		guiOpacity[menuID] = targetOpacity;

	}

	
	
	
	//################# UTILITY METHODS #################
	
	private Rect ExpandRectBy(Rect myRect, int expansion)
	{
		// Grows the rect by expansion on every side around its centre. (0,0,100,40) grown by 20
		// becomes (-20,-20,140,80).
		myRect.x -= expansion;
		myRect.y -= expansion;
		
		myRect.width += expansion*2;
		myRect.height += expansion*2;
		
		return myRect;
	}
	
	/// <summary>
	/// Scales both position and size by factor, optionally after growing the rect. Because the
	/// origin is the screen centre, a centred rect stays centred after scaling.
	/// </summary>
	private Rect MultiplyRectBy(Rect myRect, float factor, bool expand = false)
	{
		//Button Clicking Area inflation!
		if (expand)
		{
			myRect = ExpandRectBy(myRect, buttonExpansion);
		}
		
		myRect.x *= factor;
		myRect.y *= factor;
		
		myRect.width *= factor;
		myRect.height *= factor;
		
		return myRect;
	}
	

	/// <summary>
	/// Sets currentDeviceOrientation to match Screen.orientation and gives each offset its angle
	/// from that orientation in steps of 90 degrees, so the current orientation gets 0 and the
	/// opposite one gets 180. In Portrait, for example, LandscapeRight is 90, PortraitUpsideDown
	/// 180 and LandscapeLeft 270. Any other screen orientation value leaves everything unchanged.
	/// </summary>
	private void SetupDeviceOrientationAngles()
	{
		if (Screen.orientation == ScreenOrientation.LandscapeLeft)
		{
			currentDeviceOrientation = DeviceOrientation.LandscapeLeft;
			LandscapeLeftAngleOffset = 0;
			PortraitUpsideDownAngleOffset = 270;
			LandscapeRightAngleOffset = 180;
			PortraitAngleOffset = 90;
		}
		else if (Screen.orientation == ScreenOrientation.Portrait)
		{
			currentDeviceOrientation = DeviceOrientation.Portrait;
			LandscapeLeftAngleOffset = 270;
			PortraitUpsideDownAngleOffset = 180;
			LandscapeRightAngleOffset = 90;
			PortraitAngleOffset = 0;
		}
		else if (Screen.orientation == ScreenOrientation.LandscapeRight)
		{
			currentDeviceOrientation = DeviceOrientation.LandscapeRight;
			LandscapeLeftAngleOffset = 180;
			PortraitUpsideDownAngleOffset = 90;
			LandscapeRightAngleOffset = 0;
			PortraitAngleOffset = 270;
		}
		else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
		{
			currentDeviceOrientation = DeviceOrientation.PortraitUpsideDown;
			LandscapeLeftAngleOffset = 90;
			PortraitUpsideDownAngleOffset = 0;
			LandscapeRightAngleOffset = 270;
			PortraitAngleOffset = 180;
		}
	}
	
	
	//################# MENU ANIMATIONS ################
	
	private IEnumerator ShowMenu(bool instantly = false)
	{
		// Parks the bars off screen at half the screen height. After a half-second wait it starts
		// music 0, fades the background in (at once when instantly is set), and slides the bars
		// and panel 0 in over half a second.
		mainMenuOn = true;
		
		topBarPos = -Screen.height*0.5f;
		bottomBarPos = Screen.height*0.5f;
		
		
		yield return StartCoroutine(Wait.WaitForSecRealtime(0.5f));
		
		MusicController.inst.StartMusic(0);
		
		if (instantly) StartCoroutine(FadeBackground(1, 0));
		else StartCoroutine(FadeBackground(1, 0.5f));
		
		StartCoroutine(AnimateBars(-75, 105, 0.5f));
		StartCoroutine(AnimateMenu(0, new Vector3(0,0,0), 1, 0.5f));
		
	}
	
	private bool showLoadingText;
	
	/// <summary>
	/// Leaves the menu and loads the level with the given name. Before any loading starts, the bars
	/// close, the fader rises with the loading text, the banner ad is hidden and the settings are
	/// saved.
	/// </summary>
	private IEnumerator LoadLevelAndCloseMenu(string level)
	{
		// Unload(true) also destroys every texture already taken from the bundle, so the card
		// images are gone after this. guiResourcesWWW must have been created by LoadResourcesAsync
		// before this runs.
		guiResourcesWWW.assetBundle.Unload(true);
		guiResourcesWWW.Dispose();
		
		StartCoroutine(AnimateBars(-Screen.height * 1f, Screen.height * 1f, 0.8f));
		
		if (!loadLevelsAdditively)
		{
			MusicController.inst.FadeOutMusic(0.9f);
		}
		
		showLoadingText = true;
		yield return StartCoroutine(FadeIn());
		mobclix.HideBannerAd();
		SaveSettings();
		
		
		if (loadLevelsAdditively)
		{
			
			// Empties the camera list before the new level's cameras arrive.
			cams = new Camera[0];
			
			// Uses asynchronous additive loading when render textures are supported. Otherwise it
			// makes the blocking call and then waits until isLoadingLevel clears.
			if (isUnityPro)
			{
				AsyncOperation async = Application.LoadLevelAdditiveAsync(level);
				if (Debug.isDebugBuild) Debug.Log("Loading... (Async)");
				while (!async.isDone)
				{
					if (Debug.isDebugBuild) Debug.Log("Loading... " + async.progress);
					yield return 0;
				}
			}
			else
			{
				Application.LoadLevelAdditive(level);
				while (Application.isLoadingLevel)
				{
					if (Debug.isDebugBuild) Debug.Log("Loading...");
					yield return 0;
				}
			}
			
			if (Debug.isDebugBuild) Debug.Log("Destroying old Level");
			// Destroy takes effect at the end of the frame, so the loop yields until the reference
			// reads as destroyed.
			while(currentlyLoadedLevelRoot)
			{
				UnityEngine.Object.Destroy(currentlyLoadedLevelRoot);
				yield return 0;
			}
			
			if (Debug.isDebugBuild) Debug.Log("Looking for new Level");
			// The new level's root must carry the "Level" tag so the next load can remove it. If
			// several objects carry the tag, only one is found.
			currentlyLoadedLevelRoot = GameObject.FindWithTag("Level");
			
			if (!currentlyLoadedLevelRoot)
			{
				if (Debug.isDebugBuild) Debug.LogWarning("No Level found! The root GameObject of your Level has to be tagged with 'Level' or the GUI won't know what to delete when a new level is loaded!");
			}	
			
			StartCoroutine(CloseMenu());
			
			yield return StartCoroutine(FadeOut());
		}
		else
		{
			// Non-additive path: the current menu angle and the target scene are handed over
			// through PlayerPrefs, time is set to full speed, and the "Blank" scene is loaded.
			PlayerPrefs.SetFloat("MatrixAngle", matrixAngle);
			
			Time.timeScale = 1;
			
			PlayerPrefs.SetString("Level To Load", level);
			
			Application.LoadLevel("Blank");
		}
	}
	
	/// <summary>
	/// Toggles FreezeTime, which resumes a paused game when freezeTime is set. It then fades the
	/// background out and opens the bars off screen. After one second it clears both menu flags, so
	/// OnGUI stops drawing menus, and saves the settings.
	/// </summary>
	private IEnumerator CloseMenu()
	{
		StartCoroutine(FreezeTime(true));
		
		StartCoroutine(FadeBackground(0, 0.5f));
		
		StartCoroutine(AnimateBars(-Screen.height * 1f, Screen.height * 1f, 0.8f));
		
		yield return StartCoroutine(Wait.WaitForSecRealtime(1));
		
		mainMenuOn = false;
		pauseMenuOn = false;
		
		SaveSettings();
	}
	
	private bool pauseButtonBusy;
	
	/// <summary>
	/// Ignored while an earlier call is still within its one-second lock. Otherwise it freezes time
	/// when enabled, fades the background in, moves the main panel left and brings in the settings
	/// panel (panel 1). That panel shows Quit and Resume because pauseMenuOn is set.
	/// </summary>
	private IEnumerator ShowPauseMenu()
	{
		if (!pauseButtonBusy)
		{
			pauseButtonBusy = true;
			
			StartCoroutine(FreezeTime(true));
			
			StartCoroutine(FadeBackground(1, 0.5f));
			
			StartCoroutine(AnimateBars(-80, 101, 0.5f));
			StartCoroutine(AnimateMenu(0, new Vector3(-1.5f,0,0), 0, 0.5f));
			StartCoroutine(AnimateMenu(1, new Vector3(0f,0,0), 1, 0.5f));
			
			pauseMenuOn = true;
			
			yield return StartCoroutine(Wait.WaitForSecRealtime(1));
			
			pauseButtonBusy = false;
		}
	}
	
	
	/// <summary>
	/// Called by name from the pause popup. It only swaps panels and flags, returning to the main
	/// menu without loading a scene or changing Time.timeScale.
	/// </summary>
	private void QuitToMainMenu()
	{
		StartCoroutine(AnimateBars(-75, 105, 0.5f));
		StartCoroutine(AnimateMenu(0, new Vector3(0,0,0), 1, 0.5f));
		StartCoroutine(AnimateMenu(1, new Vector3(1.5f,0,0), 0, 0.5f));
		
		pauseMenuOn = false;
		mainMenuOn = true;
	}
	
	
	//##################### LEVEL LOADING / CLOSE MENU #############
	
	
	private void SaveSettings()
	{
		// Writes only the values that differ from their saved copies. A changed music level
		// reinitialises the music controller. A changed sound level reinitialises the sound
		// controller and plays sound 0 as a sample.
		if (musicLevel != savedMusicLevel)
		{
			PlayerPrefs.SetFloat("MusicLevel", musicLevel);
			savedMusicLevel = musicLevel;
			if (Debug.isDebugBuild) 
			    Debug.Log("MusicLevel updated!");
			
			MusicController.inst.Initialize();
		}
		if (soundLevel != savedSoundLevel)
		{
			PlayerPrefs.SetFloat("SoundLevel", soundLevel);
			savedSoundLevel = soundLevel;
			if (Debug.isDebugBuild) 
			    Debug.Log("SoundLevel updated!");
			
			AudioController.inst.Initialize();
			AudioController.inst.PlaySound(0);
	
		}
		if (sensitivityLevel != savedSensitivityLevel)
		{
			PlayerPrefs.SetFloat("Sensitivity", sensitivityLevel);
		}
	
		// A changed toggle writes or deletes its key, then sends its new value to the target by
		// method name.
		if (toggle1 != savedToggle1)
			{	
				if (toggle1) PlayerPrefs.SetInt("Toggle1", 1);
				else PlayerPrefs.DeleteKey("Toggle1");
			
				savedToggle1 = toggle1;
			
				if (toggle1TargetFunctionName != null)
					toggle1Target.SendMessage(toggle1TargetFunctionName, toggle1, SendMessageOptions.DontRequireReceiver);
			
				if (Debug.isDebugBuild) 
				    Debug.Log("Toggle1 updated!");
			}
			if (toggle2 != savedToggle2)
			{
				if (toggle2) PlayerPrefs.SetInt("Toggle2", 1);
				else PlayerPrefs.DeleteKey("Toggle2");
			
				savedToggle2 = toggle2;
				
				if (toggle2TargetFunctionName != null)
					toggle2Target.SendMessage(toggle2TargetFunctionName, toggle2, SendMessageOptions.DontRequireReceiver);
				
				if (Debug.isDebugBuild) 
				    Debug.Log("Toggle2 updated!");
			}
			 		
		// Resets the timer that OnGUI uses to call this method every checkSettingsAtThisInterval
		// seconds.
		lastTimeSettingsWereChecked = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Draws the label twice: first 5 points left and down in translucent dark grey, then in place
	/// in white. It leaves GUI.color opaque white, which drops any alpha set before the call.
	/// </summary>
	private void DrawLabelWithShadow(Rect rect, String label, GUIStyle style)
	{
		Rect shadowRect = rect;
		shadowRect.x -= 5;
		shadowRect.y += 5;
		GUI.color = new Color(0.1f,0.1f,0.1f,0.5f);
		GUI.Label(shadowRect, label, style);
		GUI.color = Color.white;
		GUI.Label(rect, label, style);
	}
	
	//################ GUI ####################
	
	
	void OnGUI ()
	{
		// Unity calls this several times per frame for layout and input events. Each call redraws
		// everything from the shared state, and a button returns true only in the event that
		// triggered it. The background and bars are drawn first, then the panels in index order,
		// then the popup, the pause button and finally the fader over everything.
		GUI.skin = mySkin;
		
		if (mainMenuOn || pauseMenuOn)
		{
			// Base matrix: translate to the screen centre offset by globalPos (as fractions of the
			// screen), rotate by matrixAngle + offsetAngle, and scale by globalScale. On a 960 by
			// 640 screen with globalPos at zero, the origin lands on pixel (480, 320).
			quat.eulerAngles = new Vector3(0f,0f, matrixAngle+offsetAngle);
			matPixelPos = new Vector3(Mathf.Round(Screen.width * (0.5f+globalPos.x)), Mathf.Round(Screen.height * (0.5f + globalPos.y)), globalPos.z);
			GUI.matrix = Matrix4x4.TRS(matPixelPos, quat, globalScale);
			guiMatrix = GUI.matrix;
			
			///////////// DRAW BACKGROUND /////////
			
			
			if (backgroundImg)
			{	
				SetGuiAlpha(currentBGOpacity*backgroundMaxOpacity);
				// The background is a square as wide as the longer screen side, so it still covers
				// the screen at any rotation. On 960 by 640 with backgroundSizeFactor 0 the rect
				// is (-480,-480,960,960); a factor of 0.1 adds 96 on each side.
				if (Screen.width > Screen.height)
				{
					GUI.DrawTexture(new Rect((-0.5f-backgroundSizeFactor)*Screen.width,(-0.5f-backgroundSizeFactor)*Screen.width,Screen.width*(1+backgroundSizeFactor*2),Screen.width*(1+backgroundSizeFactor*2)), backgroundImg);
				}
				else
				{
					GUI.DrawTexture(new Rect((-0.5f-backgroundSizeFactor)*Screen.height,(-0.5f-backgroundSizeFactor)*Screen.height,Screen.height*(1+backgroundSizeFactor*2),Screen.height*(1+backgroundSizeFactor*2)), backgroundImg);
				}
					
				SetGuiAlpha(1);
			}
			
			///////////// DRAW BARS //////////////
			
			GUI.Box(new Rect(-Screen.width * 1f, -Screen.height*1f, Screen.width * 2, Screen.height * 1f + topBarPos*scaleFactor), GUIContent.none);
			// The top box reaches from one screen height above the centre down to topBarPos, and
			// the bottom box starts at bottomBarPos. With scaleFactor 2 and bars at -75 and 105,
			// the edges sit 150 pixels above and 210 below the centre.
			GUI.Box(new Rect(-Screen.width * 1f, bottomBarPos*scaleFactor, Screen.width * 2, Screen.height * 1f), GUIContent.none);
	
			// Disables every control drawn after this point while the popup is open; the popup
			// block re-enables input for its own buttons.
			if (showPopupWindow)
				GUI.enabled = false;
			
		/////////////// MAIN MENU //////////////////
		
			

			if (guiOpacity[0] > 0)
			{
				// A panel is drawn only while its position lies inside the -1..1 square. A panel
				// parked at x = 1.5 or -1.5 is skipped entirely, not merely made transparent.
				Rect mainMenuRect = new Rect(-1,-1,2,2);
				
				if (mainMenuRect.Contains(matPos[0]))
				{
					SetGuiAlpha(guiOpacity[0]);
					quat.eulerAngles = matAngle[0];
					// Converts the panel's offset to pixels from the already-centred matrix:
					// matPos x = 0.5 on a 960-wide screen moves the panel 480 pixels right. The
					// panel's rotation and scale are then multiplied onto guiMatrix.
					matPixelPos = new Vector3(Mathf.Round(Screen.width * matPos[0].x), Mathf.Round(Screen.height * matPos[0].y), matPos[0].z);
					GUI.matrix = guiMatrix * Matrix4x4.TRS(matPixelPos, quat, Vector3.Scale(matScale[0], globalScale));
					
					GUI.DrawTexture(mainMenuTitleRect, mainMenuTitleImg);
					
					// The Start button is named here and given keyboard focus on each call.
					GUI.SetNextControlName("start");
					if (GUI.Button(mainMenuB1Rect,startButtonName))
					{
						AudioController.inst.PlaySound(1);
						if (skipLevelSelection)
						{
							// Fixed-track path: the title and artist prefs are set directly, and a
							// fixed scene loads without going through the selection panels.
							StartCoroutine(AnimateMenu(0, new Vector3(1f,0,0), 0, 0.5f));
							PlayerPrefs.SetString("TrackTitle", "Vertigo");
							PlayerPrefs.SetString("TrackArtist", "U2");
							
							StartCoroutine(LoadLevelAndCloseMenu("DLC25"));
						}
						else
						{
							// Opens level selection: panel 0 slides left and fades out while panel
							// 3 slides to the centre.
							StartCoroutine(AnimateBars(-101, 101, 0.5f));
							StartCoroutine(AnimateMenu(0, new Vector3(-1.5f,0,0), 0, 0.5f));
							StartCoroutine(AnimateMenu(3, new Vector3(0f,0,0), 1, 0.5f));
						}
					}
					GUI.FocusControl("start");
					
					Color c = Color.white;
					GUI.contentColor = c;
					GUI.backgroundColor = c;
					if (GUI.Button(mainMenuB2Rect,settingsButtonName))
					{
						AudioController.inst.PlaySound(1);
						StartCoroutine(AnimateBars(-80, 101, 0.5f));
						StartCoroutine(AnimateMenu(0, new Vector3(-1.5f,0,0), 0, 0.5f));
						StartCoroutine(AnimateMenu(1, new Vector3(0f,0,0), 1, 0.5f));
					}
					
					if (GUI.Button(mainMenuB3Rect,infoButtonName))
					{
						AudioController.inst.PlaySound(1);
						
						StartCoroutine(AnimateBars(-101, 101, 0.5f));
						StartCoroutine(AnimateMenu(0, new Vector3(-1.5f,0,0), 0, 0.5f));
						StartCoroutine(AnimateMenu(2, new Vector3(0,0,0), 1, 0.5f));
						infoStartTimeOffset = Time.realtimeSinceStartup-2.5f;
					}
					
					// Escape opens the quit popup, whose Yes button calls QuitApplication.
					if (Input.GetKeyDown(KeyCode.Escape) && showPopupWindow == false)
					{
						showPopupWindow = true;
						popupString = "Quit Rhythm Racer?";
						popupMessageYes = "QuitApplication";
					}
					
					Rect newsRect;
					
					if (!orientationIsLandscape)
						newsRect = mainMenuNewsRect;
					else 
						newsRect = mainMenuNewsLRect;
					
					
					// The news box also acts as a button. It is shown only when both the text and
					// the address are set, and it asks for confirmation before opening a link.
					if (newsText != String.Empty && newsURL != String.Empty && GUI.Button(newsRect, newsText, GUI.skin.GetStyle("NewsBox")))
					{
						AudioController.inst.PlaySound(1);
						
						if (newsTextTargetURL != String.Empty)
						{
							showPopupWindow = true;
							popupString = "Open Link in Browser?";
							popupMessageYes = "OpenLink";
						}
					}
					
				}
			}
			
			
			
			
			/////////////// SETTINGS MENU /////////////
					
			
			if (guiOpacity[1] > 0)
			{
				Rect settingsRect = new Rect(-1,-1,2,2);
				
				if (settingsRect.Contains(matPos[1]))
				{
					SetGuiAlpha(guiOpacity[1]);
					quat.eulerAngles = matAngle[1];
					matPixelPos = new Vector3(Mathf.Round(Screen.width * matPos[1].x), Mathf.Round(Screen.height * matPos[1].y), matPos[1].z);
					GUI.matrix = guiMatrix * Matrix4x4.TRS(matPixelPos, quat, Vector3.Scale(matScale[1], globalScale));
					

					Rect titleRect;
					Rect slider1Rect;
					Rect slider2Rect;
					Rect slider3Rect;
					Rect button1Rect;
					Rect button2Rect;
					
					if (!orientationIsLandscape)
					{
						titleRect = settingsTitleRect;
						slider1Rect = settingsSlider1Rect;
						slider2Rect = settingsSlider2Rect;
						slider3Rect = settingsSlider3Rect;
						button1Rect = settingsB1Rect;
						button2Rect = settingsB2Rect;
					}
					else
					{
						titleRect = settingsTitleLRect;
						slider1Rect = settingsSlider1LRect;
						slider2Rect = settingsSlider2LRect;
						slider3Rect = settingsSlider3LRect;
						button1Rect = settingsB1LRect;
						button2Rect = settingsB2LRect;
					}
					
					
					if (settingsTitleImg)
					{
						GUI.DrawTexture(titleRect, settingsTitleImg);
					}
					else
					{
						DrawLabelWithShadow(titleRect, settingsTitle, mySkin.GetStyle("menuTitle"));
					}
					
					
					
					// The sliders write straight into the live levels. Persistence happens through
					// SaveSettings, either on the timer below or when a menu closes.
					musicLevel = GUI.HorizontalSlider(slider1Rect, musicLevel, 0f, 1f, mySkin.GetStyle("musicSlider"), mySkin.GetStyle("musicSliderThumb"));
					soundLevel = GUI.HorizontalSlider(slider2Rect, soundLevel, 0f, 1f, mySkin.GetStyle("musicSlider"), mySkin.GetStyle("soundSliderThumb"));
					sensitivityLevel = GUI.HorizontalSlider(slider3Rect, sensitivityLevel, 0f, 1f, mySkin.GetStyle("tiltSlider"), mySkin.GetStyle("tiltSliderThumb"));
					
					// Portrait uses plain toggles. Landscape uses on/off switches whose 0..1 value
					// is turned back into a bool at the 0.5 mark.
					if (!orientationIsLandscape)
					{
						if (settingsToggle1Label != null)
						{
							toggle1 = GUI.Toggle(settingsToggle1Rect, toggle1, settingsToggle1Label);
						}
						if (settingsToggle2Label != null)
						{
							toggle2 = GUI.Toggle(settingsToggle2Rect, toggle2, settingsToggle2Label);
						}
					}
					else
					{
						if (settingsToggle1Label != null)
						{
							toggle1Val = BlackishGUI.OnOffSwitchWithLabel(settingsToggle1LRect, toggle1Val, settingsToggle1Label, mySkin.GetStyle("onOffSlider"), mySkin.GetStyle("onOffSliderThumb"), mySkin.GetStyle("SliderLabel"), scaleFactor); 
							if (toggle1Val > 0.5f)
							{
								toggle1 = true;
							}
							else toggle1 = false;
						}
						if (settingsToggle2Label != null)
						{
							toggle2Val = BlackishGUI.OnOffSwitchWithLabel(settingsToggle2LRect, toggle2Val, settingsToggle2Label, mySkin.GetStyle("onOffSlider"), mySkin.GetStyle("onOffSliderThumb"), mySkin.GetStyle("SliderLabel"), scaleFactor); 
							if (toggle2Val > 0.5f)
							{
								toggle2 = true;
							}
							else toggle2 = false;
						}
					}

					
					// Saves at most every 0.3 seconds while the panel is drawn, so slider changes
					// take effect without leaving the panel.
					if (Time.realtimeSinceStartup - checkSettingsAtThisInterval > lastTimeSettingsWereChecked)
					{
						SaveSettings();
					}
					
					// The same panel doubles as the pause menu. With pauseMenuOn set it offers
					// Quit, behind a confirmation popup, and Resume in place of Back.
					if (pauseMenuOn)
					{
						if (GUI.Button(button1Rect, "Quit"))
						{
							AudioController.inst.PlaySound(1);
							showPopupWindow = true;
							popupString = "Do you really want to quit?";
							popupMessageYes = "QuitToMainMenu";
						}
						if (GUI.Button(button2Rect, "Resume"))
						{
							AudioController.inst.PlaySound(1);
							// Resume slides the settings panel out, and CloseMenu unfreezes time
							// and clears the menu flags after one second.
							StartCoroutine(AnimateMenu(1, new Vector3(1.5f,0,0), 0, 0.5f));
							StartCoroutine(CloseMenu());
						}
					}
					else
					{
						if (GUI.Button(button1Rect,"Back") || Input.GetKeyDown(KeyCode.Escape))
						{
							AudioController.inst.PlaySound(1);
							StartCoroutine(AnimateBars(-75, 105, 0.5f));
							StartCoroutine(AnimateMenu(0, new Vector3(0,0,0), 1, 0.5f));
							StartCoroutine(AnimateMenu(1, new Vector3(1.5f,0,0), 0, 0.5f));
						}
					}
				}	
			}
			
			
			
			
			/////////////// INFORMATION MENU //////////////
			
			
			
			
			Rect infoMenuRect = new Rect(-1,-1,2,2);
			
			// Swipe input is enabled only while the panel is on screen; the else branch below
			// turns it off again.
			if (guiOpacity[2] > 0 && infoMenuRect.Contains(matPos[2]))
			{
				infoSwipeControl.controlEnabled = true;
				SetGuiAlpha(guiOpacity[2]);
				quat.eulerAngles = matAngle[2];
				matPixelPos = new Vector3(Mathf.Round(Screen.width * matPos[2].x), Mathf.Round(Screen.height * matPos[2].y), matPos[2].z);
				GUI.matrix = guiMatrix * Matrix4x4.TRS(matPixelPos, quat, Vector3.Scale(matScale[2], globalScale));
				
				Rect titleRect;
				Rect button1Rect;
				Rect button2Rect;
				
				if (!orientationIsLandscape)
				{
					titleRect = infoTitleRect;
					button1Rect = infoB1Rect;
					button2Rect = infoB2Rect;
				}
				else
				{
					titleRect = infoTitleLRect;
					button1Rect = infoB1LRect;
					button2Rect = infoB2LRect;
				}
				
				infoSwipeControl.matrix = GUI.matrix;
				
				if (infoScrollsInsteadOfSwipe)
				{
					// Each second of real time advances the cycle by 0.2, and the cycle wraps
					// after maxValue + 1.5. Rounding and subtracting 1 gives a page index from -1
					// upward, which is then clamped to a valid page. With three pages the cycle is
					// 3.5 units long, so one full pass takes 17.5 seconds.
					infoSwipeControl.currentValue = -1 + (int)(Mathf.Round (Mathf.Repeat((Time.realtimeSinceStartup-infoStartTimeOffset) * 0.2f, infoSwipeControl.maxValue+1.5f)));	//Bonus Value
				
					infoSwipeControl.currentValue = Mathf.Clamp (infoSwipeControl.currentValue, 0, infoSwipeControl.maxValue);
					
					// Once the smoothed value overshoots the last page, the clock is moved to 0.9
					// seconds in, which restarts the cycle at the first page.
					if (infoSwipeControl.smoothValue > infoSwipeControl.maxValue + 0.99f)
					{
						infoStartTimeOffset = Time.realtimeSinceStartup - 0.9f;
					}
					
					if (infoSwipeControl.currentValue >= 0 && infoSwipeControl.smoothValue <= infoSwipeControl.maxValue + 0.9f)
					{
						// swipeFraction is how far the smoothed value has moved past the current
						// page. It drives both the vertical slide and the crossfade with the
						// neighbouring pages.
						float swipeFraction = (infoSwipeControl.smoothValue - infoSwipeControl.currentValue);
						
						float imgPos = infoRect.y- swipeFraction * infoRect.height;
						
						//Background
						
						if (infoSwipeControl.currentValue >= 0 && infoSwipeControl.currentValue < infoImg.Length && infoImg[infoSwipeControl.currentValue])
						{
							SetGuiAlpha(1-Mathf.Abs(swipeFraction));
							if (infoImg[infoSwipeControl.currentValue])
							{
								GUI.DrawTexture(new Rect(infoRect.x,imgPos,infoRect.width, infoRect.height), infoImg[infoSwipeControl.currentValue]);
							}
							// Version label drawn over each page, built from the first three
							// characters of version: "100" reads "(V1.0.0)".
							GUI.Label(new Rect(infoRect.x,imgPos+2,infoRect.width, infoRect.height), "         (V"+version[0]+"."+version[1]+"."+version[2]+")", mySkin.GetStyle("Version"));
							
						}
						
						//Left image (Previous)
						
						SetGuiAlpha(-swipeFraction);
						
						// The previous page is drawn only while swipeFraction is negative, and the
						// next page only while it is positive, each with alpha equal to the size
						// of the fraction.
						if ((infoSwipeControl.currentValue-1) >= 0 && infoSwipeControl.currentValue-1 < infoImg.Length && infoImg[infoSwipeControl.currentValue-1])
						{
							if (GUI.color.a > 0 && infoSwipeControl.currentValue-1 >= 0 && infoSwipeControl.currentValue-1 < infoImg.Length)
							{
								if (infoImg[infoSwipeControl.currentValue-1])
								{
									GUI.DrawTexture(new Rect(infoRect.x,imgPos - infoRect.height ,infoRect.width, infoRect.height), infoImg[infoSwipeControl.currentValue-1]);
								}
								GUI.Label(new Rect(infoRect.x,imgPos+2-infoRect.height,infoRect.width, infoRect.height) , "         (V"+version[0]+"."+version[1]+"."+version[2]+")", mySkin.GetStyle("Version"));
							}
						}
						
						//Right image (Next)
						
						SetGuiAlpha(swipeFraction);
						
						if ((infoSwipeControl.currentValue+1) >= 0 && (infoSwipeControl.currentValue+1) < infoImg.Length && infoImg[infoSwipeControl.currentValue+1])
						{
							if (GUI.color.a > 0 && infoSwipeControl.currentValue+1 < infoImg.Length && infoSwipeControl.currentValue+1 >= 0)
							{
								if (infoImg[infoSwipeControl.currentValue+1])
								{
									GUI.DrawTexture(new Rect(infoRect.x,imgPos + infoRect.height ,infoRect.width, infoRect.height), infoImg[infoSwipeControl.currentValue+1]);
								}
								GUI.Label(new Rect(infoRect.x,imgPos+2+infoRect.height,infoRect.width, infoRect.height) , "         (V"+version[0]+"."+version[1]+"."+version[2]+")", mySkin.GetStyle("Version"));
							}
						}
						SetGuiAlpha(1);
					
					}
					
				}
				else
				{
					// Swipe mode: pages slide horizontally, the page shown is smoothValue rounded,
					// and the dots mark that page.
					BlackishGUI.Dots(new Vector2(0f, dotsHeight*scaleFactor), infoImg.Length, (int)(Mathf.Round(infoSwipeControl.smoothValue)),scaleFactor);
					
					
					float swipeFraction = (infoSwipeControl.smoothValue - Mathf.Round(infoSwipeControl.smoothValue));
					
					float imgPos = infoRect.x - swipeFraction * infoRect.width;
					
					//Background
					
					if (Mathf.Round(infoSwipeControl.smoothValue) >= 0 && Mathf.Round(infoSwipeControl.smoothValue) < infoImg.Length)
					{
						SetGuiAlpha(1-Mathf.Abs(swipeFraction));
						if (infoImg[((int)(Mathf.Round(infoSwipeControl.smoothValue)))])
						{
							GUI.DrawTexture(new Rect(imgPos,infoRect.y,infoRect.width, infoRect.height), infoImg[((int)(Mathf.Round(infoSwipeControl.smoothValue)))]);
						}
						GUI.Label(new Rect(imgPos,infoRect.y+2,infoRect.width, infoRect.height), "         (V"+version[0]+"."+version[1]+"."+version[2]+")", mySkin.GetStyle("Version"));
							
					}
									
					//Left image (Previous)			
										
					SetGuiAlpha(-swipeFraction);
					
					
					if (GUI.color.a > 0 && (int)(Mathf.Round(infoSwipeControl.smoothValue))-1 >= 0 && ((int)(Mathf.Round(infoSwipeControl.smoothValue))-1 < infoImg.Length))
					{
						if (infoImg[(int)(Mathf.Round(infoSwipeControl.smoothValue))-1])
						{
							GUI.DrawTexture(new Rect(imgPos - infoRect.width, infoRect.y, infoRect.width, infoRect.height), infoImg[(int)(Mathf.Round(infoSwipeControl.smoothValue))-1]);
						}
						GUI.Label(new Rect(imgPos-infoRect.width,infoRect.y+2, infoRect.width, infoRect.height), "         (V"+version[0]+"."+version[1]+"."+version[2]+")", mySkin.GetStyle("Version"));
					
					}
						
					//Right image (Next)
					
					SetGuiAlpha(swipeFraction);

					if (GUI.color.a > 0 && (Mathf.Round(infoSwipeControl.smoothValue))+1 < infoImg.Length && ((Mathf.Round(infoSwipeControl.smoothValue))+1 >= 0))
					{
						if (infoImg[(int)(Mathf.Round(infoSwipeControl.smoothValue))+1])
						{
							GUI.DrawTexture(new Rect(imgPos + infoRect.width, infoRect.y, infoRect.width, infoRect.height), infoImg[(int)(Mathf.Round(infoSwipeControl.smoothValue))+1]);
						}
						GUI.Label(new Rect(imgPos+infoRect.width,infoRect.y+2, infoRect.width, infoRect.height), "         (V"+version[0]+"."+version[1]+"."+version[2]+")", mySkin.GetStyle("Version"));
					
					}
					SetGuiAlpha(1);
					
				}
				
				
				if (infoTitleImg)
				{
					GUI.DrawTexture(titleRect, infoTitleImg);
				}
				else
				{
					DrawLabelWithShadow(titleRect, infoTitle, mySkin.GetStyle("menuTitle"));
				}

				GUI.DrawTexture(bracketLeftRect, bracketImg);
				GUI.DrawTexture(bracketRightRect, bracketImg);

				GUI.SetNextControlName("back");
				
				if (GUI.Button(button1Rect,"Back") || Input.GetKeyDown(KeyCode.Escape))
				{
					AudioController.inst.PlaySound(1);
					
					StartCoroutine(AnimateBars(-75, 105, 0.5f));
					StartCoroutine(AnimateMenu(0, new Vector3(0,0,0), 1, 0.5f));
					StartCoroutine(AnimateMenu(2, new Vector3(1.5f,0,0), 0, 0.5f));
				}
				if (GUI.Button(button2Rect,creditsButtonName))
				{
					AudioController.inst.PlaySound(1);
					
					// Credits opens panel 6 from the instructions panel, so its Back button
					// returns to the instructions (panel 2), not to the main menu.
					StartCoroutine(AnimateBars(-101, 101, 0.5f));
					StartCoroutine(AnimateMenu(2, new Vector3(-1.5f,0,0), 0, 0.5f));
					StartCoroutine(AnimateMenu(6, new Vector3(0f,0,0), 1, 0.5f));
					
					creditsStartTimeOffset = Time.realtimeSinceStartup;
				}
			}
			else
			{
				if (infoSwipeControl.controlEnabled)
				{
					infoSwipeControl.controlEnabled = false;
				}
			}
				
			
			
			
			/////////////// LEVEL SELECTION MENU /////////////
			Rect levelSelectionMenuRect = new Rect(-1,-1,2,2);
			
			if (guiOpacity[3] > 0 && levelSelectionMenuRect.Contains(matPos[3]))
			{
				levelSelectionSwipeControl.controlEnabled = true;
				SetGuiAlpha(guiOpacity[3]);
				quat.eulerAngles = matAngle[3];
				matPixelPos = new Vector3(Mathf.Round(Screen.width * matPos[3].x), Mathf.Round(Screen.height * matPos[3].y), matPos[3].z);
				GUI.matrix = guiMatrix * Matrix4x4.TRS(matPixelPos, quat, Vector3.Scale(matScale[3], globalScale));
				
				Rect titleRect;
				Rect button1Rect;
				Rect button2Rect;
				
				if (!orientationIsLandscape)
				{
					titleRect = levelSelectionTitleRect;
					button1Rect = levelSelectionB1Rect;
					button2Rect = levelSelectionB2Rect;
				}
				else
				{
					titleRect = levelSelectionTitleLRect;
					button1Rect = levelSelectionB1LRect;
					button2Rect = levelSelectionB2LRect;
				}
				
				if (levelSelectionTitleImg)
				{
					GUI.DrawTexture(titleRect, levelSelectionTitleImg);
				}
				else
				{
					DrawLabelWithShadow(titleRect, levelSelectionTitle, mySkin.GetStyle("menuTitle"));
				}
				
				GUI.DrawTexture(bracketLeftRect, bracketImg);
				GUI.DrawTexture(bracketRightRect, bracketImg);
				
				levelSelectionSwipeControl.matrix = GUI.matrix;
				// The selection is the swipe value rounded to the nearest item. swipeFraction below is
				// the remaining fraction in -0.5..0.5, which drives the slide offset and the
				// crossfade.
				selectedLevel = (int)(Mathf.Round(levelSelectionSwipeControl.smoothValue));	
				
				BlackishGUI.Dots(new Vector2(0f, dotsHeight*scaleFactor), levelStatus, selectedLevel,scaleFactor);
				
				float swipeFraction = (levelSelectionSwipeControl.smoothValue - Mathf.Round(levelSelectionSwipeControl.smoothValue));
				
				// With smoothValue 2.3, level 2 is selected with a fraction of 0.3, and the card
				// shifts 0.3 of its width to the left. Level 2 is drawn at alpha 0.7 and level 3
				// at 0.3, while level 1 would get a negative alpha and is skipped.
				float imgPos = levelSelectionImgRect.x - swipeFraction * levelSelectionImgRect.width;
				
				//Background
				
				if (selectedLevel >= 0 && selectedLevel < levelImg.Length)
				{
					SetGuiAlpha(1-Mathf.Abs(swipeFraction));
					if (levelImg[selectedLevel])
					{
						GUI.DrawTexture(new Rect(imgPos,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImg[selectedLevel]);
					}
					// Overlay State

					if (levelImgOverlayLocked && levelStatus[selectedLevel] == -1)
					{
						GUI.DrawTexture(new Rect(imgPos,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImgOverlayLocked);
					}
					else
					{
						if (levelImgOverlayComplete && levelStatus[selectedLevel] == 1)
						{
							GUI.DrawTexture(new Rect(imgPos,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImgOverlayComplete);
						}
					}
				}
				
				//Left image (Previous)
				
				SetGuiAlpha(-swipeFraction);
				
				if (GUI.color.a > 0 && selectedLevel-1 >= 0 && selectedLevel-1 < levelImg.Length)
				{
					if (levelImg[selectedLevel -1])
					{
						GUI.DrawTexture(new Rect(imgPos - levelSelectionImgRect.width ,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImg[selectedLevel -1]);
					}
				
					// Overlay State

					if (levelImgOverlayLocked && levelStatus[selectedLevel-1] == -1)
					{
						GUI.DrawTexture(new Rect(imgPos - levelSelectionImgRect.width ,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImgOverlayLocked);
					}
					else
					{
						if (levelImgOverlayComplete && levelStatus[selectedLevel-1] == 1)
						{
							GUI.DrawTexture(new Rect(imgPos - levelSelectionImgRect.width ,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImgOverlayComplete);
						}
					}
				}
				
				//Right image (Next)
				
				SetGuiAlpha(swipeFraction);
				
				if (GUI.color.a > 0 && selectedLevel+1 < levelImg.Length && selectedLevel+1 >= 0)
				{
					if (levelImg[selectedLevel +1])
					{
						GUI.DrawTexture(new Rect(imgPos + levelSelectionImgRect.width ,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImg[selectedLevel +1]);
					}
				
					// Overlay State

					if (levelImgOverlayLocked && levelStatus[selectedLevel+1] == -1)
					{
						GUI.DrawTexture(new Rect(imgPos + levelSelectionImgRect.width ,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImgOverlayLocked);
					}
					else
					{
						if (levelImgOverlayComplete && levelStatus[selectedLevel+1] == 1)
						{
							GUI.DrawTexture(new Rect(imgPos + levelSelectionImgRect.width ,levelSelectionImgRect.y,levelSelectionImgRect.width, levelSelectionImgRect.height), levelImgOverlayComplete);
						}
					}
				}
									
				// GUI STUFF
				SetGuiAlpha(1);
				
				if (GUI.Button(button1Rect,"Back") || Input.GetKeyDown(KeyCode.Escape))
				{
					AudioController.inst.PlaySound(1);
					StartCoroutine(AnimateBars(-75, 105, 0.5f));
					StartCoroutine(AnimateMenu(0, new Vector3(0,0,0), 1, 0.5f));
					StartCoroutine(AnimateMenu(3, new Vector3(1.5f,0,0), 0, 0.5f));
				}
				
				// A locked level disables controls for the rest of this panel; GUI.enabled is set
				// back to true at the end of the panel.
				if (levelStatus[selectedLevel] == -1)
				{
					GUI.enabled = false;
					GUI.Button(button2Rect, "Locked");
				}
				else
				{
					// Next reads one high score per difficulty for the chosen scene, keyed like
					// "HighScoreTrackA-Easy" for scene "A". It then stores the track's ID, title
					// and artist prefs and moves on to the difficulty panel.
					if (GUI.Button(button2Rect, "Next") || buttonWasClicked)
					{
						buttonWasClicked = false;
						AudioController.inst.PlaySound(1);
						string highScoreKey;
						for (int n=0; n<difficultyIdentifiers.Length; n++)
						{
							highScoreKey = "HighScoreTrack" + levelSceneNames[selectedLevel] + "-" + difficultyIdentifiers[n];
							highScores[n] = PlayerPrefs.GetInt(highScoreKey);
						}
						PlayerPrefs.SetString("TrackID", levelSceneNames[selectedLevel]);
						PlayerPrefs.SetString("TrackTitle", levelSongNames[selectedLevel]);
						PlayerPrefs.SetString("TrackArtist", levelArtistNames[selectedLevel]);
						StartCoroutine(AnimateMenu(3, new Vector3(-1.5f,0,0), 0, 0.5f));
						StartCoroutine(AnimateMenu(4, new Vector3(0f,0,0), 1, 0.5f));
					}
				}
				
				GUI.enabled = true;
			}
			else
			{
				if (levelSelectionSwipeControl.controlEnabled)
				{
					levelSelectionSwipeControl.controlEnabled = false;
				}
			}
			
			/////////////// DIFFICULTY SELECTION MENU /////////////
			Rect difficultyMenuRect = new Rect(-1,-1,2,2);
			
			if (guiOpacity[4] > 0 && difficultyMenuRect.Contains(matPos[4]))
			{
				difficultySelectionSwipeControl.controlEnabled = true;
				SetGuiAlpha(guiOpacity[4]);
				quat.eulerAngles = matAngle[4];
				matPixelPos = new Vector3(Mathf.Round(Screen.width * matPos[4].x), Mathf.Round(Screen.height * matPos[4].y), matPos[4].z);
				GUI.matrix = guiMatrix * Matrix4x4.TRS(matPixelPos, quat, Vector3.Scale(matScale[4], globalScale));
				
				Rect titleRect;
				Rect button1Rect;
				Rect button2Rect;
				
				if (!orientationIsLandscape)
				{
					titleRect = difficultySelectionTitleRect;
					button1Rect = difficultySelectionB1Rect;
					button2Rect = difficultySelectionB2Rect;
				}
				else
				{
					titleRect = difficultySelectionTitleLRect;
					button1Rect = difficultySelectionB1LRect;
					button2Rect = difficultySelectionB2LRect;
				}
				
				if (difficultySelectionTitleImg)
				{
					GUI.DrawTexture(titleRect, difficultySelectionTitleImg);
				}
				else
				{
					DrawLabelWithShadow(titleRect, difficultySelectionTitle, mySkin.GetStyle("menuTitle"));
				}
				
				GUI.DrawTexture(bracketLeftRect, bracketImg);
				GUI.DrawTexture(bracketRightRect, bracketImg);
				
				difficultySelectionSwipeControl.matrix = GUI.matrix;
				selectedDifficulty = (int)(Mathf.Round(difficultySelectionSwipeControl.smoothValue));	
				
				BlackishGUI.Dots(new Vector2(0f, dotsHeight*scaleFactor), difficultyStatus, selectedDifficulty,scaleFactor);
				
				float swipeFraction = (difficultySelectionSwipeControl.smoothValue - Mathf.Round(difficultySelectionSwipeControl.smoothValue));
				
				float imgPos = difficultySelectionImgRect.x - swipeFraction * difficultySelectionImgRect.width;
				
				//Background
				
				if (selectedDifficulty >= 0 && selectedDifficulty < difficultyImg.Length)
				{
					SetGuiAlpha(1-Mathf.Abs(swipeFraction));
					if (difficultyImg[selectedDifficulty])
					{
						GUI.DrawTexture(new Rect(imgPos,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImg[selectedDifficulty]);
					}
					
					
					// Overlay State

					if (difficultyImgOverlayLocked && difficultyStatus[selectedDifficulty] == -1)
					{
						GUI.DrawTexture(new Rect(imgPos,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImgOverlayLocked);
					}
					else
					{
						if (difficultyImgOverlayComplete && difficultyStatus[selectedDifficulty] == 1)
						{
							GUI.DrawTexture(new Rect(imgPos,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImgOverlayComplete);
						}
					}
					
					// Each difficulty card shows its high score at the card's slide position,
					// taken from highScores as filled when the level was chosen.
					GUI.Label(new Rect(imgPos,difficultySelectionHighScoreRect.y,difficultySelectionHighScoreRect.width, difficultySelectionHighScoreRect.height),"\n\nHighScore: "+highScores[selectedDifficulty]);
				}
				
				//Left image (Previous)
				
				SetGuiAlpha(-swipeFraction);
				
				if (GUI.color.a > 0 && selectedDifficulty-1 >= 0 && selectedDifficulty-1 < difficultyImg.Length)
				{
					if (difficultyImg[selectedDifficulty -1])
					{
						GUI.DrawTexture(new Rect(imgPos - difficultySelectionImgRect.width ,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImg[selectedDifficulty -1]);
					}
					
					// Overlay State

					if (difficultyImgOverlayLocked && difficultyStatus[selectedDifficulty-1] == -1)
					{
						GUI.DrawTexture(new Rect(imgPos - difficultySelectionImgRect.width ,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImgOverlayLocked);
					}
					else
					{
						if (difficultyImgOverlayComplete && difficultyStatus[selectedDifficulty-1] == 1)
						{
							GUI.DrawTexture(new Rect(imgPos - difficultySelectionImgRect.width ,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImgOverlayComplete);
						}
					}
					
					GUI.Label(new Rect(imgPos - difficultySelectionImgRect.width,difficultySelectionHighScoreRect.y,difficultySelectionHighScoreRect.width, difficultySelectionHighScoreRect.height),"\n\nHighScore: "+highScores[selectedDifficulty-1]);
				}
				
				//Right image (Next)
				
				SetGuiAlpha(swipeFraction);
				
				if (GUI.color.a > 0 && selectedDifficulty+1 < difficultyImg.Length && selectedDifficulty+1 >= 0)
				{
					if (difficultyImg[selectedDifficulty +1])
					{
						GUI.DrawTexture(new Rect(imgPos + difficultySelectionImgRect.width ,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImg[selectedDifficulty +1]);
					}
					
					// Overlay State

					if (difficultyImgOverlayLocked && difficultyStatus[selectedDifficulty+1] == -1)
					{
						GUI.DrawTexture(new Rect(imgPos + difficultySelectionImgRect.width ,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImgOverlayLocked);
					}
					else
					{
						if (difficultyImgOverlayComplete && difficultyStatus[selectedDifficulty+1] == 1)
						{
							GUI.DrawTexture(new Rect(imgPos + difficultySelectionImgRect.width ,difficultySelectionImgRect.y,difficultySelectionImgRect.width, difficultySelectionImgRect.height), difficultyImgOverlayComplete);
						}
					}
					
					GUI.Label(new Rect(imgPos + difficultySelectionImgRect.width,difficultySelectionHighScoreRect.y,difficultySelectionHighScoreRect.width, difficultySelectionHighScoreRect.height),"\n\nHighScore: "+highScores[selectedDifficulty+1]);
				}
				
				// GUI STUFF
				SetGuiAlpha(1);
				
				if (GUI.Button(button1Rect,"Back") || Input.GetKeyDown(KeyCode.Escape))
				{
					AudioController.inst.PlaySound(1);
					StartCoroutine(AnimateMenu(3, new Vector3(0,0,0), 1, 0.5f));
					StartCoroutine(AnimateMenu(4, new Vector3(1.5f,0,0), 0, 0.5f));
				}
				
				// A locked difficulty shows a disabled "Locked" button in place of Next.
				if (difficultyStatus[selectedDifficulty] == -1)
				{
					GUI.enabled = false;
					GUI.Button(button2Rect, "Locked");
				}
				else
				{
					if (GUI.Button(button2Rect, "Next") || buttonWasClicked)
					{
						buttonWasClicked = false;
						AudioController.inst.PlaySound(1);
						// Stores the difficulty name as the Level Difficulty pref, then slides to
						// control selection.
						PlayerPrefs.SetString("Level Difficulty", difficultyIdentifiers[selectedDifficulty]);
						StartCoroutine(AnimateMenu(4, new Vector3(-1.5f,0,0), 0, 0.5f));
						StartCoroutine(AnimateMenu(5, new Vector3(0f,0,0), 1, 0.5f));
					}
				}

				GUI.enabled = true;

			}
			else
			{
				if (difficultySelectionSwipeControl.controlEnabled)
				{
					difficultySelectionSwipeControl.controlEnabled = false;
				}
			}
			
			/////////////// CONTROL SELECTION MENU /////////////
			Rect controlTypeMenuRect = new Rect(-1,-1,2,2);
			
			if (guiOpacity[5] > 0 && controlTypeMenuRect.Contains(matPos[5]))
			{
				controlTypeSelectionSwipeControl.controlEnabled = true;
				SetGuiAlpha(guiOpacity[5]);
				quat.eulerAngles = matAngle[5];
				matPixelPos = new Vector3(Mathf.Round(Screen.width * matPos[5].x), Mathf.Round(Screen.height * matPos[5].y), matPos[5].z);
				GUI.matrix = guiMatrix * Matrix4x4.TRS(matPixelPos, quat, Vector3.Scale(matScale[5], globalScale));
				
				Rect titleRect;
				Rect button1Rect;
				Rect button2Rect;
				
				if (!orientationIsLandscape)
				{
					titleRect = controlTypeSelectionTitleRect;
					button1Rect = controlTypeSelectionB1Rect;
					button2Rect = controlTypeSelectionB2Rect;
				}
				else
				{
					titleRect = controlTypeSelectionTitleLRect;
					button1Rect = controlTypeSelectionB1LRect;
					button2Rect = controlTypeSelectionB2LRect;
				}
				
				if (controlTypeSelectionTitleImg)
				{
					GUI.DrawTexture(titleRect, controlTypeSelectionTitleImg);
				}
				else
				{
					DrawLabelWithShadow(titleRect, controlTypeSelectionTitle, mySkin.GetStyle("menuTitle"));
				}
				
				GUI.DrawTexture(bracketLeftRect, bracketImg);
				GUI.DrawTexture(bracketRightRect, bracketImg);
				
				controlTypeSelectionSwipeControl.matrix = GUI.matrix;
				selectedControlType = (int)(Mathf.Round(controlTypeSelectionSwipeControl.smoothValue));	
				
				BlackishGUI.Dots(new Vector2(0f, dotsHeight*scaleFactor), controlTypeStatus, selectedControlType, scaleFactor);
				
				float swipeFraction = (controlTypeSelectionSwipeControl.smoothValue - Mathf.Round(controlTypeSelectionSwipeControl.smoothValue));
				
				float imgPos = controlTypeSelectionImgRect.x - swipeFraction * controlTypeSelectionImgRect.width;
				
				//Background
				
				if (selectedControlType >= 0 && selectedControlType < controlTypeImg.Length)
				{
					SetGuiAlpha(1-Mathf.Abs(swipeFraction));
					if (controlTypeImg[selectedControlType])
					{
						GUI.DrawTexture(new Rect(imgPos,controlTypeSelectionImgRect.y,controlTypeSelectionImgRect.width, controlTypeSelectionImgRect.height), controlTypeImg[selectedControlType]);
					}
				}
				
				//Left image (Previous)
				
				SetGuiAlpha(-swipeFraction);
				
				if (GUI.color.a > 0 && selectedControlType-1 >= 0 && selectedControlType-1 < controlTypeImg.Length)
				{
					if (controlTypeImg[selectedControlType -1])
					{
						GUI.DrawTexture(new Rect(imgPos - controlTypeSelectionImgRect.width ,controlTypeSelectionImgRect.y,controlTypeSelectionImgRect.width, controlTypeSelectionImgRect.height), controlTypeImg[selectedControlType -1]);
					}
				}
				
				//Right image (Next)
				
				SetGuiAlpha(swipeFraction);
				
				if (GUI.color.a > 0 && selectedControlType+1 < controlTypeImg.Length && selectedControlType+1 >= 0)
				{
					if (controlTypeImg[selectedControlType +1])
					{
						GUI.DrawTexture(new Rect(imgPos + controlTypeSelectionImgRect.width ,controlTypeSelectionImgRect.y,controlTypeSelectionImgRect.width, controlTypeSelectionImgRect.height), controlTypeImg[selectedControlType +1]);
					}
				}
				
				// GUI STUFF
				SetGuiAlpha(1);
				
				if (GUI.Button(button1Rect,"Back") || Input.GetKeyDown(KeyCode.Escape))
				{
					AudioController.inst.PlaySound(1);
					StartCoroutine(AnimateMenu(4, new Vector3(0,0,0), 1, 0.5f));
					StartCoroutine(AnimateMenu(5, new Vector3(1.5f,0,0), 0, 0.5f));
				}
				
				// Play stores the steering type, posts the play record and loads the chosen
				// level's scene. This panel has no locked state.
				if (GUI.Button(button2Rect, "Play") || buttonWasClicked)
				{
					buttonWasClicked = false;
					AudioController.inst.PlaySound(1);
					PlayerPrefs.SetString("Steering Type", controlTypeIdentifiers[selectedControlType]);
					StartCoroutine(AnimateMenu(5, new Vector3(-1.5f,0,0), 0, 0.5f));
					StartCoroutine(AddLevelImpression());
					StartCoroutine(LoadLevelAndCloseMenu(levelSceneNames[selectedLevel]));
				}
				
				GUI.enabled = true;
			}
			else
			{
				if (controlTypeSelectionSwipeControl.controlEnabled)
				{
					controlTypeSelectionSwipeControl.controlEnabled = false;
				}
			}
			
			/////////////// CREDITS MENU ////////////
			Rect creditsMenuRect = new Rect(-1,-1,2,2);
			
			if (guiOpacity[6] > 0 && creditsMenuRect.Contains(matPos[6]))
			{
				creditsSwipeControl.controlEnabled = true;
				SetGuiAlpha(guiOpacity[6]);
				quat.eulerAngles = matAngle[6];
				matPixelPos = new Vector3(Mathf.Round(Screen.width * matPos[6].x), Mathf.Round(Screen.height * matPos[6].y), matPos[6].z);
				GUI.matrix = guiMatrix * Matrix4x4.TRS(matPixelPos, quat, Vector3.Scale(matScale[6], globalScale));
				
				Rect titleRect;
				Rect button1Rect;
				
				if (!orientationIsLandscape)
				{
					titleRect = creditsTitleRect;
					button1Rect = creditsB1Rect;
				}
				else
				{
					titleRect = creditsTitleLRect;
					button1Rect = creditsB1LRect;
				}
				
				creditsSwipeControl.matrix = GUI.matrix;
				
				if (useFontForCredits)
				{
					// The scroll distance grows with the real time elapsed since the Credits
					// button was pressed.
					creditsOffset = (Time.realtimeSinceStartup - creditsStartTimeOffset) * creditsSpeed;
					
					for (int n=0; n<creditsText.Length; n++)
					{
						float localOffset = creditsRect.height+(n*creditsVerticalSpacing - Mathf.Repeat( creditsOffset, creditsText.Length*creditsVerticalSpacing + creditsRect.height));
					
						float textAlpha = Mathf.Sin(localOffset/(creditsRect.height+creditsVerticalSpacing)*180 * Mathf.Deg2Rad);
						if (textAlpha > 0)
						{
							GUIStyle myStyle;
						

							// The first line uses the title style and gets a dark shadow one point
							// left and down. All other lines use the label style.
							if (n==0) 
							{
								myStyle = mySkin.GetStyle("creditsTitle");
								GUI.color = new Color(0.1f,0.1f,0.1f,textAlpha);
								GUI.Label(new Rect(creditsRect.x-1,creditsRect.y+localOffset-creditsVerticalSpacing+1,creditsRect.width,creditsVerticalSpacing), creditsText[n], myStyle);
							}
							else
							{
								myStyle = mySkin.GetStyle("creditsLabel");
							}
					
							string displayStr;
					
							// A leading '!' marks a red line with a shadow, and the marker itself
							// is dropped from the displayed text.
							if (creditsText[n][0] == '!')
							{
								displayStr = creditsText[n].Substring(1);
								
								GUI.color = new Color(0.1f,0.1f,0.1f,textAlpha);
								GUI.Label(new Rect(creditsRect.x-1,creditsRect.y+localOffset-creditsVerticalSpacing+1,creditsRect.width,creditsVerticalSpacing), displayStr, myStyle);
								GUI.color = new Color(1,0,0,textAlpha);
							}
							else
							{
								displayStr = creditsText[n];
								GUI.color = new Color(1,1,1,textAlpha);
							}
						
							GUI.Label(new Rect(creditsRect.x,creditsRect.y+localOffset-creditsVerticalSpacing,creditsRect.width,creditsVerticalSpacing), displayStr, myStyle);
							GUI.color = new Color(1,1,1,1);
						}
					}
				}
				else
				{
					if (creditsScrollsInsteadOfSwipe)
					{
						// Image credits advance on the same 0.2-per-second timer as the
						// instruction pages and restart after the last image.
						creditsSwipeControl.currentValue = -1+(int)(Mathf.Round (Mathf.Repeat((Time.realtimeSinceStartup-creditsStartTimeOffset) * 0.2f, creditsSwipeControl.maxValue+1.5f)));	//Bonus Value
					
						creditsSwipeControl.currentValue = Mathf.Clamp (creditsSwipeControl.currentValue, 0, creditsSwipeControl.maxValue);
						
						if (creditsSwipeControl.smoothValue > creditsSwipeControl.maxValue + 0.99f)
						{
							creditsStartTimeOffset = Time.realtimeSinceStartup - 0.9f;
						}
						
						if (creditsSwipeControl.currentValue >= 0 && creditsSwipeControl.smoothValue <= creditsSwipeControl.maxValue + 0.9f)
						{
							float swipeFraction = (creditsSwipeControl.smoothValue - creditsSwipeControl.currentValue);
							
							float imgPos = creditsRect.y- swipeFraction * creditsRect.height;
							
							//Background
							
							if (creditsSwipeControl.currentValue >= 0 && creditsSwipeControl.currentValue < creditsImg.Length && creditsImg[creditsSwipeControl.currentValue])
							{
								SetGuiAlpha(1-Mathf.Abs(swipeFraction));
								if (creditsImg[creditsSwipeControl.currentValue])
								{
									GUI.DrawTexture(new Rect(creditsRect.x,imgPos,creditsRect.width, creditsRect.height), creditsImg[creditsSwipeControl.currentValue]);
								}
							}
							
							//Left image (Previous)
							
							SetGuiAlpha(-swipeFraction);
							
							if ((creditsSwipeControl.currentValue-1) >= 0 && creditsSwipeControl.currentValue-1 < creditsImg.Length && creditsImg[creditsSwipeControl.currentValue-1])
							{
								if (GUI.color.a > 0 && creditsSwipeControl.currentValue-1 >= 0 && creditsSwipeControl.currentValue-1 < creditsImg.Length && creditsImg[creditsSwipeControl.currentValue-1])
								{
									GUI.DrawTexture(new Rect(creditsRect.x,imgPos - creditsRect.height ,creditsRect.width, creditsRect.height), creditsImg[creditsSwipeControl.currentValue-1]);
								}
							}
							
							//Right image (Next)
							
							SetGuiAlpha(swipeFraction);
							
							if ((creditsSwipeControl.currentValue+1) >= 0 && (creditsSwipeControl.currentValue+1) < creditsImg.Length && creditsImg[creditsSwipeControl.currentValue+1])
							{
								if (GUI.color.a > 0 && creditsSwipeControl.currentValue+1 < creditsImg.Length && creditsSwipeControl.currentValue+1 >= 0 && creditsImg[creditsSwipeControl.currentValue+1])
								{
									GUI.DrawTexture(new Rect(creditsRect.x,imgPos + creditsRect.height ,creditsRect.width, creditsRect.height), creditsImg[creditsSwipeControl.currentValue+1]);
								}
							}
							SetGuiAlpha(1);
						
						}
						
					}
					else
					{
						BlackishGUI.Dots(new Vector2(0f, dotsHeight*scaleFactor), creditsImg.Length, (int)(Mathf.Round(creditsSwipeControl.smoothValue)),scaleFactor);
						
						
						float swipeFraction = (creditsSwipeControl.smoothValue - Mathf.Round(creditsSwipeControl.smoothValue));
						
						float imgPos = creditsRect.x - swipeFraction * creditsRect.width;
						
						//Background
						
						if (Mathf.Round(creditsSwipeControl.smoothValue) >= 0 && Mathf.Round(creditsSwipeControl.smoothValue) < creditsImg.Length)
						{
							SetGuiAlpha(1-Mathf.Abs(swipeFraction));
							if (creditsImg[((int)(Mathf.Round(creditsSwipeControl.smoothValue)))])
							{
								GUI.DrawTexture(new Rect(imgPos,creditsRect.y,creditsRect.width, creditsRect.height), creditsImg[((int)(Mathf.Round(creditsSwipeControl.smoothValue)))]);
							}
						}
										
						//Left image (Previous)			
											
						SetGuiAlpha(-swipeFraction);
						
						
						if (GUI.color.a > 0 && ((int)(Mathf.Round(creditsSwipeControl.smoothValue)))-1 >= 0 && ((int)(Mathf.Round(creditsSwipeControl.smoothValue)))-1 < creditsImg.Length && creditsImg[((int)(Mathf.Round(creditsSwipeControl.smoothValue)))-1])
						{
							GUI.DrawTexture(new Rect(imgPos - creditsRect.width, creditsRect.y, creditsRect.width, creditsRect.height), creditsImg[(int)(Mathf.Round(creditsSwipeControl.smoothValue))-1]);
						}
							
						//Right image (Next)
						
						SetGuiAlpha(swipeFraction);

						if (GUI.color.a > 0 && (Mathf.Round(creditsSwipeControl.smoothValue))+1 < creditsImg.Length && (Mathf.Round(creditsSwipeControl.smoothValue))+1 >= 0 && creditsImg[(int)(Mathf.Round(creditsSwipeControl.smoothValue))+1])
						{
							GUI.DrawTexture(new Rect(imgPos + creditsRect.width, creditsRect.y, creditsRect.width, creditsRect.height), creditsImg[(int)(Mathf.Round(creditsSwipeControl.smoothValue))+1]);
						}
						SetGuiAlpha(1);
					}
				}
				
				if (creditsTitleImg)
				{
					GUI.DrawTexture(titleRect, creditsTitleImg);
				}
				else
				{
					DrawLabelWithShadow(titleRect, creditsTitle, mySkin.GetStyle("menuTitle"));
				}

				GUI.DrawTexture(bracketLeftRect, bracketImg);
				GUI.DrawTexture(bracketRightRect, bracketImg);

				GUI.SetNextControlName("back");
				
				if (GUI.Button(button1Rect,"Back") || Input.GetKeyDown(KeyCode.Escape))
				{
					AudioController.inst.PlaySound(1);
					
					// Back from credits slides panel 6 out and brings panel 2 back to the centre.
					StartCoroutine(AnimateBars(-101, 101, 0.5f));
					StartCoroutine(AnimateMenu(2, new Vector3(0,0,0), 1, 0.5f));
					StartCoroutine(AnimateMenu(6, new Vector3(1.5f,0,0), 0, 0.5f));
				}
			}
			else
			{
				if (creditsSwipeControl.controlEnabled)
				{
					creditsSwipeControl.controlEnabled = false;
				}
			}
		}
		
		
	
		
		/////////////////// POPUP WINDOW ////////
		
		
		if (showPopupWindow)
		{
			// The popup re-enables input for its own buttons and disables it again afterwards, so
			// the pause button drawn next stays inactive while the popup is open.
			GUI.enabled = true;
			GUI.Box(popupRect, popupString, mySkin.GetStyle("PopupWindow"));
			
			if (GUI.Button(popupNoRect,"No"))
			{
				AudioController.inst.PlaySound(1);
				showPopupWindow = false;
				if (popupMessageNo.Length != 0)
				{
					// SendMessage calls the named method on this object's components. With the
					// default options, a name that has no receiver logs an error.
					SendMessage ( popupMessageNo );	
					popupMessageNo = String.Empty;
				}
			}
			
			GUI.backgroundColor = Color.yellow;
			
			if (GUI.Button(popupYesRect,"Yes"))
			{
				AudioController.inst.PlaySound(1);
				showPopupWindow = false;
				if (popupMessageYes.Length != 0)
				{
					SendMessage ( popupMessageYes );	
					popupMessageYes = String.Empty;
				}
			}
			
			GUI.backgroundColor = Color.white;
			GUI.enabled = false;
		}
		
		
		/////////////////// INGAME PAUSE BUTTON ///////
		
		if (showInGamePauseButton && pauseButtonImg && currentBGOpacity < 1)
		{
			// The pause button uses its own matrix from the screen centre, rotated by matrixAngle
			// only. Its rect sits at the top-right corner; when matrixAngleClamped is within 45
			// degrees of 90 or 270, the landscape rect with swapped screen dimensions is used
			// instead.
			quat.eulerAngles = new Vector3(0f,0f,matrixAngle);
			matPixelPos = new Vector3(Mathf.Round(Screen.width * 0.5f), Mathf.Round(Screen.height * 0.5f), globalPos.z);
			GUI.matrix = Matrix4x4.TRS(matPixelPos, quat, globalScale);
			
			Rect buttonLRect = new Rect(Screen.height*0.5f-pauseButtonImg.height-3, -Screen.width*0.5f+2,pauseButtonImg.width, pauseButtonImg.height);
			Rect buttonPRect = new Rect(Screen.width*0.5f-pauseButtonImg.width-3, -Screen.height*0.5f+2,pauseButtonImg.width, pauseButtonImg.height);
			
			Rect pauseButtonRect;
			
			if ((matrixAngleClamped > 45 && matrixAngleClamped < 135) || (matrixAngleClamped > 225 && matrixAngleClamped < 315))
				pauseButtonRect = buttonLRect;
			else
				pauseButtonRect = buttonPRect;
			
			SetGuiAlpha(1-currentBGOpacity);
			// While the button is partly faded or a menu is open, it is still drawn, but its click
			// is ignored.
			if (GUI.color.a < 1 || mainMenuOn || pauseMenuOn)
			{
				GUI.Button(pauseButtonRect, pauseButtonImg, GUIStyle.none);
			}
			else
			{
				if (GUI.Button(pauseButtonRect, pauseButtonImg, GUIStyle.none) && !pauseButtonBusy)
				{
					AudioController.inst.PlaySound(1);
					
					
					StartCoroutine(ShowPauseMenu());
				}
			}
			SetGuiAlpha(1);
			
		}
	
	
		// ################# LOAD FADER #################
		
		GUI.matrix = Matrix4x4.identity;
		
		// Drawn last with the identity matrix, so it covers the whole unrotated screen. The
		// loading text appears only once a level load has started.
		if (currentFaderOpacity > 0)
		{
			SetGuiAlpha(currentFaderOpacity);
	
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),faderImg);
			
			if (showLoadingText)
			{
				GUI.Label(new Rect(0,0,Screen.width,Screen.height), "Loading...", mySkin.GetStyle("loadingText"));
			}
			
			SetGuiAlpha(1);
		}
		
		if (showingFullscreenAd)
		{
			// SKIP sits in the lower middle of the screen with a 20-pixel margin. Pressing it
			// swaps the rectangle ad for the banner and starts the menu and the fade-out that
			// Start held back.
			Rect skipButtonRect = new Rect(Screen.width * 0.35f - 20, Screen.height * 0.8f - 20, Screen.width * 0.3f + 40, Screen.height * 0.15f + 40);
			if(GUI.Button(skipButtonRect, "SKIP"))
			{
				mobclix.HideRectangleAd();
				mobclix.ShowBannerAd();
				
				StartCoroutine(ShowMenu(false));
				StartCoroutine(FadeOut());
				
				showingFullscreenAd = false;
			}
		}
	}
	
	void OnLevelWasLoaded ()
	{
		if (Debug.isDebugBuild) 
		    Debug.Log("OnLevelWasLoaded!");
		
		
	}
	
	void OnApplicationPause (bool pause)
	{
		
		// Resuming the app restores Time.timeScale to 1.
		if (!pause) Time.timeScale = 1;
		
		// Stores the process run time in seconds as play time, skipped during the first second.
		// The stored value is overwritten, not added to, and HandleImpression sends it on the next
		// launch.
		if (Time.realtimeSinceStartup >= 1)
		{
			PlayerPrefs.SetFloat("AppPlaytime", Time.realtimeSinceStartup);
		}
	}
	
	void OnApplicationFocus (bool focus)
	{
		if (Debug.isDebugBuild) 
		    Debug.Log("OnApplicationFocus: "+focus);
	}
	
	void OnApplicationQuit()
	{
		if (Debug.isDebugBuild) 
		    Debug.Log("ApplictionQuit");
		if (Time.realtimeSinceStartup >= 1)
		{
			PlayerPrefs.SetFloat("AppPlaytime", Time.realtimeSinceStartup);
		}
		// Persists any setting changed since the last save before the app exits.
		SaveSettings();
	}
}
