/*
 * Drives the game's whole on-screen interface as a finite-state machine with a loading page, a
 * start page with mode buttons, the in-game HUD with popups, and a reward page. StartInterface
 * registers enter, exec and exit callbacks for each page state. Setting State swaps pages: each
 * enter handler builds its movie clips on the overlay stage, and the matching exit handler removes
 * them. StartLevel and the Loading state stream a scene, then pass the StartLevelMessage to the
 * game managers before moving to the start or in-game page. During play, methods such as
 * OnKickError, OnPowerCharging, OnSetup and UpdateScore update the HUD, and a stack of popup names
 * controls pausing through the time manager. Progress, unlocks and best scores persist through
 * PlayerPersistentData in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DALTETEC.Core;
using pumpkin;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.display;
using UnityEngine;

/// <summary>
/// Page states are the integer constants further down. Many clip and button fields are re-bound to
/// children of whichever page clip was built most recently, so what a field points at depends on
/// the current state and on the last Init call.
/// </summary>
public class FKInterface : FiniteStateMachine
{
	/// <summary>
	/// Carries which entry of LevelNames to load, and whether LoadLevel should end on the start
	/// page (true) or go straight into play (false). LoadLevel also forwards the whole message to
	/// the game managers as OnLevelStarted_Managers.
	/// </summary>
	public class StartLevelMessage
	{
		public int levelIndex;
		public bool goToStartPage = true;
		
		public StartLevelMessage(int _levelIndex, bool _goToStartPage)
		{
			levelIndex = _levelIndex;
			goToStartPage = _goToStartPage;
		}
	}

	// ------- CLASSES

	public class PlayerPersistentData
	{
		/// <summary>
		/// Best lap per level index, sized from LevelsCount. It is kept only in memory, because
		/// neither Load nor Save reads or writes it.
		/// </summary>
		private float[] bestLaps = new float[FKInterface.LevelsCount];
		private int currentLevel;
		private int collegeTotalScore;
		private int proTotalScore;
		private int enduranceTotalScore;
		/// <summary>
		/// These three flags are stored as ints because PlayerPrefs only holds ints, floats and
		/// strings. They are written as 0 or 1, and any value above 0 reads as set.
		/// </summary>
		private int firstTutorialShown;
		private int proUnlocked;
		private int enduranceUnlocked;

		/// <summary>
		/// Loading in the constructor means a new instance starts from the last saved values. Where
		/// a key has never been written, the field keeps its zero default.
		/// </summary>
		public PlayerPersistentData()
		{
			Load();
		}

		public float GetBestLap(int level)
		{
			return bestLaps[level];
		}

		public void SetBestLap(int level, float lapTime)
		{
			bestLaps[level] = lapTime;
		}

		public float GetCurrentBestLap()
		{
			return bestLaps[currentLevel];
		}

		public int GetCollegeTotalScore()
		{
			return collegeTotalScore;
		}

		public int GetProTotalScore()
		{
			return proTotalScore;
		}

		public int GetEnduranceTotalScore()
		{
			return enduranceTotalScore;
		}

		public void SetCollegeTotalScore(int newTotalScore)
		{
			this.collegeTotalScore = newTotalScore;
		}

		public void SetProTotalScore(int newTotalScore)
		{
			this.proTotalScore = newTotalScore;
		}

		public void SetEnduranceTotalScore(int newTotalScore)
		{
			this.enduranceTotalScore = newTotalScore;
		}

		public int GetCurrentLevel()
		{
			return currentLevel;
		}

		public void SetCurrentLevel(int _level)
		{
			currentLevel = _level;
		}

		/// <summary>
		/// Pre-increments currentLevel and then compares it with LevelsCount. With LevelsCount 5, a
		/// current level of 4 becomes 5 and returns true; a current level of 2 becomes 3 and
		/// returns false. The level is not wrapped back to 0.
		/// </summary>
		public bool NextLevel()
		{
			return (FKInterface.LevelsCount == ++currentLevel) ? true : false;
		}

		public bool EnduranceUnlocked()
		{
			return enduranceUnlocked > 0;
		}

		public bool ProUnlocked()
		{
			return proUnlocked > 0;
		}

		public void UnlockPro()
		{
			proUnlocked = 1;
		}

		public void UnlockEndurance()
		{
			enduranceUnlocked = 1;
		}

		public bool FirstTutorialShown()
		{
			return firstTutorialShown > 0;
		}

		public void SetFirstTutorialShown()
		{
			firstTutorialShown = 1;
		}

		/// <summary>
		/// Clears only the unlock and tutorial flags in memory. Scores, current level and best laps
		/// are left as they are, and nothing is persisted until Save is called.
		/// </summary>
		public void Reset()
		{
			enduranceUnlocked = 0;
			proUnlocked = 0;
			firstTutorialShown = 0;
		}

		/// <summary>
		/// Each GetInt passes the field's current value as the fallback, so a missing key leaves
		/// that field unchanged instead of forcing it to zero.
		/// </summary>
		public void Load()
		{
			proUnlocked = PlayerPrefs.GetInt("pro", proUnlocked);
			enduranceUnlocked = PlayerPrefs.GetInt("endur", enduranceUnlocked);

			currentLevel = PlayerPrefs.GetInt("cl", currentLevel);
			collegeTotalScore = PlayerPrefs.GetInt("colts", collegeTotalScore);
			proTotalScore = PlayerPrefs.GetInt("prots", proTotalScore);
			enduranceTotalScore = PlayerPrefs.GetInt("endts", enduranceTotalScore);

			firstTutorialShown = PlayerPrefs.GetInt("firstTutorialShown", firstTutorialShown);
		}

		/// <summary>
		/// Writes every persisted field under the same keys Load reads, then calls PlayerPrefs.Save
		/// so the values are flushed to storage immediately rather than only at shutdown.
		/// </summary>
		public void Save()
		{
			PlayerPrefs.SetInt("pro", proUnlocked);
			PlayerPrefs.SetInt("endur", enduranceUnlocked);

			PlayerPrefs.SetInt("cl", currentLevel);
			PlayerPrefs.SetInt("colts", collegeTotalScore);
			PlayerPrefs.SetInt("prots", proTotalScore);
			PlayerPrefs.SetInt("endts", enduranceTotalScore);

			PlayerPrefs.SetInt("firstTutorialShown", firstTutorialShown);

			PlayerPrefs.Save();
		}
	}

	// ------- VARIABLES

	protected pumpkin.display.Stage stage;

	/// <summary>
	/// Created in StartInterface; it stays null until then, so handlers that read unlocks or scores
	/// depend on StartInterface having run first.
	/// </summary>
	protected PlayerPersistentData playerData;

	protected FKInputs inputs;
	protected FKLevelsManager levelsManager;
	protected FKGameManager gameManager;
	protected FKSoundsManager soundsManager;
	protected FKSpeakerSoundsManager speaker;


	// SHARED ON-OFFGAME
	protected bool hasShownGoldBar = false;
	/// <summary>
	/// Set when the reward page is re-entered through the help page's back button. OnRewardEnter
	/// reads it to keep sound sources playing, and OnStartEnter clears it.
	/// </summary>
	protected bool fromBackButton = false;
	protected bool inPause = false;

	// OFFGAME
	protected MovieClip mcOffgame;

	protected MovieClip mcPopup;
	protected int buttonsWidth = 150; // sets the button width

	protected MovieClip mcBallsSaved;

	protected TextField tfLevelLabel;
	protected TextField tfTotalScore;
	protected TextField tfTimeSavedLabel;
	protected TextField tfTimeSavedScore;
	protected TextField tfTimeSavedTime;
	protected TextField tfCurrentScore;
	protected TextField tfRecord;
	protected TextField tfBestLabel;
	protected TextField tfBestScore;
	protected TextField tfBallsSavedLabel;
	protected TextField tfBallsSavedScore;

	protected MovieClip btMenu;
	protected MovieClip btBack;
	protected MovieClip btTryAgain;
	protected MovieClip btPlayAgain;

	protected MovieClip mcNorronorLogo;

	/// <summary>
	/// Holds the offgame clip's frame label captured when help is opened from a page other than the
	/// start or in-game page.
	/// </summary>
	protected string currentStateLabel;
	/// <summary>
	/// Both totals are computed in OnRewardEnter from the finished session and shown on the reward
	/// page.
	/// </summary>
	protected int totalGameScore = 0;
	protected int timeSavedScore = 0;

	public PlayerPersistentData PlayerData
	{
		get { return playerData; }
	}

	// Offgame>Start Page
	private StartLevelMessage startLevelMsg;
	private MovieClip mcLoadingBar;
	protected MovieClip mcStartpage;
	protected bool btHelpEnabled = true;
	protected MovieClip btCollege;
	protected MovieClip btPro;
	protected MovieClip btEndurance;
	protected MovieClip btMoreGames;

	protected MovieClip btHighscore;

	protected MovieClip mcBlackFade;
	protected MovieClip mcGoldPlate;

	protected int avgSpeed;

	protected MovieClip btContinue;
	protected bool lastReward = false;

	// ONGAME
	protected MovieClip mcIngame;

	protected MovieClip btAudio;
	protected MovieClip btSoundOff;
	protected MovieClip btSoundOn;
	protected MovieClip btHelp;
	protected MovieClip btPlay;
	protected MovieClip btPause;
	protected MovieClip btQuit;

    protected MovieClip mcHud;
	protected TextField tfScoreLabel;
	protected TextField tfScoreLabelShadow;
	protected TextField tfScore;
	protected TextField tfPos;
	protected TextField tfPosLabel;
	protected TextField tfTimeLabel;
	protected TextField tfTimeLabelShadow;
	protected TextField tfBallsLabel;
	protected TextField tfBallsLabelShadow;
	protected TextField tfTime;
	protected TextField tfSessionLabel;
	protected TextField tfSessionLabelShadow;
	protected TextField tfSession;
	protected TextField tfComboLabel;
	protected TextField tfComboLabelShadow;
	protected TextField tfCombo;
	
	protected TextField tfPower;
    protected TextField tfPowerShadow;

	// HUD
	protected MovieClip mcTime;
    
    // POPUP
    protected MovieClip mcPopupIngame;
    protected MovieClip mcPopupTutorialSmall;
    protected MovieClip btYes;
    protected MovieClip btNo;
    protected MovieClip btPlayPopup;
    protected MovieClip btPlayTutorialSmall;
    /// <summary>
    /// Stack of popup names; the last node is the popup on screen. Each non-tutorial entry was
    /// paired with one pause of the master time source when it was first pushed.
    /// </summary>
    protected LinkedList<string> popups = new LinkedList<string>();
	
	/// <summary>
	/// The three fail icons built in OnIngameEnter. The index used to animate them comes from
	/// ballCounter.
	/// </summary>
	protected MovieClip[] mcBall;
	
	protected MovieClip mcError;
	protected MovieClip mcErrorAnim;
	
	
	//Powerbar
	protected MovieClip mcPowerPointer;
	protected MovieClip mcPointerAnim;
	protected MovieClip mcArrowPower;
	protected MovieClip mcArrowGh;
	
	
	/// <summary>
	/// The power arrow moves on a vertical track from y 488 at zero charge up to y 320 at full
	/// charge, a 168-pixel span used by OnPowerCharging.
	/// </summary>
	protected int arrowPowerStartX = 667;
	protected int arrowPowerStartY = 488;
	protected int arrowPowerStopY = 320;
	
	/// <summary>
	/// The ghost arrow's track runs diagonally from (650, 487) to (616, 313). OnSetup maps the last
	/// charge onto this track to mark the previous shot.
	/// </summary>
	protected int arrowGhStartX = 650;
	protected int arrowGhStartY = 487;
	protected int arrowGhStopX = 616;
	protected int arrowGhStopY = 313;
	
	protected int kickCharge;
	
	protected int arrowPowerMovingY;
	protected int arrowGhMovingX;
	protected int arrowGhMovingY;
	
	protected Vector2 arrowGhostStartPos;
	protected Vector2 arrowGhostStopPos;
	
	protected MovieClip mcEffect;
    protected MovieClip mcEffectAnim;
    
    protected MovieClip mcWindArrow;
    protected TextField tfWindLabel;
    protected TextField tfWindLabelShadow;
    protected TextField tfWindSpeed;

    protected MovieClip mcSvolaz;
    protected MovieClip mcSvolazCombo;
    /// <summary>
    /// Tracks every live flyer clip so pause, resume and page exit can reach them. Each flyer
    /// removes itself from this list when its end frame script runs.
    /// </summary>
    protected List<MovieClip> flyiersList = new List<MovieClip>();

	// MAPS - ENDURANCE BONUS
	protected bool dropActive = false;
	protected MovieClip mcMaps;

	protected VehicleRaceData humanVehicleRaceData;
	protected VehiclePhysicsSimple humanVehiclePhysics;
	protected int currentLevelScore = 0;
	protected int totalLaps = 0;
	protected int lap = 0;
	protected int speed = 0;
	protected int hudSpeed = 0;
	protected int position = 0;
	protected string posApex;
	protected float rTime = 0f;
	protected float needleRotation = 0f;
	/// <summary>
	/// Index of the highest fail icon still shown; -1 means none are left. OnIngameEnter sets it to
	/// 2 to match the three icons, and the reward page turns ballCounter + 1 into the balls bonus.
	/// </summary>
	protected int ballCounter = 3;
	protected string comboString;

	/// <summary>
	/// True until the first OnSetup of a session has run. That first call returns before placing
	/// the ghost arrow, so there is no previous shot to mark.
	/// </summary>
	protected bool firstKick = true;

	// --- STATES
	public static int LevelsCount = 5;
	/// <summary>
	/// Scene names; the level numbers stored in PlayerPersistentData and StartLevelMessage are
	/// indices into this array.
	/// </summary>
	public static string[] LevelNames = new string[] {"level_1", "level_2"};
	
	/// <summary>
	/// These ids are the FSM keys. StartInterface registers states for Void through RewardPage.
	/// </summary>
	public static int Void = -2;
	public static int Loading = -1;
	public static int StartPage = 0;
	public static int IngamePage = 1;
	public static int RewardPage = 2;
	public static int NegRewardPage = 3;
	public static int FinalRewardPage = 4;

	// --- PROPERTIES
	public int CurrentLevel {
		// Array.IndexOf returns -1 when the loaded scene's name is not in LevelNames, so callers
		// must handle -1 as well as a valid index.
		get { 
			return System.Array.IndexOf(FKInterface.LevelNames, Application.loadedLevelName);
		}
	}
	
	public pumpkin.display.MovieClip Ingame
	{
		get { return mcIngame; }
	}
	
	public pumpkin.display.MovieClip Maps
	{
		get { return mcMaps; }
	}

	// ------- GENERIC METHODS

	void OnGUI()
	{
	}

	/// <summary>
	/// Caches the three managers from the object tagged GameManagers. OnIngameEnter looks up the
	/// sound and speaker managers again after a level has loaded.
	/// </summary>
	void Awake()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();
		speaker = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSpeakerSoundsManager>();
	}

	/// <summary>
	/// Sets up the interface in order: loads player data, points the overlay at the UICamera stage,
	/// registers each page state with its enter, exec and exit callbacks (Void with no-ops), and
	/// finally starts loading the saved level with a request to end on the start page.
	/// </summary>
	private void StartInterface()
	{
		playerData = new PlayerPersistentData ();
		Debug.Log("START INTERFACE" + playerData.GetCurrentLevel());
		//overlay init
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		// Page states
		fsmObject.AddState(Void,
			(FSMObject self, float time) => {},
			(FSMObject self, float time) => {},
			(FSMObject self, float time) => {}
		);
		fsmObject.AddState(Loading, OnLoadingEnter, OnLoadingExec, OnLoadingExit);
		fsmObject.AddState(StartPage, OnStartEnter, OnStartExec, OnStartExit);
		fsmObject.AddState(IngamePage, OnIngameEnter, OnIngameExec, OnIngameExit);
		fsmObject.AddState(RewardPage, OnRewardEnter, OnRewardExec, OnRewardExit);
		
		// Start the Offgame interface
		StartLevel(new StartLevelMessage(playerData.GetCurrentLevel(), true));
	}
		
	/// <summary>
	/// The message must be stored before State changes, because OnLoadingEnter reads
	/// startLevelMsg.levelIndex as soon as the Loading state is entered.
	/// </summary>
	private void StartLevel(StartLevelMessage msg)
	{
		startLevelMsg = msg;
		State = Loading;
	}

	private void GoToReward()
	{
		State = RewardPage;
	}

	/// <summary>
	/// Swaps the pause button for the play button and freezes flyers. On the in-game page it shows
	/// the paused popup only when the stack is empty or a tutorial is on top, so it never stacks
	/// over a paused, quit or help popup that is already showing.
	/// </summary>
	private void OnPause()
	{
		if (btPause != null)
		{
			btPause.visible = false;
			btPlay.visible = true;
		}

		PauseFlyiers();

		if (State == IngamePage)
		{
			if (popups.Count == 0 || IsAPopupTutorial(popups.Last.Value))
			{
				ShowPopup("paused");
			}
		}
	}

	/// <summary>
	/// Restores the pause button and restarts flyers. It does not remove any popups; that happens
	/// through RemovePopup.
	/// </summary>
	private void OnResume()
	{
		if (btPause != null)
		{
			btPause.visible = true;
			btPlay.visible = false;
		}

		UnpauseFlyiers();
	}

	/// <summary>
	/// Frames 1 and 2 of the timer clip hold different text fields, so tfTime must be fetched again
	/// after the frame change. Otherwise OnIngameExec would keep writing to the field of the other
	/// frame.
	/// </summary>
	private void ChangeTimeToRed()
	{
		mcTime.gotoAndStop(2);
		tfTime = mcTime.getChildByName<TextField>("tfTimeRed");
		tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
	}

	private void ChangeTimeToBlue()
	{
		mcTime.gotoAndStop(1);
		tfTime = mcTime.getChildByName<TextField>("tfTime");
		tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
	}

	/// <summary>
	/// Plays the end animation of the topmost visible icon and then lowers the counter. The
	/// HideMovieClipAfterAnimation frame script hides the icon when the animation reaches its end
	/// label. Once ballCounter reaches -1, further errors change nothing.
	/// </summary>
	void OnKickError()
	{
		if (ballCounter >= 0)
		{
			mcBall[ballCounter].gotoAndPlay(1);
			mcBall[ballCounter].addFrameScript("end", HideMovieClipAfterAnimation);
			--ballCounter;
		}
	}
	
	
	/// <summary>
	/// Moves ballCounter at most one step toward balls - 1 per call. For example, with ballCounter
	/// 2 and balls 2, the second test holds, so icon 2 animates out and the counter becomes 1. With
	/// ballCounter 0 and balls 3, icon 1 is shown again and the counter becomes 1.
	/// </summary>
	void OnBallChanged(int balls)
	{
		Debug.Log("ONBALL CHANGED" + balls + "counter " + ballCounter);
		if (ballCounter < 2 && balls - 1 > ballCounter)
        {
			++ballCounter;
			mcBall[ballCounter].visible = true;
        }
        
		
		if (balls - 1 < ballCounter)
		{
			mcBall[ballCounter].gotoAndPlay(1);
			mcBall[ballCounter].addFrameScript("end", HideMovieClipAfterAnimation);
			--ballCounter;
		}
	}

	/// <summary>
	/// The score is stored even when the HUD field is null, because tfScore only exists after
	/// OnIngameEnter and OnRewardEnter later reads currentLevelScore.
	/// </summary>
	void UpdateScore(int score)
	{
		currentLevelScore = score;

		if (tfScore != null)
		{
			tfScore.text = currentLevelScore.ToString();
		}
	}

	void UpdateCombo(string comboString)
	{
		if (tfCombo != null)
		{
			tfCombo.text = comboString;
		}
	}

	void UpdateSession(string sessionString)
	{
		if (tfSession != null)
		{
			tfSession.text = sessionString;
		}
	}
	
	/// <summary>
	/// Frame script for a clip's end label. It rewinds the clip to frame 1 and hides it, so the
	/// clip can be replayed later from the start.
	/// </summary>
	void HideMovieClipAfterAnimation(CEvent evt)
	{
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop(1);
		mc.visible = false;
	}
	
	/// <summary>
	/// powerCharge is treated as a 0–1 fraction. It selects a pointer frame out of 100 and moves
	/// the arrow up the 168-pixel track. For 0.5 the pointer stops on frame 50 and y = 488 - 0.5 *
	/// 168 = 404.
	/// </summary>
	void OnPowerCharging(float powerCharge)
	{
		float charge = powerCharge * 100;
		mcPointerAnim.gotoAndStop((int)charge);
		mcArrowPower.y = arrowPowerStartY - powerCharge * Mathf.Abs(arrowPowerStopY - arrowPowerStartY);
		
		// Clamps the arrow at the top of its track when the charge goes past full, for example 1.2
		// would otherwise give y 286.6.
		if (mcArrowPower.y < arrowPowerStopY)
		{
			mcArrowPower.y = arrowPowerStopY;
		}
	}

	/// <summary>
	/// Applies a new level setup to the HUD: wind direction frame, wind speed text and the effect
	/// animation. Apart from the first call of a session, it also leaves a ghost arrow at the last
	/// shot's charge and resets the power arrow. It returns early when the FSM or setup is missing,
	/// or when HUD fields from OnIngameEnter are not yet bound.
	/// </summary>
	private void OnSetup(FKLevelsManager.LevelSetup levelSetup)
	{
		if (fsmObject == null)
		{
			return;
		}

		if (levelSetup == null)
		{
			return;
		}
		Debug.Log("SETUP DI INGAME" + levelSetup);
		mcWindArrow.gotoAndStop(levelSetup.WindDirection);
		tfWindSpeed.text = levelSetup.WindSpeed.ToString();
		
		// The effect animation plays only for a new shot, not a repeat. StopMovieClipAnim rewinds
		// it to frame 1 when it reaches its end label.
		if (!gameManager.IsRepeatShot)
		{
			mcEffectAnim.gotoAndPlay(1);
			mcEffectAnim.addFrameScript("end", StopMovieClipAnim);
		}
        
        // The first call of a session comes from OnIngameEnter before any kick, so there is no
        // previous charge to record.
        if (firstKick)
        {
			Debug.Log("********* first kick");
            firstKick = false;
            return;
        }
        
        // The ghost arrow is first set just above where the power arrow stopped, then moved along
        // its own track below, so it marks the previous shot's power.
        mcArrowGh.y = mcArrowPower.y - 2;
        // Turns the power arrow's y back into a 0..100 charge on the ghost track. For y 404: 100 -
        // (404 + 3 - 313) * 100 / 174, about 46. The next line then gives x = 650 - 46 * 34 / 100,
        // about 634.4.
        float charge = 100 - (mcArrowPower.y + 3 - arrowGhStopY) * 100f / (arrowGhStartY - arrowGhStopY); 
		mcArrowGh.x = arrowGhStartX - (charge * (arrowGhStartX - arrowGhStopX)) / 100f;
		mcArrowGh.visible = true;
        // The power arrow and pointer go back to zero charge, ready for the next press.
        mcArrowPower.y = arrowPowerStartY;
		mcPointerAnim.gotoAndStop(1);
	}

	private void HideGhostArrow()
	{
		mcArrowGh.visible = false;
	}

	private void ShowGhostArrow()
	{
		mcArrowGh.visible = true;
	}

	/// <summary>
	/// Saving here makes later sessions open the small tutorial instead of first_tutorial. The
	/// popup is removed only when a tutorial is on top, so other popups stay.
	/// </summary>
	private void TutorialDone()
	{
		playerData.SetFirstTutorialShown();
		playerData.Save();
		
        if (popups.Count > 0 && IsAPopupTutorial(popups.Last.Value))
		{
			RemovePopup();
		}
	}
	
	void StopMovieClipAnim(CEvent evt)
	{
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop(1);
	}

	/// <summary>
	/// Returns (0, -height of the first child of the maps clip), or (0, 0) when no maps clip is
	/// set. RoundToInt of 0f keeps both parts as ints.
	/// </summary>
	public Tuple<int, int> GetMapOffset()
	{
		if (mcMaps == null)
		{
			return new Tuple<int, int>(0, 0);
		}

		MovieClip mcBg = mcMaps.getChildAt<MovieClip>(0);

		return new Tuple<int, int>(Mathf.RoundToInt(0f), Mathf.RoundToInt(0f - mcBg.height));
	}
	
	public void SetState(int state)
	{
		State = state;
	}
	
    /// <summary>
    /// Resizes a small button so its fill spans textFieldLength, then sets its label text, position
    /// and width, and leaves the button on its "up" frame.
    /// </summary>
    void StretchButton(string txt, MovieClip mc, int textFieldLength)
    {
        MovieClip mcBtnRightUp = mc.getChildByName<MovieClip>("mcButtonSmallRightUp");
        MovieClip mcBtnLeftUp = mc.getChildByName<MovieClip>("mcButtonSmallLeftUp");
        MovieClip mcBtnFillUp = mc.getChildByName<MovieClip>("mcButtonSmallFillUp");
        
        // The fill is scaled so its width matches textFieldLength. The end caps then sit on each
        // side, overlapping it by 1 pixel.
        mcBtnFillUp.scaleX = textFieldLength / mcBtnFillUp.width;
        mcBtnRightUp.x = mcBtnFillUp.x + mcBtnFillUp.width * 0.5f - 1;
		mcBtnLeftUp.x = mcBtnFillUp.x - mcBtnLeftUp.width - mcBtnFillUp.width * 0.5f + 1;
        // The caps were placed from the fill's x before this shift, so moving the fill afterwards
        // leaves them where they were computed.
        mcBtnFillUp.x -= textFieldLength * 0.5f;
        
        TextField tfLabel = mc.getChildByName<TextField> ("tfLabel");
        
        tfLabel.text = txt;
        tfLabel.x = mcBtnLeftUp.x;
        tfLabel.width = textFieldLength;
        mc.gotoAndStop("up");
    }
    
    /// <summary>
    /// Puts a button and its three parts on the same frame label, then rebuilds its width around
    /// the text. It also shows one of three overlays: the normal label, the ghost label, or an
    /// unlock message for the "go" state. The button must contain tfLabel, tfUnlock and
    /// tfLabelGhost, and with arrow set also mcPlayArrow and mcPlayArrowGh.
    /// </summary>
    public void SetButtonState(MovieClip mc, string stateLabel, string txt, int textFieldLength, bool buttonBig, bool arrow = false)
    {
        mc.gotoAndStop(stateLabel);
        
        MovieClip mcBtnRightUp = mc.getChildByName<MovieClip>(buttonBig == true ? "mcButtonBigRightUp" : "mcButtonSmallRightUp");
        MovieClip mcBtnLeftUp = mc.getChildByName<MovieClip>(buttonBig == true ? "mcButtonBigLeftUp" : "mcButtonSmallLeftUp");
        MovieClip mcBtnFillUp = mc.getChildByName<MovieClip>(buttonBig == true ? "mcButtonBigFillUp" : "mcButtonSmallFillUp");
        
        MovieClip mcArrowUp = null;
        MovieClip mcArrowGh = null;
        
        TextField tfLabel = mc.getChildByName<TextField> ("tfLabel");
        TextField tfUnlock = mc.getChildByName<TextField> ("tfUnlock");
        TextField tfLabelGhost = mc.getChildByName<TextField> ("tfLabelGhost");
        
        mcBtnRightUp.gotoAndStop(stateLabel);
        mcBtnLeftUp.gotoAndStop(stateLabel);
        mcBtnFillUp.gotoAndStop(stateLabel);
        
        float txtLength;
        
        if (arrow)
        {
            mcArrowUp = mc.getChildByName<MovieClip> ("mcPlayArrow");
            mcArrowGh = mc.getChildByName<MovieClip> ("mcPlayArrowGh");
            
            // With an arrow, the space taken by the text also includes the arrow's width, so the
            // fill grows to fit both.
            txtLength = textFieldLength + mcArrowUp.width;
        }
        else
        {
            txtLength = textFieldLength; 
        }
        
        mcBtnFillUp.scaleX = 1;
        // The fill scale comes from the text length minus 65% of a cap width on each side, times
        // 0.1. For example, with length 150 and a 20-wide cap: (150 - 26) * 0.1 = 12.4.
        mcBtnFillUp.scaleX = (txtLength - mcBtnLeftUp.width * 0.65f * 2) * 0.1f;
        
        // Both caps are placed as if fill.x were the fill's centre: the right cap starts at the
        // fill's right edge, and the left cap ends at its left edge.
        mcBtnRightUp.x = mcBtnFillUp.x + mcBtnFillUp.width * 0.5f;
		mcBtnLeftUp.x = mcBtnFillUp.x - mcBtnFillUp.width * 0.5f - mcBtnLeftUp.width;
        
        tfLabel.multiline = false;
        tfLabel.text = txt;
        tfLabelGhost.text = txt;
        // The label starts 35% into the left cap and takes the full text length, so an arrow
        // placed at its right end sits just after the text area.
        tfLabel.x = mcBtnLeftUp.x + mcBtnLeftUp.width * 0.35f;
        tfLabel.width = txtLength;
            
        if (arrow)
        {
            mcArrowUp.x = tfLabel.x + tfLabel.width;
            mcArrowGh.x = tfLabel.x + tfLabel.width;
        }
    
        // "go" replaces the label with an unlock hint whose text depends on whether txt contains
        // "ENDURANCE". "gh" shows the ghost label. Every other label, such as "up", "ov" and "dn",
        // shows the normal label and arrow.
        switch (stateLabel)
        {
            case "go":
                if (txt.Contains("ENDURANCE"))
                {
                    tfUnlock.text = "WIN PRO MODE TO UNLOCK";
                }
                else
                {
                    tfUnlock.text = "WIN COLLEGE MODE TO UNLOCK";
                }
                
                tfUnlock.visible = true;
                tfLabel.visible = false;
                tfLabelGhost.visible = false;
                
                if (arrow)
                {
                    mcArrowGh.visible = false;
                    mcArrowUp.visible = false;
                }
                
            break;
            
            case "gh":
                tfLabelGhost.visible = true;
                tfUnlock.visible = false;
                tfLabel.visible = false;
                
                if (arrow)
                {
                    mcArrowGh.visible = true;
                    mcArrowUp.visible = false;
                }
                
                break;
                
            default:
                tfLabelGhost.visible = false;
                tfLabel.visible = true;
                tfUnlock.visible = false;
                
                if (arrow)
                {
                    mcArrowGh.visible = false;
                    mcArrowUp.visible = true;
                }
                
                break;
        }
    }
	
	//  ------ OFFGAME
	public void InitOffgame(string offgameLabel)
	{
		// Each call creates a new offgame clip and adds it to the stage, replacing the reference
		// held in mcOffgame. The exit handlers remove it. The nav bar, menu button and logo fields
		// are then re-bound to children of this new clip.
		mcOffgame = new MovieClip("Flash/prokicker.swf:mcOffgameClass");
		stage.addChild(mcOffgame);
        
		mcOffgame.gotoAndStop(offgameLabel);

		InitNavBarButtons(mcOffgame);
        
		btMenu = mcOffgame.getChildByName<MovieClip> ("btMenu");
		SetupOffgameButton(btMenu);

		mcNorronorLogo = mcOffgame.getChildByName<MovieClip>("mcNorronorLogo");
		mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
	}
    
	/// <summary>
	/// Offgame buttons react on mouse down rather than click. The label text is set only when a
	/// non-empty string is passed, so the label authored on the clip stays otherwise.
	/// </summary>
	public void SetupOffgameButton(MovieClip mc, string txt = "")
	{
		mc.gotoAndStop("up");
		mc.addEventListener(MouseEvent.MOUSE_DOWN, OnOffgameBtnsClick);
		mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
		mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
        
		if (txt != string.Empty)
		{
			mc.getChildByName<TextField>("tfLabel").text = txt;
		}
	}

	/// <summary>
	/// Dispatches on the button's instance name after moving it to its "dn" frame. Mode buttons
	/// record the level and game type, save, then either enter play directly when that scene is
	/// already loaded, or send StartLevel so the Loading state streams the scene and ends in play.
	/// </summary>
	public void OnOffgameBtnsClick(CEvent evt)
	{
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("dn");
		
		switch (btn.name)
		{
            case "btContinue":
                soundsManager.SendMessage("PlayClick");
                SetButtonState(btn, "dn", "CONTINUE", 110, false, true);
                
                State = StartPage;
                break;
            
            case "btBack":
                soundsManager.SendMessage("PlayClick");
                SetButtonState(btBack, "ov", "BACK", 84, false, true);
				
				// On the start page, back only hides the help overlay and gives the start page's
				// nav bar its bindings back. From the help page over the reward page, it asks for
				// RewardPage again with fromBackButton set.
				if (State == StartPage)
				{
	                mcOffgame.visible = false;
	                InitNavBarButtons(mcStartpage);
				}
				else
				{
					fromBackButton = true;
					State = RewardPage;
				}
            break;
                        
			case "btMenu":
                soundsManager.SendMessage("PlayClick");
				State = StartPage;
				break;

			case "btCollege":
                soundsManager.SendMessage("PlayClick");
                soundsManager.SendMessage("StartLoudTimer");
                SetButtonState(btCollege, "dn", "COLLEGE", buttonsWidth, false, true);
				playerData.SetCurrentLevel(0);
				playerData.Save();

				gameManager.GameType = FKGameManager.GameTypes.College;
                // Comparing the loaded scene with the chosen level avoids a reload when College is
                // picked again in the same scene.
                if ( Application.loadedLevelName == LevelNames[playerData.GetCurrentLevel()])
				{
					State = IngamePage;
				}
				else
				{
					gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
				}
				break;
			
			case "btPro":
                soundsManager.SendMessage("PlayClick");
                soundsManager.SendMessage("StartLoudTimer");
				// A locked mode shows its unlock hint and returns before any level or game type is
				// changed.
				if (!playerData.ProUnlocked())
				{
                    SetButtonState(btPro, "go", "PRO", buttonsWidth, false, true);
					return;
				}
                
				playerData.SetCurrentLevel(1);
				playerData.Save();
				
				gameManager.GameType = FKGameManager.GameTypes.Pro;
				if ( Application.loadedLevelName == LevelNames[playerData.GetCurrentLevel()])
                {
					State = IngamePage;
				}
				else
				{
					gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
				}
				break;
			
			case "btEndurance":
                soundsManager.SendMessage("PlayClick");
                soundsManager.SendMessage("StartLoudTimer");
				if (!playerData.EnduranceUnlocked())
                {
                    SetButtonState(btEndurance, "go", "ENDURANCE", buttonsWidth, false, true);
                    return;
                }
                
				// Random.Range with int bounds excludes the maximum, so the pick is any index from
				// 0 to LevelNames.Length - 1.
				playerData.SetCurrentLevel(UnityEngine.Random.Range(0, LevelNames.Length));
				playerData.Save();
				
				gameManager.GameType = FKGameManager.GameTypes.Infinite;
				if ( Application.loadedLevelName == LevelNames[playerData.GetCurrentLevel()])
				{
					// When the scene is reused, NewSession is also sent here, in addition to the
					// one OnIngameEnter sends.
					State = IngamePage;
					gameManager.SendMessage("NewSession");
				}
				else
				{
					gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
				}
				break;
			
			case "btMoreGames":
                SetButtonState(btn, "dn", "MORE GAMES", buttonsWidth, false, true);
				// ExternalEval runs script in the hosting web page, here to open a new browser
				// window.
				Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
				break;
			
			case "mcNorronorLogo":
			case "mcNorronor":
				// The click sound plays only outside the in-game page.
				if (State != FKInterface.IngamePage)
				{
					soundsManager.SendMessage("PlayClick");
				}
				Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
				break;
		}
	}
	
	/// <summary>
	/// Hover state for offgame buttons. A locked Pro or Endurance button shows its unlock hint on
	/// hover instead of the "ov" look. Buttons not listed simply jump to their "ov" frame.
	/// </summary>
	public void OnOffgameBtnsEnter(CEvent evt)
	{
		MovieClip btn = evt.currentTarget as MovieClip;
		
		switch (btn.name)
		{
            case "btContinue":
                SetButtonState(btContinue, "ov", "CONTINUE", 110, false, true);
                break;
            
            case "btMoreGames":
                SetButtonState(btMoreGames, "ov", "MORE GAMES", buttonsWidth, false, true);
                break;
            
			case "btTryAgain":
                SetButtonState(btTryAgain, "ov", "TRY AGAIN", 110, false, true);
				break;
			
			case "btCollege":
                SetButtonState(btCollege, "ov", "COLLEGE", buttonsWidth, false, true);
				break;
			
			case "btPro":
				if (!playerData.ProUnlocked())
                {
                    SetButtonState(btPro, "go", "PRO", buttonsWidth, false, true);
				}
                else
                {
                    SetButtonState(btPro, "ov", "PRO", buttonsWidth, false, true);
                }
				break;
			
			case "btEndurance":
				if (!playerData.EnduranceUnlocked())
                {
                    SetButtonState(btEndurance, "go", "ENDURANCE", buttonsWidth, false, true);
				}
                else
                {
                    SetButtonState(btEndurance, "ov", "ENDURANCE", buttonsWidth, false, true);
                }
				break;
			
			case "btPlayAgain":
                SetButtonState(btPlayAgain, "ov", "PLAY AGAIN", 118, false, true);
				break;
			
			case "btBack":
                SetButtonState(btBack, "ov", "BACK", 84, false, true);
                // SetButtonState with arrow set makes the arrow visible, so it has to be hidden
                // again after the call for the back button.
                btBack.getChildByName<MovieClip>("mcPlayArrow").visible = false;
				break;
			
			default:
				btn.gotoAndStop("ov");
				break;
		}
	}
	
	/// <summary>
	/// Returns buttons to their resting look. Locked modes go back to the ghost state "gh" rather
	/// than "up", matching how OnStartEnter first draws them.
	/// </summary>
	public void OnOffgameBtnsLeave(CEvent evt)
	{
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("up");
		
		switch (btn.name)
		{
            case "btContinue":
                SetButtonState(btContinue, "up", "CONTINUE", 110, false, true);
                break;
            
            case "btMoreGames":
                SetButtonState(btMoreGames, "up", "MORE GAMES", buttonsWidth, false, true);
                break;
            
			case "btTryAgain":
                SetButtonState(btTryAgain, "up", "TRY AGAIN", 110, false, true);
				break;
			
			case "btCollege":
                SetButtonState(btCollege, "up", "COLLEGE", buttonsWidth, false, true);
			break;
			
			case "btPro":
				if (!playerData.ProUnlocked())
				{
                    SetButtonState(btPro, "gh", "PRO", buttonsWidth, false, true);
				}
                else
                {
                    SetButtonState(btPro, "up", "PRO", buttonsWidth, false, true);
                }
				break;
			
			case "btEndurance":
				if (!playerData.EnduranceUnlocked())
				{
                    SetButtonState(btEndurance, "gh", "ENDURANCE", buttonsWidth, false, true);
				}
                else
                {
                    SetButtonState(btEndurance, "up", "ENDURANCE", buttonsWidth, false, true);
                }
				break;
			
			case "btPlayAgain":
                SetButtonState(btPlayAgain, "up", "PLAY AGAIN", 118, false, true);
				break;
			
			case "btBack":
                SetButtonState(btBack, "up", "BACK", 84, false, true);
                btBack.getChildByName<MovieClip>("mcPlayArrow").visible = false;
				break;
		}
	}

	/// <summary>
	/// Moves a small button and its right, left and fill parts to the same frame label, without the
	/// resizing SetButtonState does.
	/// </summary>
	public void SetSmallButtonChildrenState(MovieClip mc, string stateLabel)
	{
		mc.gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallRightUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallLeftUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallFillUp").gotoAndStop(stateLabel);
	}
    
    /// <summary>
    /// Both unlock wrappers change memory only; the flag is written to PlayerPrefs at the next
    /// Save.
    /// </summary>
    public void UnlockPro()
    {
		playerData.UnlockPro();
    }
    
    public void UnlockEndurance()
    {
		playerData.UnlockEndurance();
    }

	// OFFGAME > LOADING
	private IEnumerator LoadLevel(string name) 
	{
		// Loads in two phases. While the web stream is still arriving, the bar covers frames 0–80
		// from stream progress; for example, 0.5 gives frame 40.
		while (!Application.CanStreamedLevelBeLoaded(name))
		{
			float streamPerc = Application.GetStreamProgressForLevel(name);
			mcLoadingBar.gotoAndStop(Mathf.RoundToInt(streamPerc * 80));
			yield return new WaitForEndOfFrame();
		}

		// The parent object is told a new level is about to load before LoadLevelAsync replaces
		// the scene.
		transform.parent.SendMessage("OnLoadNewLevel");

		AsyncOperation asyncOp = Application.LoadLevelAsync(name);

		while (!asyncOp.isDone)
		{
			// The async load fills the remaining 20 frames; for example, progress 0.5 gives frame
			// 90, so the bar ends near 100.
			mcLoadingBar.gotoAndStop(80 + Mathf.RoundToInt(asyncOp.progress * 20));
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("LOAD LEVEL FINITA" + name);
		yield return new WaitForEndOfFrame();
		
        // startLevelMsg is read here and on the next line before State changes, because leaving
        // Loading runs OnLoadingExit, which sets it to null.
        GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers", startLevelMsg);
		
		if (startLevelMsg.goToStartPage)
		{
			State = StartPage;
		}
		else
		{
			State = IngamePage;
		}
        
	}

	/// <summary>
	/// Shows the loading page with every nav, menu and back button hidden, resets the bar, then
	/// starts the streaming coroutine for the level named by the pending message.
	/// </summary>
	private void OnLoadingEnter(FSMObject self, float time)
	{
		InitOffgame("loading");

		// Offgame Buttons
		btBack = mcOffgame.getChildByName<MovieClip>("btBack");
		HideNavBarButtons(mcOffgame);
		btMenu.visible = false;
		
		btBack.visible = false;
		
		mcLoadingBar = mcOffgame.getChildByName<MovieClip>("mcLoadBar");
		mcLoadingBar.gotoAndStop(1);

		// LevelNames[startLevelMsg.levelIndex] needs an index inside LevelNames; an out-of-range
		// index throws before loading starts.
		StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
	}

	private void OnLoadingExec(FSMObject self, float time)
	{
	}

	/// <summary>
	/// Removes the loading page and clears the pending message once LoadLevel has moved to the next
	/// state.
	/// </summary>
	private void OnLoadingExit(FSMObject self, float time)
	{
		stage.removeChild(mcOffgame);
		startLevelMsg = null;
	}

	/// <summary>
	/// Builds a full-screen black fade over a loading page whose bar is already full, and leaves
	/// the fade on its "fadeout" label until PlayFade runs it.
	/// </summary>
	private void InitFade()
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        
		Debug.Log("INIT FADE" + stage);

		mcBlackFade = new MovieClip("Flash/Utils.swf:mcBlackFadeClass");
		mcBlackFade.x = -1;
		mcBlackFade.y = -1;
		// The fade clip is scaled by screen size divided by 3.8; for example, an 800-pixel-wide
		// screen gives scaleX of about 210.5.
		mcBlackFade.scaleX = Screen.width / 3.8f;
		mcBlackFade.scaleY = Screen.height / 3.8f;
        
        if (stage != null)
        {
            stage.addChild(mcBlackFade);
			InitOffgame("loading");
	
			// Offgame Buttons
			btBack = mcOffgame.getChildByName<MovieClip>("btBack");
			HideNavBarButtons(mcOffgame);
			btMenu.visible = false;
			
			btBack.visible = false;
			
			mcLoadingBar = mcOffgame.getChildByName<MovieClip>("mcLoadBar");
			// Frame 100 is the bar's end, so this loading page appears complete.
			mcLoadingBar.gotoAndStop(100);

        }
		
		mcBlackFade.gotoAndStop("fadeout");
	}

	/// <summary>
	/// Plays the fade from one label and uses a frame script at the other label to stop it and take
	/// it off the stage.
	/// </summary>
	private void PlayFade(string labelToPlay, string labelToStop)
	{
		mcBlackFade.gotoAndStop(labelToPlay);
		mcBlackFade.play();
		mcBlackFade.addFrameScript(labelToStop, StopFade);
	}


	/// <summary>
	/// Stops the fade and removes it from the stage, so each fade clip is used for a single run.
	/// </summary>
	void StopFade(CEvent evt)
	{
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.stop();
		stage.removeChild(mc);
	}

	// OFFGAME > START PAGE
	private void OnStartEnter(FSMObject self, float time)
	{
        // Builds the start page: mode buttons drawn locked or unlocked from player data, and a
        // hidden help overlay created from the offgame clip. The nav bar is bound last, so its
        // buttons belong to the start page. It also resets the reward-page flags and the fail
        // counter.
        Debug.Log("startpage enter");
		soundsManager.SendMessage("StopMusicSource");
        
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        
		mcStartpage = new MovieClip("Flash/prokicker.swf:mcStartpageClass");
		mcStartpage.gotoAndStop("start");
		stage.addChild(mcStartpage);

		// Clearing this here means a gold plate shown earlier is not carried over to the next
		// reward page.
		hasShownGoldBar = false;

	
		fromBackButton = false;
        
		// Select Level Buttons
		btHighscore = mcStartpage.getChildByName<MovieClip> ("btHighscore");
		btCollege = mcStartpage.getChildByName<MovieClip> ("btCollege");
		btPro = mcStartpage.getChildByName<MovieClip> ("btPro");
		btEndurance = mcStartpage.getChildByName<MovieClip> ("btEndurance");
		btMoreGames = mcStartpage.getChildByName<MovieClip> ("btMoreGames");
		btHighscore.visible = false;

		mcNorronorLogo = mcStartpage.getChildByName<MovieClip>("mcNorronor");
		mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);

		SetupOffgameButton(btHighscore);
		SetupOffgameButton(btCollege, "COLLEGE");
		SetupOffgameButton(btPro, "PRO");
		SetupOffgameButton(btEndurance, "ENDURANCE");
		SetupOffgameButton(btMoreGames, "MORE GAMES");
        
        SetButtonState(btMoreGames, "up", "MORE GAMES", buttonsWidth, false, true);
        SetButtonState(btCollege, "up", "COLLEGE", buttonsWidth, false, true);
        
        // Locked modes start in the ghost state "gh"; hovering then shows the unlock hint through
        // OnOffgameBtnsEnter.
        if (!playerData.ProUnlocked())
        {
            SetButtonState(btPro, "gh", "PRO", buttonsWidth, false, true);
        }
        else
        {
            SetButtonState(btPro, "up", "PRO", buttonsWidth, false, true);
        }
        
        if (!playerData.EnduranceUnlocked())
        {
            SetButtonState(btEndurance, "gh", "ENDURANCE", buttonsWidth, false, true);
        }
        else
        {
            SetButtonState(btEndurance, "up", "ENDURANCE", buttonsWidth, false, true);
        }
        
        // INIT help page behind FKStartPage
		InitOffgame("help");
        mcOffgame.visible = false;
        btBack = mcOffgame.getChildByName<MovieClip>("btBack");
        SetupOffgameButton(btBack, "BACK");
        SetButtonState(btBack, "up", "BACK", 84, false, true);

		// InitOffgame("help") bound the nav bar fields to the help overlay's buttons, so they are
		// bound again here to the start page's own buttons.
		InitNavBarButtons(mcStartpage);
        
		Debug.Log ("FREEZO QUI");
        soundsManager.SendMessage("PlayOffgameMusic");

		// Reset to 3 here; OnIngameEnter later sets it to the icon count minus one.
		ballCounter = 3;

	}

	private void OnStartExec(FSMObject self, float time)
	{
	}
    
	/// <summary>
	/// Removes both the start page and the hidden help overlay built on entry.
	/// </summary>
	private void OnStartExit(FSMObject self, float time)
	{
	    stage.removeChild(mcStartpage);
        stage.removeChild(mcOffgame);
	}

	// OFFGAME > REWARD PAGE
	private void OnRewardEnter(FSMObject self, float time
		)
	{
		// Builds the reward page. On a finished College or Pro run it unlocks the next mode, then
		// computes the score for the current game type, updates the stored best score when it is
		// beaten, and saves.
		Debug.Log("ON REWARD ENTER");
		soundsManager.SendMessage("EnableIngameSounds", false);
		
		// Coming back from the help page's back button keeps sound sources playing; any other
		// entry stops them.
		if (!fromBackButton)
		{
			soundsManager.SendMessage("StopAllSources");
		}
        
		int ingameBallsSaved = 0;
        
		InitOffgame("reward");
        
		tfLevelLabel = mcOffgame.getChildByName<TextField>("tfLevelLabel");
		tfCurrentScore = mcOffgame.getChildByName<TextField>("tfCurrentScore");
		tfTimeSavedLabel = mcOffgame.getChildByName<TextField>("tfTimeSavedLabel");
		tfTimeSavedTime = mcOffgame.getChildByName<TextField>("tfTimeSavedTime");
		tfTimeSavedScore = mcOffgame.getChildByName<TextField>("tfTimeSavedScore");
		tfRecord = mcOffgame.getChildByName<TextField>("tfRecord");
		tfTotalScore = mcOffgame.getChildByName<TextField>("tfTotalScore");
		tfBestLabel = mcOffgame.getChildByName<TextField>("tfBestLabel");
		tfBestScore = mcOffgame.getChildByName<TextField>("tfBestScore");
		tfBallsSavedLabel = mcOffgame.getChildByName<TextField>("tfBallsSavedLabel");
		tfBallsSavedScore = mcOffgame.getChildByName<TextField>("tfBallsSavedScore");
		mcBallsSaved = mcOffgame.getChildByName<MovieClip>("mcBallsSaved");

		btContinue = mcOffgame.getChildByName<MovieClip> ("btContinue");
		SetupOffgameButton(btContinue, "CONTINUE");
        SetButtonState(btContinue, "up", "CONTINUE", 110, false, true);
		
		tfCurrentScore.text = currentLevelScore.ToString();
		tfRecord.visible = false;
		
		// Finishing College unlocks Pro, and finishing Pro unlocks Endurance, each only if not
		// already unlocked. Each unlock is saved right away.
		bool newUnlockPro = gameManager.GameType == FKGameManager.GameTypes.College && gameManager.GameOverType == FKGameManager.GameOverTypes.Finished && !playerData.ProUnlocked();
		bool newUnlockEndur = gameManager.GameType == FKGameManager.GameTypes.Pro && gameManager.GameOverType == FKGameManager.GameOverTypes.Finished && !playerData.EnduranceUnlocked();

		if (newUnlockPro)
		{
			playerData.UnlockPro();
			playerData.Save();
		}

		if (newUnlockEndur)
		{
			playerData.UnlockEndurance();
			playerData.Save();
		}

		// hasShownGoldBar keeps the plate on screen when the reward page is built again through
		// the back button, after the unlock itself has already been saved.
		bool showGoldPlate = hasShownGoldBar || newUnlockPro || newUnlockEndur;
		
		if (showGoldPlate)
		{
			Debug.Log("show gold plate" + playerData.ProUnlocked() + "skldalj" + playerData.EnduranceUnlocked());
			Debug.Log("show gold plate" + playerData.ProUnlocked() + "skldalj" + playerData.EnduranceUnlocked());
			ShowGoldPlate();
		}
		else
		{
			HideGoldPlate();
		}
        
		
		switch (gameManager.GameType)
		{
			case FKGameManager.GameTypes.College:
				tfLevelLabel.text = "COLLEGE";
				tfTimeSavedLabel.text = "TIME SAVED BONUS";
				tfTimeSavedTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
				// The cast applies before the multiplication, so any fraction in GameplayTime is
				// dropped first: a value of 12.7 gives 120.
				timeSavedScore = (int)gameManager.GameplayTime * 10;
				tfTimeSavedScore.text = timeSavedScore.ToString();
				tfBallsSavedLabel.text = "BALLS SAVED BONUS";
                mcBallsSaved.gotoAndStop(gameManager.GetBalls() + 1);
                Debug.Log("LE PALLE NEL MANAGER SONO: " + gameManager.GetBalls() + " E QUELLE DI INTERFACCIA SONO INVECE: " + ballCounter);

                // Each remaining fail icon is worth 200. ballCounter 2 means three icons are left,
                // giving 600.
                ingameBallsSaved = (ballCounter + 1) * 200;
				tfBallsSavedScore.text = ingameBallsSaved.ToString();
				// For example, a time bonus of 120, a balls bonus of 600 and a level score of 1500
				// give a total of 2220.
				totalGameScore = timeSavedScore + ingameBallsSaved + currentLevelScore;
				
				if (playerData.GetCollegeTotalScore() < totalGameScore)
				{
					tfRecord.visible = true;
					playerData.SetCollegeTotalScore(totalGameScore);
					tfBestScore.text = totalGameScore.ToString();
				}
				else
				{
					tfBestScore.text = playerData.GetCollegeTotalScore().ToString();
				}
				
				break;
			
			case FKGameManager.GameTypes.Pro:
				tfLevelLabel.text = "PRO";
				tfTimeSavedLabel.text = "TIME SAVED BONUS";
				tfTimeSavedTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
				timeSavedScore = (int)gameManager.GameplayTime * 10;
				tfTimeSavedScore.text = timeSavedScore.ToString();
				tfBallsSavedLabel.text = "BALLS SAVED BONUS";
				mcBallsSaved.gotoAndStop(gameManager.GetBalls() + 1);
				Debug.Log("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF PALLE " + (gameManager.GetBalls() + 1));

				ingameBallsSaved = (ballCounter + 1) * 200;
				tfBallsSavedScore.text = ingameBallsSaved.ToString();
				totalGameScore = timeSavedScore + ingameBallsSaved + currentLevelScore;
				
				if (playerData.GetProTotalScore() < totalGameScore)
				{
					tfRecord.visible = true;
					playerData.SetProTotalScore(totalGameScore);
					tfBestScore.text = totalGameScore.ToString();
				}
				else
				{
					tfRecord.visible = false;
					tfBestScore.text = playerData.GetProTotalScore().ToString();
				}
				
				break;
			
			case FKGameManager.GameTypes.Infinite:
				tfLevelLabel.text = "ENDURANCE";
				tfTimeSavedLabel.text = "SESSIONS";
				// Endurance counts completed sessions as the current session minus one, at 100
				// each. Session 4 shows 3 and 300.
				tfTimeSavedScore.text = ((gameManager.GetSession() - 1) * 100).ToString();
				tfTimeSavedTime.text = (gameManager.GetSession() - 1).ToString();
				tfBallsSavedLabel.visible = false;
				mcBallsSaved.gotoAndStop(1);
				tfBallsSavedScore.visible = false;
				totalGameScore = currentLevelScore + ((gameManager.GetSession() - 1) * 100);
				
				if (playerData.GetEnduranceTotalScore() < totalGameScore)
				{
					tfRecord.visible = true;
					playerData.SetEnduranceTotalScore(totalGameScore);
					tfBestScore.text = totalGameScore.ToString();
				}
				else
				{
					tfRecord.visible = false;
					tfBestScore.text = playerData.GetEnduranceTotalScore().ToString();
				}
                
				
				break;
		}
        
		mcOffgame.getChildByName<TextField>("tfCurrentScoreLabel").text = "CURRENT SCORE";
		tfCurrentScore.text = currentLevelScore.ToString();
		
		mcOffgame.getChildByName<TextField>("tfTotalScoreLabel").text = "TOTAL SCORE";
		tfTotalScore.text = totalGameScore.ToString();
        
		tfBestLabel.text = "BEST SCORE";
		
		// Saving here stores any new best score set in the switch above.
		playerData.Save();
        
		soundsManager.SendMessage("PlayOffgameMusic");
	}

	private void OnRewardExec(FSMObject self, float time
		)
	{
		// Space works as a keyboard shortcut for the continue button.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			State = StartPage;
		}
	}
    
	private void OnRewardExit(FSMObject self, float time)
	{
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		Debug.Log("ON REWARD EXIT");
	}
    
	/// <summary>
	/// Sets the flag so a later rebuild of the reward page still shows the plate. The message names
	/// Pro after a College run and Endurance for any other game type.
	/// </summary>
	private void ShowGoldPlate()
	{
		Debug.Log("SHOW GOLD PLATE" + hasShownGoldBar);
		hasShownGoldBar = true;
		
		mcGoldPlate = mcOffgame.getChildByName<MovieClip>("mcGoldPlate");
		TextField tfUnlockMode = mcGoldPlate.getChildByName<TextField>("tfUnlockMode");

        if (gameManager.GameType == FKGameManager.GameTypes.College)
        {
		   tfUnlockMode.text = "PRO MODE UNLOCKED!";            
        }
        else
        {
			tfUnlockMode.text = "ENDURANCE MODE UNLOCKED!";
		}
	}
    
	/// <summary>
	/// Clears the flag and hides the plate and its text.
	/// </summary>
	private void HideGoldPlate()
	{
		hasShownGoldBar = false;
		mcGoldPlate = mcOffgame.getChildByName<MovieClip>("mcGoldPlate");
		TextField tfUnlockMode = mcGoldPlate.getChildByName<TextField>("tfUnlockMode");
		mcGoldPlate.visible = false;
		tfUnlockMode.visible = false;
	}

	// INGAME/OFFGAME
	public void InitNavBarButtons(MovieClip mc)
	{
		// Binds the shared sound and help button fields to the given clip's children and wires
		// their handlers. Whichever clip was passed last owns these fields, and the help button is
		// treated as enabled again.
		Debug.Log("INIT BAV BAR BUTTONS" + mc);
		btSoundOff = mc.getChildByName<MovieClip> ("btSoundOff");
		btSoundOn = mc.getChildByName<MovieClip> ("btSoundOn");
		btHelp = mc.getChildByName<MovieClip> ("btHelp");
		SetupButton(btHelp);
		btHelpEnabled = true;
		SetupButton(btSoundOff);
		SetupButton(btSoundOn);
		// The visible sound button shows the current state: btSoundOn while sounds are active,
		// btSoundOff while muted.
		btSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btSoundOff.visible = !(SoundsManager.Instance.SoundsActive);
	}

	/// <summary>
	/// Works on the buttons bound by the last InitNavBarButtons call, not on the clip passed in.
	/// </summary>
	public void HideNavBarButtons(MovieClip mc)
	{
		btHelp.visible = btSoundOn.visible = btSoundOff.visible = false;
	}

	// INGAME/OFFGAME

	public void InitIngamePopup()
	{
		// Binds the big in-game popup and its buttons, then hides it until ShowPopup uses it. This
		// has to run before any ShowPopup call.
		mcPopupIngame = mcIngame.getChildByName<MovieClip> ("mcPopupIngame");
		btYes = mcPopupIngame.getChildByName<MovieClip> ("btYes");
		btNo = mcPopupIngame.getChildByName<MovieClip> ("btNo");
		btPlayPopup = mcPopupIngame.getChildByName<MovieClip> ("btPlayPopup");
		SetupButton(btYes);
		SetupButton(btNo);
		SetupButton(btPlayPopup);
		mcPopupIngame.visible = false;
	}

	/// <summary>
	/// Any name containing "tutorial" counts, so both "tutorial" and "first_tutorial" are treated
	/// as tutorials.
	/// </summary>
	protected bool IsAPopupTutorial(string name)
	{
		return (name.IndexOf("tutorial") > -1);
	}

	/// <summary>
	/// firstTime pushes the name and pauses the master time source for non-tutorial popups; a
	/// redisplay skips both. The display then uses either the big popup at the frame with the
	/// popup's name, the big popup's help frame for first_tutorial, or the small tutorial popup,
	/// and fills in that popup's text.
	/// </summary>
	protected void ShowPopup(string name, bool firstTime)
	{
		Debug.Log("ShowPopup(" + name + ", " + firstTime + ")");

		if (firstTime)
		{
			popups.AddLast(name);
			if (!IsAPopupTutorial(name))
			{ 
				TimeManager.Instance.MasterSource.Pause();
			}
		}

		// Tutorial popups leave time running and only change which panel is visible.
		if(IsAPopupTutorial(name))
		{
			if ("first_tutorial" == name)
			{
				mcPopupIngame.gotoAndStop("help");
				mcPopupIngame.visible = true;
				mcPopupTutorialSmall.visible = false;
			}
			else
			{
				mcPopupIngame.visible = false;
				mcPopupTutorialSmall.visible = true;
			}
		}
		else
		{
			mcPopupIngame.gotoAndStop(name);
			mcPopupIngame.visible = true;
			mcPopupTutorialSmall.visible = false;
		}
	    
		switch (name)
		{
			case "paused":
				btPlayPopup.visible = true;
				mcPopupIngame.getChildByName<TextField>("tfPopup").text = "GAME PAUSED";
				break;
				
			case "quit":
				btPlayPopup.visible = false;
				mcPopupIngame.getChildByName<TextField>("tfPopup").text = "QUIT THE GAME?";
				break;
				
			case "help":
			case "first_tutorial":
				mcPopupIngame.getChildByName<TextField>("tfHelp").text = "AIM WITH";
					mcPopupIngame.getChildByName<TextField>("tfInstructions").text = "PRESS AND HOLD";
					mcPopupIngame.getChildByName<TextField>("tfInstructions2").text = "TO CHOOSE POWER";
	
				break;
				
			case "tutorial":
				mcPopupTutorialSmall.getChildByName<TextField>("tfInstructionsEndurance").visible = (gameManager.GameType == FKGameManager.GameTypes.Infinite);
				mcPopupTutorialSmall.getChildByName<TextField>("tfInstructions3").visible = (gameManager.GameType != FKGameManager.GameTypes.Infinite);
				break;
		}

		// The help button is disabled while a tutorial is showing; RemovePopup enables it again
		// when the tutorial is popped.
		if (IsAPopupTutorial(name))
		{
			EnableBtnHelp(false);
		}
	}
	
	/// <summary>
	/// Shows a pop up
	/// </summary>
	/// <description>If the name was already on display, redisplay it considering the new arrival.</description>
	/// <param name="name"></param>
	public void ShowPopup(string name)
	{
        // An existing entry is moved to the top without another pause, which keeps one pause per
        // stack entry.
        LinkedListNode<string> popup = popups.Find(name);
		if (popup != null)
        {
			popups.Remove(popup);
			popups.AddLast(popup);
			ShowPopup(name, false);
        }
		else 
		{
			ShowPopup(name, true);
		}
	}

	/// <summary>
	/// Removes the last popup.
	/// </summary>
	/// <returns></returns>
	public string RemovePopup()
	{
		// Returns null on an empty stack. Callers such as RemoveAllPopupsExceptTutorial and the
		// btYes handler use that null to stop looping.
		if (popups.Count == 0)
		{
			return null;
		}

		string removedPopup = popups.Last.Value;
		popups.RemoveLast();

		// The big popup is hidden first; if anything remains on the stack, the new top is shown
		// again below.
		mcPopupIngame.visible = false;

		switch (removedPopup)
		{
			case "paused":
				btPlayPopup.visible = false;
				break;
				
			case "tutorial":
				mcPopupTutorialSmall.visible = false;
				break;
		}

		// Resumes time once for each non-tutorial popup removed, matching the single pause made
		// when it was pushed.
		if (!IsAPopupTutorial(removedPopup))
		{ 
			TimeManager.Instance.MasterSource.Resume();
		}

		if (IsAPopupTutorial(removedPopup))
		{
			EnableBtnHelp(true);
		}

		// The popup underneath becomes visible again without being pushed a second time.
		if (popups.Count > 0)
		{
			ShowPopup(popups.Last.Value, false);
		}

		return removedPopup;
	}
	
	/// <summary>
	/// Puts a button on its "up" frame and registers the down, enter and leave handlers.
	/// DisableButton undoes this.
	/// </summary>
	public void SetupButton(MovieClip mc)
	{
		mc.gotoAndStop("up");
		mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
		mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
	}
	
	/// <summary>
	/// Removes the three handlers and shows the ghost frame, so the button stays visible but does
	/// nothing.
	/// </summary>
	public void DisableButton(MovieClip mc)
	{
		mc.removeEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
		mc.removeEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		mc.removeEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
		mc.gotoAndStop("gh");
	}
	
	/// <summary>
	/// Creates a text flyer with its text and shadow set, plays it at x 336 and the given y, and
	/// tracks it until its end label removes it.
	/// </summary>
	public void CreateTextFlyier(string txt, int y)
	{
		MovieClip mcSvolaz = new MovieClip("Flash/prokicker.swf:mcSvolazClass");
		mcSvolaz.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfText").text = txt;
		mcSvolaz.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfTextShadow").text = txt;
		// Index 0 puts the flyer behind every other child of the stage.
		stage.addChildAt(mcSvolaz, 0);
        mcSvolaz.x = 336;
        mcSvolaz.y = y;
        mcSvolaz.gotoAndPlay(1);
        flyiersList.Add(mcSvolaz);
        mcSvolaz.addFrameScript("end", StopTextFlyier);
	}
    
	public void CreateBadFlyier(string txt, int y)
	{
		MovieClip mcSvolaz = new MovieClip("Flash/prokicker.swf:mcSvolazMissClass");
		mcSvolaz.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfText").text = txt;
		mcSvolaz.getChildByName<MovieClip>("mcSvolazText").getChildByName<TextField>("tfTextShadow").text = txt;
		stage.addChildAt(mcSvolaz, 0);
        mcSvolaz.x = 336;
        mcSvolaz.y = y;
        mcSvolaz.gotoAndPlay(1);
        flyiersList.Add(mcSvolaz);
        mcSvolaz.addFrameScript("end", StopTextFlyier);
	}
	
	public void StopTextFlyier(CEvent evt)
	{
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("end");
		mc.visible = false;
		// The text flyer leaves the stage and the list when its animation ends.
		stage.removeChild(mc);
		flyiersList.Remove(mc);
	}
	
	/// <summary>
	/// Combo flyers use a fixed position, show "X" followed by the combo number, and store the
	/// number in comboString.
	/// </summary>
	public void CreateComboFlyier(string txt, int combo)
	{
		MovieClip mcSvolaz = new MovieClip("Flash/prokicker.swf:mcSvolazComboClass");
		mcSvolaz.getChildByName<MovieClip>("mcSvolazTextCombo").getChildByName<TextField>("tfTextOrange").text = "X" + combo;
		mcSvolaz.getChildByName<MovieClip>("mcSvolazTextCombo").getChildByName<TextField>("tfTextOrangeShadow").text = "X" + combo;
		mcSvolaz.getChildByName<MovieClip>("mcSvolazTextCombo").getChildByName<TextField>("tfText").text = txt;
		mcSvolaz.getChildByName<MovieClip>("mcSvolazTextCombo").getChildByName<TextField>("tfTextShadow").text = txt;
		comboString = combo.ToString();
		stage.addChildAt(mcSvolaz, 0);
		mcSvolaz.x = 254;
		mcSvolaz.y = 350;
		mcSvolaz.gotoAndPlay(1);
		flyiersList.Add(mcSvolaz);
		mcSvolaz.addFrameScript("end", StopFlyier);
	}
	
	public void StopFlyier(CEvent evt)
	{
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("end");
		mc.visible = false;
		// The combo flyer leaves the stage and the list when its animation ends.
		stage.removeChild(mc);
		flyiersList.Remove(mc);
	}
	
	/// <summary>
	/// Toggles only the score and time labels and values; HideShowIngame covers the rest of the
	/// HUD.
	/// </summary>
	public void SetIngameInterfaceVisibility(bool visible = true)
	{
		tfScoreLabel.visible = visible;
		tfScore.visible = visible;
        
		tfTimeLabel.visible = visible;
		tfTime.visible = visible;
	}
    
    
	/// <summary>
	/// Stops every tracked flyer so it freezes in place while the game is paused.
	/// </summary>
	private void PauseFlyiers()
	{
		if (flyiersList.Count > 0)
		{
			foreach(MovieClip flyier in flyiersList)
			{
				flyier.stop();
			}
		}
	}
	
	private void UnpauseFlyiers()
	{
		if (flyiersList.Count > 0)
		{
			foreach(MovieClip flyier in flyiersList)
			{
				flyier.play();
			}
		}
	}

	/// <summary>
	/// Changes listeners only when the requested state differs from the current one, so setup and
	/// disable calls stay paired.
	/// </summary>
	private void EnableBtnHelp(bool _enable)
	{
		if (btHelpEnabled != _enable)
		{
			if (_enable)
			{
				SetupButton(btHelp);
			}
			else
			{
				DisableButton(btHelp);
			}
			
			btHelpEnabled = _enable;
		}
	}
    
	/// <summary>
	/// Builds the in-game page. It freezes level objects, starts a new session, fetches the level's
	/// input and managers, binds the popups and shows a tutorial, creates the power and ghost
	/// arrows, binds HUD fields, and applies the current level setup. It then adds three fail icons
	/// and the play, pause and quit buttons, and ends with the HUD hidden.
	/// </summary>
	private void OnIngameEnter(FSMObject self, float time)
	{
		Debug.Log("<<<<<<<<<< INGAME PAGE >>>>>>>>>>");
		mcIngame = new MovieClip("Flash/prokicker.swf:mcIngameClass");
		
		InitNavBarButtons(mcIngame);

		// FreezeAll is broadcast to every object under the level root.
		LevelRoot.Instance.gameObject.BroadcastMessage("FreezeAll");
		gameManager.SendMessage("NewSession");
		
		currentLevelScore = 0;
		firstKick = true;
		soundsManager.SendMessage("EnableIngameSounds", true);
		speaker.SendMessage("PlayIntro");
		
		// These lookups run after the level scene has loaded, so they find the components of the
		// current scene.
		inputs = LevelRoot.Instance.GetComponent<FKInputs>();
		levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();
		speaker = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSpeakerSoundsManager>();
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
		stage.addChild (mcIngame);
		flyiersList = new List<MovieClip>();
	
		mcNorronorLogo = mcIngame.getChildByName<MovieClip>("mcNorronorLogo");
		mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);

		mcHud = mcIngame.getChildByName<MovieClip>("mcHud");
		
		// Both popup panels must be bound before the ShowPopup call below, which uses the big and
		// the small popup.
		InitIngamePopup();
        
            mcPopupTutorialSmall = mcIngame.getChildByName<MovieClip> ("mcPopupTutorialSmall");
            btPlayTutorialSmall = mcPopupTutorialSmall.getChildByName<MovieClip> ("btPlayTutorial");
            mcPopupTutorialSmall.getChildByName<TextField>("tfInstructions").text = "KICK WITH";
            mcPopupTutorialSmall.getChildByName<TextField>("tfInstructions3").text = "HIT THE YELLOW AREA";
            mcPopupTutorialSmall.getChildByName<TextField>("tfInstructionsEndurance").visible = false;
		SetupButton(btPlayTutorialSmall);


		// First time ever, we display the original popup
		if (playerData.FirstTutorialShown())
		{
			// A player who has finished the first tutorial gets the small tutorial popup, which
			// does not pause time. Otherwise first_tutorial is shown in the big help frame.
			ShowPopup("tutorial");
		}
		else
		{
			ShowPopup("first_tutorial");
		}

		mcPowerPointer = mcIngame.getChildByName<MovieClip> ("mcPowerPointer");
		mcPointerAnim = mcPowerPointer.getChildByName<MovieClip> ("mcPointerAnim");

		// Both arrows are created here and added to the in-game clip, so they go away when that
		// clip is removed in OnIngameExit.
		mcArrowPower = new MovieClip("Flash/prokicker.swf:mcArrowPowerClass"); 
		mcIngame.addChild(mcArrowPower);

        mcArrowGh = new MovieClip("Flash/prokicker.swf:mcArrowGhClass");
        mcIngame.addChild(mcArrowGh);
        
        mcArrowPower.x = arrowPowerStartX;
        mcArrowPower.y = arrowPowerStartY;
        
		mcArrowGh.x = arrowGhStartX;
		mcArrowGh.y = arrowGhStartY;
        mcArrowGh.visible = false;
	
		arrowPowerMovingY = arrowPowerStartY;
		arrowGhMovingX = arrowGhStartX;
		arrowGhMovingY = arrowGhStartY;
        
		mcEffect = mcIngame.getChildByName<MovieClip> ("mcEffect");
		mcEffectAnim = mcEffect.getChildByName<MovieClip> ("mcEffectAnim");
		
		tfPower = mcIngame.getChildByName<TextField> ("tfPower");
		tfPowerShadow = mcIngame.getChildByName<TextField> ("tfPowerShadow");
		mcWindArrow = mcIngame.getChildByName<MovieClip> ("mcWindArrow");
		tfWindLabel = mcIngame.getChildByName<TextField> ("tfWindLabel");
		tfWindLabelShadow = mcIngame.getChildByName<TextField> ("tfWindLabelShadow");
		tfWindSpeed = mcIngame.getChildByName<TextField> ("tfSpeed");
		tfTimeLabel = mcIngame.getChildByName<TextField> ("tfTimeLabel");
		tfTimeLabelShadow = mcIngame.getChildByName<TextField> ("tfTimeLabelShadow");
		tfBallsLabel = mcIngame.getChildByName<TextField> ("tfBallsLabel");
        tfBallsLabel.text = "FAILS LEFT";
		tfBallsLabelShadow = mcIngame.getChildByName<TextField> ("tfBallsLabelShadow");
        tfBallsLabelShadow.text = "FAILS LEFT";
        
		mcTime = mcIngame.getChildByName<MovieClip> ("mcTime");
		mcTime.gotoAndStop(1);
		tfTime = mcTime.getChildByName<TextField> ("tfTime");
		tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);

		tfScoreLabel = mcIngame.getChildByName<TextField> ("tfScoreLabel");
		tfScoreLabelShadow = mcIngame.getChildByName<TextField> ("tfScoreLabelShadow");
		tfScore = mcIngame.getChildByName<TextField> ("tfScore");
		tfScore.text = "0";
		tfSessionLabel = mcIngame.getChildByName<TextField> ("tfSessionLabel");
		tfSessionLabelShadow = mcIngame.getChildByName<TextField> ("tfSessionLabelShadow");
		tfSession = mcIngame.getChildByName<TextField> ("tfSession");
		tfComboLabel = mcIngame.getChildByName<TextField> ("tfComboLabel");
		tfComboLabelShadow = mcIngame.getChildByName<TextField> ("tfComboLabelShadow");
		tfCombo = mcIngame.getChildByName<TextField> ("tfCombo");
        
		// Must run after the wind, speed and effect fields are bound. Because firstKick was just
		// set to true, this call uses up the flag and places no ghost arrow.
		OnSetup(this.levelsManager.CurrentLevelSetup);
        
		// Stops the effect animation that OnSetup may have started, along with the pointer clips.
		mcPointerAnim.stop();
		mcPowerPointer.stop();
		mcEffectAnim.stop();

		tfWindLabel.text = "WIND";

		// ballCounter starts as the index of the last icon, so all three icons count as remaining.
		mcBall = new MovieClip[3];
		ballCounter = mcBall.Length - 1;

		// The icons stack downward 34 pixels apart from (645, 165), at y 165, 199 and 233.
		Vector2 ballPos = new Vector2(645, 165);
		for (int i = 0; i < mcBall.Length; ++i)
		{
			mcBall[i] = new MovieClip("Flash/prokicker.swf:mcBallAnimClass");
            mcBall[i].x = ballPos.x;
			mcBall[i].y = ballPos.y + 34 * i;
			mcBall[i].stop();
			mcBall[i].visible = false;
			mcIngame.addChild(mcBall[i]);
		}

		btPlay = mcIngame.getChildByName<MovieClip> ("btPlay");
		btPause = mcIngame.getChildByName<MovieClip> ("btPause");
		btQuit = mcIngame.getChildByName<MovieClip> ("btQuit");
		SetupButton (btPlay);
		SetupButton (btPause);
		SetupButton (btQuit);
		btPlay.visible = false;

		soundsManager.SendMessage("PlayBgSound");

		// The page starts with the HUD hidden; the tutorial popup shown earlier stays visible.
		HideShowIngame (false);
	}
	
	/// <summary>
	/// Sets the visibility of every HUD element and fail icon together. The ghost arrow is hidden
	/// in both cases, and OnSetup shows it again after a shot.
	/// </summary>
	private void HideShowIngame(bool _visible)
	{
		mcHud.visible = _visible;
	    
		mcPowerPointer.visible = _visible;
		mcPointerAnim.visible = _visible;
		mcArrowPower.visible = _visible;
		mcEffectAnim.visible = _visible;
        
		mcWindArrow.visible = _visible;
		tfWindLabel.visible = _visible;
		tfWindLabelShadow.visible = _visible;
		tfWindSpeed.visible = _visible;

		tfScore.visible = _visible;
		tfTime.visible = _visible;
		tfSession.visible = _visible;
		tfCombo.visible = _visible;
		
		tfPower.visible = _visible;
		tfPowerShadow.visible = _visible;

		tfTimeLabel.visible = _visible;
		tfTimeLabelShadow.visible = _visible;

		tfBallsLabel.visible = _visible;
		tfBallsLabelShadow.visible = _visible;

		tfComboLabel.visible = _visible;
		tfComboLabelShadow.visible = _visible;

		tfSessionLabel.visible = _visible;
		tfSessionLabelShadow.visible = _visible;
		
		tfScoreLabel.visible = _visible;
		tfScoreLabelShadow.visible = _visible;

		mcArrowGh.visible = false; 

		for (int i = 0; i < mcBall.Length; ++i)
		{
			mcBall[i].visible = _visible;
		}
	}

	/// <summary>
	/// Removes all popups but tutorial
	/// </summary>
	/// <description>If there's a tutorial, it redisplays it</description>
	private void RemoveAllPopupsExceptTutorial()
	{
		// Pops every popup, resuming time for each non-tutorial one, and remembers a tutorial if
		// one was on the stack. That tutorial is then pushed again as the only entry. For example,
		// [tutorial, paused] becomes [tutorial].
		string tutorialName = null;
		string poppedName = null;
		
		poppedName = RemovePopup();
		// Overwriting tutorialName on each match leaves the lowest tutorial in the stack as the
		// one shown again.
		while (poppedName != null)
		{
			if (IsAPopupTutorial(poppedName))
			{
				tutorialName = poppedName;
			}

			poppedName = RemovePopup();
		}

		// Shown again through ShowPopup, so it is pushed as new; as a tutorial it does not pause
		// time.
		if (tutorialName != null)
		{
			ShowPopup(tutorialName);
		}
	}

	/// <summary>
	/// Refreshes the timer each frame and handles the P key.
	/// </summary>
	private void OnIngameExec(FSMObject self, float time)
	{
		tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);

		// P works as a toggle: when time is paused it clears every popup but the tutorial,
		// otherwise it opens the paused popup. With only a tutorial showing, time is still
		// running, so P pauses.
		if (Input.GetKeyDown(KeyCode.P))
		{
			if (TimeManager.Instance.MasterSource.IsPaused)
			{
				RemoveAllPopupsExceptTutorial();
			}
			else
			{
				ShowPopup("paused");
			}
		}

	}
	
	/// <summary>
	/// Removes live flyers from the stage and clears the list before removing the page clip, then
	/// broadcasts OnReset through the level.
	/// </summary>
	private void OnIngameExit(FSMObject self, float time)
	{
		if (flyiersList.Count > 0)
		{
			foreach(MovieClip flyier in flyiersList)
			{
				flyier.visible = false;
				stage.removeChild(flyier);
			}
		}
		flyiersList.Clear();
	    
		stage.removeChild(mcIngame);
		// OnReset is broadcast to every object under the level root.
		LevelRoot.Instance.BroadcastMessage("OnReset");
	}

	/// <summary>
	/// Handles nav bar and in-game buttons by instance name after moving the button to its "dn"
	/// frame.
	/// </summary>
	private void OnBtnsClick(CEvent evt)
	{
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("dn");

		switch (btn.name)
		{
			// The button that is showing stands for the current state, so clicking btSoundOff
			// turns sound and music on and swaps the buttons.
			case "btSoundOff":
                soundsManager.SendMessage("PlayClick");
				btSoundOff.visible = false;
				btSoundOn.visible = true;
				SoundsManager.Instance.SoundsActive = true;
                SoundsManager.Instance.MusicActive = true;
				break;
			
			case "btSoundOn":
                soundsManager.SendMessage("PlayClick");
				btSoundOff.visible = true;
				btSoundOn.visible = false;
				SoundsManager.Instance.SoundsActive = false;
				SoundsManager.Instance.MusicActive = false;
				break;

			case "btHelp":
                soundsManager.SendMessage("PlayClick");
				// On the start page, help reveals the hidden overlay built in OnStartEnter and
				// moves the nav bar bindings to it. In game it opens the help popup. On other
				// pages the offgame clip jumps to its help frame, and its previous label is kept
				// in currentStateLabel.
				if (State == FKInterface.StartPage)
				{
					mcOffgame.visible = true;
					btBack = mcOffgame.getChildByName<MovieClip>("btBack");
		            InitNavBarButtons(mcOffgame);
					SetupOffgameButton(btBack, "BACK");
		            SetButtonState(btBack, "up", "BACK", 84, false, true);
					btBack.getChildByName<MovieClip>("mcPlayArrow").visible = false;
					
					
					EnableBtnHelp(false);
				}
				else if (State == FKInterface.IngamePage)
				{
					ShowPopup("help");
				}
				else
				{
					currentStateLabel = mcOffgame.currentLabel;
					mcOffgame.gotoAndStop("help");
					InitNavBarButtons(mcOffgame);
					btMenu = mcOffgame.getChildByName<MovieClip> ("btMenu");
					SetupOffgameButton(btMenu);
					
					btBack = mcOffgame.getChildByName<MovieClip> ("btBack");
		            SetupOffgameButton(btBack, "BACK");
		            SetButtonState(btBack, "up", "BACK", 84, false, true);
					btBack.getChildByName<MovieClip>("mcPlayArrow").visible = false;
					
					EnableBtnHelp(false);
				}
				break;
			
			case "btYes":
				// Pops every popup, resuming time for each non-tutorial entry, before leaving for
				// the start page.
				while (RemovePopup() != null) { }
				soundsManager.SendMessage("StopAllSources");
				speaker.SendMessage("StopSpeakerSource");
                State = StartPage;
				break;
			
			case "btNo":
				RemovePopup();
				break;
			
			case "btPlayPopup":
			case "btPlayTutorial":
				// Closing a popup with play tells the level to continue only when the popup closed
				// was a tutorial.
				string removedPopup = RemovePopup();
				if (IsAPopupTutorial(removedPopup))
				{
					LevelRoot.Instance.gameObject.BroadcastMessage("OnInterfacePlayPressed");
				}
                break;
			
			case "btPlay":
				// Closes paused, quit and help popups while leaving any tutorial on screen.
				RemoveAllPopupsExceptTutorial();
				break;
        
			case "btPause":
                soundsManager.SendMessage("PlayClick");
				ShowPopup("paused");
				break;
			
			case "btQuit":
                soundsManager.SendMessage("PlayClick");
				ShowPopup("quit");
				break;
		}
	}

	/// <summary>
	/// The generic hover handlers only switch frames; offgame buttons use OnOffgameBtnsEnter and
	/// OnOffgameBtnsLeave to resize around their text.
	/// </summary>
	private void OnBtnsEnter(CEvent evt)
	{
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("ov");
	}
	
	private void OnBtnsLeave(CEvent evt)
	{
		MovieClip btn = evt.currentTarget as MovieClip;
		btn.gotoAndStop("up");
	}
}
