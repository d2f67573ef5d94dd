/*
 * Runs one play session of a ball-kicking game. It picks the level for each shot, tracks balls,
 * score, combo and the countdown clock, and decides when play ends. OnLevelStarted_Managers must
 * run first, because it looks up the camera, level, ball, input and sound objects that NewSession
 * and NewShot use; Awake fills the interface and texture-shift references. After NewSession and
 * StartGameplay, each shot moves through OnKickRequest (PrepareShot to Shot) and OnShoot, which
 * builds the kick data. OnBallStopped then queues HandleNextShot for Update to run, and
 * HandleNextShot either ends the game or calls NewShot.
 */
using UnityEngine;

public class FKGameManager : MonoBehaviour {
	protected int shotsDone;
	/// <summary>
	/// Count of distinct shots started this session; it starts at 0 and becomes 1 on the first
	/// NewShot, so sessionShots is indexed with currentSessionShot-1.
	/// </summary>
	protected int currentSessionShot;
	/// <summary>
	/// Position in bonusShots and bonusTypes of the next scheduled bonus; NewShot reads it only
	/// outside Infinite mode.
	/// </summary>
	protected int currentBonusShot;
	protected FKBonusManager.BonusTypes currentBonusType;
	
	/// <summary>
	/// Level indices played in order, one per shot; NewShot picks random levels once the count
	/// passes its length.
	/// </summary>
	protected int[] sessionShots;
	/// <summary>
	/// One-based shot numbers that carry a bonus, paired by position with bonusTypes; NewShot
	/// ignores this in Infinite mode and uses every fifth shot instead.
	/// </summary>
	protected int[] bonusShots;
	protected FKBonusManager.BonusTypes[] bonusTypes;
	
	protected bool firstFrame = true;
	protected GameTypes gameType;
	protected FKCameraManager cameraManager;
	protected GameObject door;
	
	protected Vector3 shootDirection;
	
	protected CameraStates cameraStates;
	
	protected GameStates gameState;
	
	protected FKInputs inputs;
	protected FKBall ball;
	
	protected bool repeatShot;
	protected bool firstShot = true;
	
	protected FKBall.KickData lastKickData;
	
	/// <summary>
	/// Seconds left on the clock, counted down in Update and raised by time bonuses and
	/// Infinite-mode target hits.
	/// </summary>
	protected float gameplayTime = 0f;
	
	protected GameOverTypes gameOverType;
	
	/// <summary>
	/// Time at which Update runs HandleNextShot; any value of zero or less means nothing is
	/// pending.
	/// </summary>
	protected float nextBallTime = -1f;
	
	protected int ballCount = 3;
	
	protected FKInterface interfaces;
	protected FKLevelsManager levelsManager;
	
	protected int score;

	/// <summary>
	/// Score multiplier, from 1 up to a cap of 9; a lost ball or a back-plane hit resets it to 1.
	/// </summary>
	protected int comboCounter = 1;

	protected Animation fireworks;
	
	/// <summary>
	/// Level of the last shot, reused on a repeat and used to avoid drawing the same random level
	/// twice in a row.
	/// </summary>
	protected int prevLevelIndex = 0;

	protected bool hasHitBonus = false;
	
	protected bool hurryUpPlayed = false;
	protected bool lastChancePlayed = false;
	protected bool playedTimeOver = false;
	
	/// <summary>
	/// Time the banner texture starts scrolling again; until NewSession sets it, its value of -1
	/// keeps the banner still.
	/// </summary>
	protected float nextBannerMoveTime = -1f;
	protected float nextBannerStopTime = -1f;
	
	protected FKSoundsManager soundsManager;
	protected FKSpeakerSoundsManager speaker;
	
	protected TexShiftManager texShiftManager;
	
	public Material[] crowdMaterials;
	public Material[] bannersMaterials;
	
	
	/// <summary>
	/// Set once the banner has stopped at its half-way offset, so it passes 0.5 on the next move
	/// instead of stopping there again.
	/// </summary>
	protected bool bannerHalf = false;
	

	/// <summary>
	/// Tracks which clock colour was last sent, so each colour change is sent only once.
	/// </summary>
	protected bool timeIsRed = false;
	
	public GameStates GameState{
		get{
			return gameState;
		}
	}
	public bool IsRepeatShot{
		get{
			return repeatShot;
		}
	}
	public FKBall.KickData LastKickData{
		get{
			return lastKickData;
		}
	}
	public float GameplayTime{
		get{
			return gameplayTime;
		}
	}
	public GameTypes GameType{
		get{
			return gameType;
		}
		set{
			gameType = value;
		}
	}
	public bool FirstShot{
		get{
			return firstShot;
		}
	}
	
	public GameOverTypes GameOverType{
		get{
			return gameOverType;
		}
	}
	
	public int GetSession(){
		return currentSessionShot;
	}
	
	public int GetBalls(){
		return ballCount;
	}
	
	/// <summary>
	/// Setting NoBalls does not end play here; Update keeps the clock running and HandleNextShot
	/// acts on it after the ball stops.
	/// </summary>
	private void OnBallLost(){
		ballCount--;
		interfaces.SendMessage("OnBallChanged", ballCount);
		comboCounter = 1;
		UpdateCombo(comboCounter);
		if(ballCount <= 0){
			gameOverType = GameOverTypes.NoBalls;
		}
	}
	
	private void OnMissed(){
		interfaces.CreateTextFlyier("OUT! BALL LOST",300);
		Debug.Log("ON MISSED");
		soundsManager.SendMessage("PlayCrowdBallOut");
	}

	private void OnMissedShort(){
		interfaces.CreateTextFlyier("TOO SHORT! BALL LOST",300);
		soundsManager.SendMessage("PlayCrowdBallOut");
	}
	
	
	/// <summary>
	/// scoreToAdd is the new total, not an increment: with score 300 and combo 3 it becomes 600.
	/// The combo is raised only after scoring and sounds, so this hit uses the old multiplier.
	/// </summary>
	private void OnTargetHit(){
		int scoreToAdd = score + 100 * comboCounter;
		interfaces.CreateTextFlyier("GREAT SHOT!",305);
		if(comboCounter <= 1){
			interfaces.CreateTextFlyier("100",354);
		} 
		else {
			interfaces.CreateComboFlyier("100", comboCounter);
		}
		UpdateScore(scoreToAdd);
		soundsManager.SendMessage("PlayCrashPoints");
		// Only values 1 to 9 appear, matching the cap on comboCounter.
		switch(comboCounter){
		case 1:
		case 2:
			soundsManager.SendMessage("PlayCrowdExult");
			break;
		case 3:
		case 4:
			soundsManager.SendMessage("PlayCrowdCombo", 1);
			break;
		case 5:
		case 6:
			soundsManager.SendMessage("PlayCrowdCombo", 2);
			break;
		case 7:
		case 8:
		case 9:
			soundsManager.SendMessage("PlayCrowdCombo", 3);
			break;
		}
		speaker.SendMessage("PlayComboSounds", comboCounter);
		comboCounter++;
		comboCounter = Mathf.Min(comboCounter, 9);
		UpdateCombo(comboCounter);
		// The flyer shows +10sec but 10.5 seconds are added; clearing Timeout lets the clock in
		// Update run again.
		if(gameType == GameTypes.Infinite){
			float timeExtra = 10f;
			gameplayTime += timeExtra + 0.5f;
			if(gameOverType == GameOverTypes.Timeout){
				gameOverType = GameOverTypes.None;
			}
			interfaces.CreateTextFlyier("+" + timeExtra + "sec",400);
		}
		PlayFireworks();
	}
	
	private void AnimateCrowd(){
		texShiftManager.AddMaterial(crowdMaterials[0], 0.3f, new Vector2(0f, 0.5f), false);
		texShiftManager.AddMaterial(crowdMaterials[1], 0.3f, new Vector2(0f, -0.5f), false);
	}
	
	private void StopCrowd(){
		texShiftManager.RemoveMaterial(crowdMaterials[0]);
		texShiftManager.RemoveMaterial(crowdMaterials[1]);
	}
	
	private void PlayFireworks(){
		soundsManager.SendMessage("PlayFireworksSounds");
		fireworks.Play();
	}
	
	/// <summary>
	/// A back-plane hit loses the combo but not a ball.
	/// </summary>
	private void OnBackPlaneHit(){
		comboCounter = 1;
		UpdateCombo(comboCounter);
		soundsManager.SendMessage("PlayCrowdNoPoints");
		speaker.SendMessage("PlayNoten");
	}
	
	/// <summary>
	/// A ball bonus is capped at 3 balls. A time bonus adds 15 seconds, or 20 in Infinite mode, and
	/// clears a pending Timeout.
	/// </summary>
	private void OnBonusHit(FKBonusManager.BonusTypes bonusType){
		Debug.Log("on bonus hit" + bonusType);
		hasHitBonus = true;
		int offset = 400;
		switch(bonusType){
		case FKBonusManager.BonusTypes.Ball:
			ballCount++;
			ballCount = Mathf.Clamp(ballCount, 0, 3);
			interfaces.SendMessage("OnBallChanged",ballCount);
			soundsManager.SendMessage("PlayBonusBall");
			speaker.SendMessage("PlayExtraBonusBall");
			if(gameType == GameTypes.Infinite){
				offset = 446;	
			}
			interfaces.CreateTextFlyier("+1 BALL",offset);
			break;
		case FKBonusManager.BonusTypes.Time:
			float timeExtra = 15f;
			if(gameType == GameTypes.Infinite){
				timeExtra = 20f;
			}
			gameplayTime += timeExtra;
			if(gameOverType == GameOverTypes.Timeout){
				gameOverType = GameOverTypes.None;
			}
			if(gameType == GameTypes.Infinite){
				offset = 446;	
			}
			interfaces.CreateTextFlyier("+" + timeExtra + "sec",offset);
			soundsManager.SendMessage("PlayBonusTime");
			speaker.SendMessage("PlayExtraBonusTime");
			break;
		}
	}
	
	/// <summary>
	/// Takes the absolute score, not a delta, and pushes it to the interface.
	/// </summary>
	private void UpdateScore(int newScore){
		score = newScore;
		interfaces.SendMessage("UpdateScore",score);
	}
	
	/// <summary>
	/// WaitStart makes Update return early and disables FKInputs; only PrepareShot accepts aiming
	/// and kicks.
	/// </summary>
	public enum GameStates
	{
		WaitStart,
		Slideshow,
		PrepareShot,
		Shot,
		HappySad
	}
	
	public enum GameTypes
	{
		College,
		Pro,
		Infinite
	}
	
	/// <summary>
	/// None is the only value under which Update keeps counting the clock down.
	/// </summary>
	public enum GameOverTypes
	{
		None,
		Timeout,
		NoBalls,
		Finished
	}
	
	/// <summary>
	/// firstShot is still true here, so NewShot leaves gameState at WaitStart and skips the idle
	/// camera; FirstBallReady later moves play to PrepareShot.
	/// </summary>
	private void StartGameplay(){
		Debug.Log("start gameplay di gamemanager");
		NewShot(false);
		interfaces.SendMessage("HideShowIngame", true);
	}
	
	/// <summary>
	/// Sets the starting time, the level list and the bonus schedule for the game type.
	/// Random.Range(0,3) on integers returns 0, 1 or 2, so Infinite mode picks one of three
	/// orderings of the same levels.
	/// </summary>
	private void InitializeSession(){
		switch(gameType){
		case GameTypes.College:
			gameplayTime = 150f;
			sessionShots = new int[]{1,2,3,4,5,6,7,8,9,10};
			bonusShots = new int[]{5,8};
			bonusTypes = new FKBonusManager.BonusTypes[]{FKBonusManager.BonusTypes.Time,FKBonusManager.BonusTypes.Ball};
			break;
		case GameTypes.Pro:
			gameplayTime = 180f;
			sessionShots = new int[]{11,12,13,14,15,16,17,18,19,20,21,22};
			bonusShots = new int[]{3,6,10};
			bonusTypes = new FKBonusManager.BonusTypes[]{FKBonusManager.BonusTypes.Ball,FKBonusManager.BonusTypes.Time,FKBonusManager.BonusTypes.Ball};
			break;
		case GameTypes.Infinite:
			gameplayTime = 30f;
			switch(UnityEngine.Random.Range(0,3)){
				case 0:
						sessionShots = new int[]{23,24,25,26,27,28,29,30,31,32,33,34,36,35,37,40,38,39,41};
					break;
				case 1:
						sessionShots = new int[]{24,23,26,25,28,27,30,29,31,32,34,40,35,38,37,36,39,33,41};
					break;
				case 2:
						sessionShots = new int[]{23,24,25,26,28,27,29,30,31,32,37,35,38,40,33,39,36,41,34};
					break;
			}
			bonusShots = new int[]{5,10,15,20,25,30,35,40,45,50};
			bonusTypes = new FKBonusManager.BonusTypes[]{FKBonusManager.BonusTypes.Ball,FKBonusManager.BonusTypes.Time,FKBonusManager.BonusTypes.Ball};
			break;
		}
	}
	
	/// <summary>
	/// The banner first moves between 5 and 10 seconds after the session starts.
	/// </summary>
	private void NewSession(){
		Debug.Log("NEW SESSION" + cameraManager);
		InitializeSession();
		gameOverType = GameOverTypes.None;
		ballCount = 3;
		score = 0;
		currentBonusShot = 0;
		currentSessionShot = 0;
		comboCounter = 1;
		gameState = GameStates.WaitStart;
		hurryUpPlayed = false;
		repeatShot = false;
		firstShot = true;
		cameraManager.SendMessage("OnStartSlideShow");
		playedTimeOver = false;
		lastChancePlayed = false;
		bannersMaterials[0].mainTextureOffset = Vector2.zero;
		bannerHalf = false;
		nextBannerMoveTime = TimeManager.Instance.MasterSource.TotalTime + 5f + Random.Range(0f, 5f);
	}
	
	/// <summary>
	/// Leaves score, balls, time and shot counters as they are; NewSession resets those.
	/// </summary>
	private void OnReset(){
		gameState = GameStates.WaitStart;
		repeatShot = false;
		bannerHalf = false;
		firstShot = true;
		timeIsRed = false;
		StopCrowd();
		bannersMaterials[0].mainTextureOffset = Vector2.zero;
	}
	
	/// <summary>
	/// Shows "3/10" for shot 3 of College and just "3" in Infinite mode.
	/// </summary>
	private void UpdateSession(){
		string sessionString;
		if(gameType != GameTypes.Infinite){
			sessionString = currentSessionShot + "/" + sessionShots.Length;
		}
		else {
			sessionString = "" + currentSessionShot;
		}
		interfaces.SendMessage("UpdateSession", sessionString);
	}
	
	/// <summary>
	/// A combo of 1 shows nothing; 4 shows "X4".
	/// </summary>
	private void UpdateCombo(int _comboCounter){
		string comboStr = "X" + _comboCounter;
		if(_comboCounter <= 1){
			comboStr = string.Empty;
		}
		interfaces.SendMessage("UpdateCombo", comboStr);
		
	}
	
	private void UpdateInterfacesFirstTime(){
		UpdateScore(score);
		UpdateSession ();
		UpdateCombo(comboCounter);

	}
	
	private void Freeze(){
		gameState = GameStates.WaitStart;
	}

	private void FirstBallReady(){
		gameState = GameStates.PrepareShot;
	}
	
	/// <summary>
	/// A repeat keeps the shot number and level of the missed shot. A new shot advances the count
	/// and clears hasHitBonus.
	/// </summary>
	private void NewShot(bool repeat){
		Debug.Log("NEW SHOT" + repeat);
		if(!repeat){
			currentSessionShot ++;
			hasHitBonus = false;
			UpdateSession();
			UpdateCombo(comboCounter);
		}
		int levelIndex = 0;
		// Past the end of the list, Random.Range(34,42) gives 34 to 41; on a clash with the
		// previous level it draws once more, so the same level can still repeat.
		if(currentSessionShot > sessionShots.Length){
			if(!repeat){
				levelIndex = UnityEngine.Random.Range(34,42);
				if(levelIndex == prevLevelIndex){
					levelIndex = UnityEngine.Random.Range(34,42);
				}
				Debug.Log("INFINITE MODE" + levelIndex);
			}
			else {
				levelIndex = prevLevelIndex;
			}
		}
		else {
			levelIndex = sessionShots[currentSessionShot-1];
		}
		prevLevelIndex = levelIndex;
		levelsManager.PrepareCurrentLevelSetup(levelIndex);
		LevelRoot.Instance.gameObject.BroadcastMessage("OnSetup", levelsManager.CurrentLevelSetup);
		if(!firstShot){
			gameState = GameStates.PrepareShot;
		}
		
		
		// Outside Infinite mode, College shot 5 gets Time and shot 8 gets Ball, but a ball bonus
		// becomes Time when the player already has 3 balls. A repeat of a bonus shot broadcasts no
		// bonus setup.
		if(gameType != GameTypes.Infinite){
			int bonusIndex = -1;
			if(currentBonusShot < bonusShots.Length){
				bonusIndex = bonusShots[currentBonusShot];
			}
			
			if(currentSessionShot == bonusIndex){
				if(!repeat){
					currentBonusType = bonusTypes[currentBonusShot];
					if(ballCount >= 3){
						currentBonusType = FKBonusManager.BonusTypes.Time;
					}
					currentBonusShot ++;
					LevelRoot.Instance.gameObject.BroadcastMessage("OnSetupBonus", currentBonusType);
				}
			}
			else if(!repeat){
				LevelRoot.Instance.gameObject.BroadcastMessage("OnSetupBonus", FKBonusManager.BonusTypes.None);
			}
		}
		else {
			// In Infinite mode shots 5, 10, 15 and so on carry a bonus, Time or Ball at random
			// unless balls are full. Other shots, repeats included, get None.
			if(currentSessionShot % 5 == 0){
				if(!hasHitBonus && !repeat){
					if(ballCount >= 3){
						currentBonusType = FKBonusManager.BonusTypes.Time;
					}
					else if(UnityEngine.Random.Range(0,2) == 0){
						currentBonusType = FKBonusManager.BonusTypes.Time;	
					}
					else {
						currentBonusType = FKBonusManager.BonusTypes.Ball;
					}
					LevelRoot.Instance.gameObject.BroadcastMessage("OnSetupBonus", currentBonusType);
				}
			}
			else {
				LevelRoot.Instance.gameObject.BroadcastMessage("OnSetupBonus", FKBonusManager.BonusTypes.None);
			}
		}
		if(!firstShot){
			cameraManager.SendMessage("OnIdleCamera");
		}
		// The last-chance call plays at most once per session, since only NewSession clears the
		// flag.
		if(ballCount == 1 && !lastChancePlayed){
			speaker.SendMessage("PlayLastChance");
			lastChancePlayed = true;
		}

		StopCrowd();
		soundsManager.SendMessage("PlayCrowdClap",comboCounter);
		if(!repeat){
			interfaces.SendMessage("HideGhostArrow");
		}
		// Cleared last so the checks above still treat the opening shot as first.
		firstShot = false;
	}
	
	/// <summary>
	/// Finds the scene objects by tag; the level root must be initialized and told the level
	/// started before the lookups.
	/// </summary>
	private void OnLevelStarted_Managers(FKInterface.StartLevelMessage message){
		LevelRoot.Instance.Initialize();
		Debug.Log("GAME MAnAGER ONLEVEL STARTED" + message.goToStartPage + "interfaces");
		LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
		levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>();
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FKCameraManager>();
		door = GameObject.FindGameObjectWithTag("Door");
		inputs = LevelRoot.Instance.GetComponent<FKInputs>();
		cameraStates = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraStates>();
		ball = GameObject.FindGameObjectWithTag("Ball").GetComponent<FKBall>();
		fireworks = GameObject.Find("Fireworks").GetComponent<AnimEvents>().animation;
		soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();
		speaker = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSpeakerSoundsManager>();
		
	}
	
	/// <summary>
	/// Only a request made while aiming is passed on, so further requests during a shot are
	/// ignored.
	/// </summary>
	private void OnKickRequest(){
		if(gameState == GameStates.PrepareShot){
			gameState = GameStates.Shot;
			LevelRoot.Instance.BroadcastMessage("OnKickRequest");
		}
	}
	
	/// <summary>
	/// Power scales linearly with the clamped charge: 0 gives 0.521, 1 gives 0.8382, and 0.5 gives
	/// about 0.6796.
	/// </summary>
	private void OnShoot(){
		FKBall.KickData kickData = new FKBall.KickData();
		float minPow = 0.521f;
		float maxPow = 0.8382f;
		kickData.power = minPow + inputs.ShootCharge * (maxPow - minPow);
		kickData.angle = 0f;
		kickData.shootDir = cameraStates.ShootDir;
		int windSpeed = levelsManager.CurrentLevelSetup.WindSpeed;
		int directionIndex = levelsManager.CurrentLevelSetup.WindDirection;
		int invDirection = 1;
		float angleXZ;
		// Wind directions 4 to 6 mirror 1 to 3 with the opposite sign; any other index means no
		// tilt and a positive sign.
		switch(directionIndex){
			case 1:
			angleXZ = -28f;
			break;
			case 2:
			angleXZ = 0f;
			break;
			case 3:
			angleXZ = 28f;
			break;
			case 4:
			invDirection = -1;
			angleXZ = -28f;
			break;
			case 5:
			invDirection = -1;
			angleXZ = 0f;
			break;
			case 6:
			invDirection = -1;
			angleXZ = 28f;
			break;
			default:
			angleXZ = 0f;
			break;
		}
		// The cross product with world up gives a horizontal vector at right angles to the shot;
		// it is then tilted about the X axis by angleXZ and scaled by wind speed and sign.
		Vector3 axis = Vector3.Cross(Vector3.up, kickData.shootDir);
		
		axis = (Quaternion.Euler(angleXZ, 0f, 0f) * axis);
		kickData.windForce = axis * windSpeed * invDirection;
		lastKickData = kickData;
		LevelRoot.Instance.BroadcastMessage("OnKick", kickData);
	}
	
	/// <summary>
	/// Waits 1.4 seconds before Update runs HandleNextShot.
	/// </summary>
	private void OnBallStopped(){
		float time = TimeManager.Instance.MasterSource.TotalTime;
		nextBallTime = time + 1.4f;
	}
	
	/// <summary>
	/// A target hit moves on to a new level; any other outcome repeats the same level.
	/// </summary>
	private void HandleNextShot(){
		if (ball.HitType == FKBall.HitTypes.target) {
			repeatShot = false;
			if (gameType != GameTypes.Infinite) {
				// The half-way point is shot 5 of 10 in College and shot 6 of 12 in Pro. Returning
				// here queues no next shot.
				if (currentSessionShot == (int)(sessionShots.Length * 0.5f)) {
					interfaces.CreateTextFlyier ("HALFWAY THROUGH!", 300);
					LevelRoot.Instance.gameObject.BroadcastMessage ("OnHalfTimeCutScene");
					speaker.SendMessage ("PlayCeleb");
					return;
				} else if (currentSessionShot >= sessionShots.Length) {
					gameOverType = GameOverTypes.Finished;
				}
			}
		} else {
			repeatShot = true;
		}
		// In Infinite mode, losing all balls or time after at least 10 shots counts as finishing.
		if(gameType == GameTypes.Infinite){
			if(gameOverType == GameOverTypes.NoBalls || gameOverType == GameOverTypes.Timeout){
				if(currentSessionShot >= 10){
					gameOverType = GameOverTypes.Finished;
				}
			}
		}
		
		switch(gameOverType){
		case GameOverTypes.Finished:
			LevelRoot.Instance.gameObject.BroadcastMessage("OnFinished");
			speaker.SendMessage("PlayWinGameOver");
			break;
		case GameOverTypes.NoBalls:
			LevelRoot.Instance.gameObject.BroadcastMessage("OnNoBalls");
			speaker.SendMessage("PlayEndBallsGameOver");
			break;
		case GameOverTypes.Timeout:
				LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
				if(speaker.CanPlaySounds()){
					speaker.SendMessage("PlayTimeGameOver");
				}
			break;
		default:
			NewShot(repeatShot);
			break;
		}
	}
	

	
	/// <summary>
	/// Scrolls the first banner material's texture at 0.6 units per second. It stops at offset 0.5
	/// and again when it wraps to 0, then waits 12 to 27 seconds. Starting from 0, the stop at 0.5
	/// comes after about 0.83 seconds.
	/// </summary>
	private void HandleBannersMovement(){
		float time = TimeManager.Instance.MasterSource.TotalTime;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		if(time >= nextBannerMoveTime && nextBannerMoveTime > 0){
			float prevOffsetX = (bannersMaterials[0].mainTextureOffset.x + deltaTime * 0.6f);
			bool playDissolve = false;
			if(prevOffsetX >= 1f){ //sopra 1 riazzero a 0 ogni tanto
				prevOffsetX = 0f;
				playDissolve = true;
				bannerHalf = false;
			}
			if(prevOffsetX >= 0.5f && !bannerHalf){//dissolvi bandiera ogni mezzo giro!
				playDissolve = true;
				bannerHalf = true;
				prevOffsetX = 0.5f;
			}
			bannersMaterials[0].mainTextureOffset = new Vector2(prevOffsetX, 0f);
			if(playDissolve){
				nextBannerMoveTime = time + 12f + UnityEngine.Random.Range(0f,15f);
			}
		}
	}
	
	private void Awake(){
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<FKInterface>();
		texShiftManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<TexShiftManager>();
	}
	private void Start(){
		
	}
	
	private void OnStartPageEnter(){
		
	}
	
	/// <summary>
	/// The banner moves even in WaitStart; the interface start message is sent on the first frame
	/// only.
	/// </summary>
	private void Update(){
		float time = TimeManager.Instance.MasterSource.TotalTime;
		HandleBannersMovement();
		if(firstFrame){
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartInterface");
			firstFrame = false;
		}
		if(gameState == GameStates.WaitStart){
			return;
		}
		if(nextBallTime > 0 && time > nextBallTime){
			nextBallTime = -1f;
			HandleNextShot();
		}
		// The clock is paused during the half-time and happy camera states and stops for good once
		// any game-over type is set.
		if(gameOverType == GameOverTypes.None && cameraManager.CamState != FKCameraManager.CamStates.halfTime && cameraManager.CamState != FKCameraManager.CamStates.happy){
			gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
			// Reaching zero while a ball is in flight only marks Timeout; HandleNextShot handles
			// it when the ball stops.
			if(gameplayTime <= 0f){
				Debug.Log("TIME OUT!!");
				gameOverType = GameOverTypes.Timeout;
				if(gameState == GameStates.PrepareShot){
					speaker.SendMessage("PlayTimeGameOver");
				}
			}
			// If the speaker cannot play yet, the hurry-up call is tried again each frame.
			if(gameplayTime <= 30f && !hurryUpPlayed && gameType != GameTypes.Infinite){
				Debug.Log("HURRY UP!");
				if(speaker.CanPlaySounds()){
					speaker.SendMessage("Play30SecsLeft");
					hurryUpPlayed = true;
				}
			}
			if(gameplayTime <= 11f && !timeIsRed){
				interfaces.SendMessage("ChangeTimeToRed");
				timeIsRed = true;
			}
			
			// A bonus that lifts the clock back above 11 seconds turns it blue again.
			if(gameplayTime > 11f && timeIsRed){
				interfaces.SendMessage("ChangeTimeToBlue");
				timeIsRed = false;
			}
		}
		// A timeout while aiming ends play at once; during a shot it waits for HandleNextShot. As
		// there, in Infinite mode a timeout after at least 10 shots is a finished game.
		if(gameOverType == GameOverTypes.Timeout && gameState == GameStates.PrepareShot){
				Debug.Log("TIME OUT AIMING");
				if(gameType == GameTypes.Infinite && currentSessionShot >= 10){
					gameOverType = GameOverTypes.Finished;
					LevelRoot.Instance.gameObject.BroadcastMessage("OnFinished");
				} else {
					LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
				}
				gameState = GameStates.HappySad;
		}
	}

}
