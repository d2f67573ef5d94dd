/*
 * Plays announcer voice lines on one AudioSource that Awake creates on this object, and routes
 * every start through SoundsManager.Instance.PlaySource. Most Play methods pick a random clip from
 * a fixed index range of one array and do nothing if the source is already talking. The three
 * game-over methods instead choose a clip and hold it in haveToPlayClip, and Update plays it once
 * the source is silent. The kick methods use secondBadKick so that a specific miss line and a
 * generic bad-kick line take turns. The Play methods are private, so outside code can reach them
 * only by name, for example through Unity's SendMessage.
 */
using UnityEngine;
using System;

public class FKSpeakerSoundsManager : MonoBehaviour {

	/// <summary>
	/// Filled in the Inspector. Each array must hold at least as many clips as the exclusive upper
	/// bound its Play method passes to Random.Range: left30Secs needs 3, okKicks 11 and noten 9.
	/// </summary>
	public AudioClip[] left30Secs;
	public AudioClip[] badKicks;
	public AudioClip[] badKicksLeft;
	public AudioClip[] badKicksRight;
	public AudioClip[] extraBonusBall;
	public AudioClip[] extraBonusTime;
	public AudioClip[] celeb;
	public AudioClip[] combos;
	public AudioClip[] combosEnf;
	public AudioClip[] streakCombos;
	public AudioClip[] streakCombosEnf;
	public AudioClip[] endBallsGameOver;
	public AudioClip[] hurryUp;
	public AudioClip[] intro;
	public AudioClip[] lastChance;
	public AudioClip[] noten;
	public AudioClip[] okKicks;
	public AudioClip[] okKicksEnf;
	public AudioClip[] post;
	public AudioClip[] shortKicks;
	public AudioClip[] timeGameOver;
	public AudioClip[] winGameOver;
	public AudioClip[] wind;

	/// <summary>
	/// Added in Awake and shared by every Play method. Its isPlaying flag is the only thing that
	/// stops one line from cutting off another.
	/// </summary>
	protected AudioSource speakerSource;
	/// <summary>
	/// Cleared by PlayBadKicks. Set by the short, left and right kick methods, so that the next of
	/// those calls falls through to a generic bad-kick line.
	/// </summary>
	protected bool secondBadKick;

	/// <summary>
	/// A queue with room for one clip. A second queued game-over call overwrites the first clip
	/// before Update can play it.
	/// </summary>
	protected bool haveToPlay;
	protected AudioClip haveToPlayClip;

	protected bool firstTime = true;

	protected FKGameManager gameManager;
	
	/// <summary>
	/// Callers must check this themselves. The Play methods test only isPlaying and ignore the game
	/// state.
	/// </summary>
	public bool CanPlaySounds() {
		return (!speakerSource.isPlaying && gameManager.GameState != FKGameManager.GameStates.WaitStart); 
	}
	
	private void Play30SecsLeft(){
		if (!speakerSource.isPlaying) {
			// With ints, Random.Range excludes its maximum, so this picks index 0, 1 or 2.
			speakerSource.clip = left30Secs[UnityEngine.Random.Range(0, 3)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayBadKicks(){
		// Resets the alternation even when the source is busy and nothing plays.
		secondBadKick = false;
		if (!speakerSource.isPlaying) {
			speakerSource.clip = badKicks[UnityEngine.Random.Range(0, 3)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayShortKicks(){

		// Sets the flag before checking isPlaying, so a call dropped because the source was busy
		// still counts. A run of calls goes short line, generic line, short line, and so on.
		if (!secondBadKick) {
			secondBadKick = true;
			if (!speakerSource.isPlaying) {
				speakerSource.clip = shortKicks[UnityEngine.Random.Range(0, 3)];
				SoundsManager.Instance.PlaySource(speakerSource);
			}
		} else {
			PlayBadKicks();
		}
	}
	
	private void PlayBadKicksLeft(int num){
		// Unlike PlayShortKicks, this sets the flag only when a clip actually starts. num is
		// 1-based: num 1 plays badKicksLeft[0], and num 0 would be out of range.
		if (!secondBadKick) {
			if (!speakerSource.isPlaying) {
				speakerSource.clip = badKicksLeft[num-1];
				SoundsManager.Instance.PlaySource(speakerSource);
				secondBadKick = true;
			}
		} else {
			PlayBadKicks();
		}		
	}
	
	private void PlayBadKicksRight(int num){
		if (!secondBadKick) {
			if (!speakerSource.isPlaying) {
				speakerSource.clip = badKicksRight[num-1];
				SoundsManager.Instance.PlaySource(speakerSource);
				secondBadKick = true;
			}
		} else {
			PlayBadKicks();
		}
		
	}

	private void PlayExtraBonusBall(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = extraBonusBall[UnityEngine.Random.Range(0, 2)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayExtraBonusTime(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = extraBonusTime[UnityEngine.Random.Range(0, 2)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayCeleb(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = celeb[UnityEngine.Random.Range(0, 5)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayCombos(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = combos[UnityEngine.Random.Range(0, 7)];

			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayEnfCombos(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = combosEnf[UnityEngine.Random.Range(0, 6)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayStreakCombos(int num){
		if (!speakerSource.isPlaying) {
			// Here num is used directly as a zero-based index.
			speakerSource.clip = streakCombos[num];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayEnfStreakCombos(int num){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = streakCombosEnf[num];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayEndBallsGameOver(){
	
		if (!speakerSource.isPlaying) {
			// On the scene named "level_2", endBallsGameOver[0] is never picked (range 1 to 3).
			// Elsewhere 0 to 3 can be picked. The intro, time and win methods do the opposite:
			// they include index 0 only on level_2.
			if (Application.loadedLevelName == "level_2") {
				speakerSource.clip = endBallsGameOver[UnityEngine.Random.Range(1, 4)];
			} else {
				speakerSource.clip = endBallsGameOver[UnityEngine.Random.Range(0, 4)];
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		} else {
			// The clip is chosen now. Update starts it once the current line ends.
			haveToPlay = true;
			if (Application.loadedLevelName == "level_2") {
				haveToPlayClip = endBallsGameOver[UnityEngine.Random.Range(1, 4)];
			} else {
				haveToPlayClip = endBallsGameOver[UnityEngine.Random.Range(0, 4)];
			}
		}
	}
	
	private void PlayHurryUp(){

		if (!speakerSource.isPlaying) {
			speakerSource.clip = hurryUp[UnityEngine.Random.Range(0, 7)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayIntro(){

		if (!speakerSource.isPlaying) {
			if (Application.loadedLevelName == "level_2") {
				speakerSource.clip = intro[UnityEngine.Random.Range(0, 7)];
			} else {
				speakerSource.clip = intro[UnityEngine.Random.Range(1, 7)];
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayLastChance(){

		if (!speakerSource.isPlaying) {
			speakerSource.clip = lastChance[UnityEngine.Random.Range(0, 4)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayNoten(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = noten[UnityEngine.Random.Range(0, 9)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayOkKicks(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = okKicks[UnityEngine.Random.Range(0, 11)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	private void PlayOkKicksEnf(){
		if (!speakerSource.isPlaying) {
			speakerSource.clip = okKicksEnf[UnityEngine.Random.Range(0, 11)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayPost(){

		if (!speakerSource.isPlaying) {
			speakerSource.clip = post[UnityEngine.Random.Range(0, 3)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	private void PlayTimeGameOver(){

		if (!speakerSource.isPlaying) {
			if (Application.loadedLevelName == "level_2") {
				speakerSource.clip = timeGameOver[UnityEngine.Random.Range(0, 4)];
			} else {
				speakerSource.clip = timeGameOver[UnityEngine.Random.Range(1, 4)];
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		}else{
			haveToPlay = true;
			if (Application.loadedLevelName == "level_2") {
				haveToPlayClip = timeGameOver[UnityEngine.Random.Range(0, 4)];
			} else {
				haveToPlayClip = timeGameOver[UnityEngine.Random.Range(1, 4)];
			}
		}
	}

	private void PlayWinGameOver(){

		if (!speakerSource.isPlaying) {
			if (Application.loadedLevelName == "level_2") {
				speakerSource.clip = winGameOver[UnityEngine.Random.Range(0, 4)];
			} else {
				speakerSource.clip = winGameOver[UnityEngine.Random.Range(1, 4)];
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		}else{
			haveToPlay = true;
			if (Application.loadedLevelName == "level_2") {
				haveToPlayClip = winGameOver[UnityEngine.Random.Range(0, 4)];
			} else {
				haveToPlayClip = winGameOver[UnityEngine.Random.Range(1, 4)];
			}
		}
	}

	private void PlayWind(){

		if (!speakerSource.isPlaying) {
			speakerSource.clip = wind[UnityEngine.Random.Range(0, 3)];
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	/// <summary>
	/// Maps a combo count to a line. 1 plays ok kicks. 2 has a one-in-four chance (Range(0,4)==0)
	/// of the streakCombosEnf[0] line and otherwise plays streakCombos[0]. 3 works the same way
	/// with one-in-three odds and index 1. 4 plays combos. 5 to 7 flip a coin between the two combo
	/// sets. 8 and 9 always play combosEnf. Any other value plays nothing.
	/// </summary>
	private void PlayComboSounds(int num){
		switch(num){
			case 1:
				PlayOkKicks();
				break;
			case 2:
				if (UnityEngine.Random.Range(0, 4) == 0)
					PlayEnfStreakCombos(0);
				else
					PlayStreakCombos(0);
				break;
			case 3:
				if (UnityEngine.Random.Range(0, 3) == 0)
					PlayEnfStreakCombos(1);
				else
					PlayStreakCombos(1);
				break;
			case 4:
				PlayCombos();
				break;
			case 5:
		case 6:
		case 7:
			if (UnityEngine.Random.Range(0, 2) == 0)
				PlayEnfCombos();
			else
				PlayCombos();
			break;
			case 8:
		case 9:
			PlayEnfCombos();
			break;

		}
	}

	/// <summary>
	/// Leaves haveToPlay set, so a queued game-over clip starts on the next Update once the source
	/// is idle.
	/// </summary>
	private void StopSpeakerSource(){
		speakerSource.Stop();
	}

	// Use this for initialization
	void Awake () {
	
		// playOnAwake is off, so the source stays silent until a Play method assigns a clip.
		speakerSource = gameObject.AddComponent<AudioSource>();
		speakerSource.playOnAwake = false;
		speakerSource.volume = 1f;

		// An object tagged "GameManagers" carrying FKGameManager must exist when this Awake runs,
		// or CanPlaySounds will hit a null reference.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>(); 
		haveToPlay = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Plays the queued clip once and clears the flag.
		if (haveToPlay && !speakerSource.isPlaying) {
			speakerSource.clip = haveToPlayClip;
			SoundsManager.Instance.PlaySource(speakerSource);
			haveToPlay = false;
		}
	}
}
