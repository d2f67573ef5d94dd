/*
 * Drives the holder character's Animation component through a nested state machine: message
 * handlers such as OnSetup, OnFinished or OnTimeout choose the state, and Update advances the
 * machine each frame. Start builds the machine and looks up the game manager and speaker, so none
 * of the handlers can run before Start. While idle, the holder plays hurry-up prompts and random
 * look or helmet gestures, and it uses up the kick flag that OnKick sets. The Prepare state
 * broadcasts ShowFakeBall and later FirstBallReady through LevelRoot, and PlayersManager handles
 * them by toggling the fake ball's renderer.
 */
using UnityEngine;
using System;


using DALTETEC.Core;


public class HolderAnim : MonoBehaviour
{
	/// <summary>
	/// These states are shared by the component and its machine. Void is registered with empty
	/// callbacks, and Kick is never registered with this class's machine.
	/// </summary>
	public enum State
	{
		Void = -1,
		Idle = 0,
		Kick,
		Happy,
		HalfTime,
		Prepare,
		Sad
	}

	protected AnimationsFSM fsm;
	/// <summary>
	/// OnKick sets this flag. The idle handler clears it after playing the fast lookGoal reaction,
	/// and OnSetup also clears it.
	/// </summary>
	protected bool kicking = false;
	protected FKGameManager gameManager;
	protected FKSpeakerSoundsManager speaker;

	void Awake ()
	{
	}
	
	public State FSMState
	{
		get
		{
			return fsm.State;
		}
	}
	
	void OnReset()
	{
		// Stops every clip on the shared Animation but leaves the machine's current state as it
		// is.
		fsm.PlayerAnim.Stop();
	}
	
	void OnFinished()
	{
		fsm.State = State.Happy;
	}
	
	void OnHalfTimeCutScene()
	{
		fsm.State = State.HalfTime;
	}
	
	void OnTimeout()
	{
		fsm.State = State.Sad;
	}
	
	void OnNoBalls()
	{
		fsm.State = State.Sad;
	}

	void OnSetup()
	{
		fsm.State = State.Idle;
		// Clears any pending kick so the holder does not react to a kick from before the setup.
		kicking = false;
	}
		
	void OnKick()
	{
		kicking= true;
	}

	void OnPrepareFirstShot()
	{
		fsm.State = State.Prepare;
	}

	void Start ()
	{
		Animation animation = GetComponent<Animation>();

		// The machine is created here rather than in Awake, so fsm stays null until Start has run.
		fsm = new AnimationsFSM(this, animation);

		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
		speaker = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSpeakerSoundsManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		fsm.Update();
	}

	protected class AnimationsFSM : FSM.Object<AnimationsFSM, State>
	{
		protected float nextRandomAnimTime = -1;
		protected HolderAnim playerAnimComp;
		protected Animation playerAnim;
		protected float stateEnterTime;
		protected bool actionTaken = false;
		protected bool clapped = false;
		protected FKGameManager gameManager;
		protected FKSoundsManager soundsManager;

		public AnimationsFSM(HolderAnim _playerAnimComp, Animation _playerAnim)
		{
			playerAnimComp = _playerAnimComp;
			playerAnim = _playerAnim;

			// The idle loop plays at half speed, and both happy clips play at 1.2x.
			playerAnim["holderIdle"].speed = 0.5f;
			playerAnim["happy1_holder"].speed = 1.2f;
			playerAnim["happy2_holder"].speed = 1.2f;

			// Void gets do-nothing enter, exec and exit callbacks, so it is a state where nothing
			// is animated.
			Function stateVoidCB = delegate(AnimationsFSM self, float time) {};

			AddState(State.Void, stateVoidCB, stateVoidCB, stateVoidCB);
			AddState(State.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
			AddState(State.Prepare, OnPrepareEnter, OnPrepareExec, OnPrepareExit);
			AddState(State.Happy, OnHappyEnter, OnHappyExec, OnHappyExit);
			AddState(State.HalfTime, OnHalfTimeEnter, OnHalfTimeExec, OnHalfTimeExit);
			AddState(State.Sad, OnSadEnter, OnSadExec, OnSadExit);


			gameManager = GameObject.Find("Managers").GetComponentInChildren<FKGameManager>();
			soundsManager = GameObject.Find("Managers").GetComponentInChildren<FKSoundsManager>();
			// Starts the machine in Idle.
			State = State.Idle;
		}
		
		public Animation PlayerAnim
		{
			get { return playerAnim; }
		}

		protected void OnIdleEnter(AnimationsFSM self, float time)
		{
			playerAnim.Play("holderIdle");
			stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
			// The first random gesture comes 1 to 5 seconds after entering Idle. For example,
			// entering at 20 schedules it somewhere between 21 and 25.
			nextRandomAnimTime = stateEnterTime  + 1 + UnityEngine.Random.Range(0.0f, 4.0f);

		}

		protected void OnIdleExec(AnimationsFSM self, float time)
		{
			// Every timer in Idle reads this master clock rather than the time passed in by the
			// machine.
			float totalTime = TimeManager.Instance.MasterSource.TotalTime;

			//timeout player
			if( totalTime > (stateEnterTime + 10.0f) && playerAnimComp.gameManager.GameState == FKGameManager.GameStates.PrepareShot)
			{
			
				// This hurry-up branch runs only after more than 10 seconds in Idle while the game
				// is in PrepareShot. It also pushes the next random gesture back by 3 to 7
				// seconds.
				nextRandomAnimTime = nextRandomAnimTime + 3 + UnityEngine.Random.Range(0.0f, 4.0f);
				// Moving the reference time 3 seconds ahead means the next hurry-up cannot come
				// sooner than 13 seconds later. For example, a prompt at 30 sets this to 33, so
				// the next one waits until after 43.
				stateEnterTime = totalTime+3;
				
				playerAnim.CrossFade("hurryUp");
				if(playerAnimComp.gameManager.GameState == FKGameManager.GameStates.PrepareShot)
				playerAnimComp.speaker.SendMessage("PlayHurryUp");
				
			}

			// A pending kick forces a reaction on this frame, whatever the random schedule says.
			if(totalTime>nextRandomAnimTime || (playerAnimComp.kicking == true))
			{
				if(playerAnimComp.kicking == true)
				{
					// The clip is rewound and played at double speed so the reaction restarts from
					// the beginning even if lookGoal was already playing.
					playerAnim["lookGoal"].speed = 2.0f;
					playerAnim.Rewind("lookGoal");
					playerAnim.CrossFade("lookGoal");
					playerAnimComp.kicking = false;
				}
 				else
				{
					playerAnim["lookGoal"].speed = 1.0f;
					// Range(0,2) on ints returns 0 or 1, which gives a 50% chance of lookGoal.
					// Outside PrepareShot the holder always fixes the helmet.
					if(UnityEngine.Random.Range(0,2) == 0 && playerAnimComp.gameManager.GameState == FKGameManager.GameStates.PrepareShot)
					{
                    			playerAnim.CrossFade("lookGoal");
					}
					else
					{
						playerAnim.CrossFade("fixHelmet");
					}
				}
				
				// The next gesture is scheduled 2 to 6 seconds after the previously scheduled
				// time, not after the current time.
				nextRandomAnimTime = nextRandomAnimTime + 2 + UnityEngine.Random.Range(0.0f, 4.0f);
			}

			// Once one of the one-shot idle gestures reaches its end, playback goes back to the
			// holderIdle loop.
			if (playerAnim.IsPlaying("hurryUp"))
			{
				if (playerAnim["hurryUp"].normalizedTime >= 1.0f)
				{
					playerAnim.Stop("hurryUp");

					playerAnim.Play("holderIdle");
				}
			}
			
			if (playerAnim.IsPlaying("lookGoal"))
			{
				if (playerAnim["lookGoal"].normalizedTime >= 1.0f)
				{
					playerAnim.Stop("holderIdle");

					playerAnim.Play("holderIdle");
				}
			}
			
			if (playerAnim.IsPlaying("fixHelmet"))
			{
				if (playerAnim["fixHelmet"].normalizedTime >= 1.0f)
				{
					playerAnim.Stop("fixHelmet");

					playerAnim.Play("holderIdle");
				}
			}
		}
		
		protected void OnIdleExit(AnimationsFSM self, float time)
		{
		}

		protected void OnHappyEnter(AnimationsFSM self, float time)
		{	
			playerAnim.Play("happy1_holder");
			actionTaken = false;
			clapped = false;
		}
		
		protected void OnHappyExec(AnimationsFSM self, float time)
		{
			float delay = 0.47f;
			// The high-five sound plays once, 47% of the way into the clip. The clapped flag,
			// which is reset on entry, stops it from repeating.
			if(playerAnim["happy1_holder"].normalizedTime >= delay && clapped == false)
			{
				soundsManager.SendMessage("PlayHighFive");
				clapped = true;
			}
			
			if (playerAnim["happy1_holder"].normalizedTime >= 1.0f)
			{
				actionTaken = true;
				// When the celebration ends, the holder switches to the held _stay pose.
				playerAnim.Play("happy1_holder_stay");
			}
		}
		
		protected void OnHappyExit(AnimationsFSM self, float time)
		{
		}

		protected void OnSadEnter(AnimationsFSM self, float time)
		{	
			stateEnterTime = time;
			
			playerAnim.Play("sad1_holder");
			actionTaken = false;
		}
		
		protected void OnSadExec(AnimationsFSM self, float time)
		{
			if (playerAnim["sad1_holder"].normalizedTime >= 1.0f)
			{
				actionTaken = true;
				playerAnim.Play("sad1_holder_stay");
			}
		}
		
		protected void OnSadExit(AnimationsFSM self, float time)
		{
		}
		
		protected void OnPrepareEnter(AnimationsFSM self, float time)
		{	
			playerAnim.Play("prepare_holder");
			// The speed is set after Play, and Sample applies the first pose on this frame.
			playerAnim["prepare_holder"].speed = 1.1f;
			playerAnim.Sample();
			actionTaken = false;
			// Listeners under LevelRoot, such as PlayersManager, show the fake ball while the
			// holder prepares.
			LevelRoot.Instance.BroadcastMessage("ShowFakeBall");

		}
		
		protected void OnPrepareExec(AnimationsFSM self, float time)
		{
			// The check fires at 92% of the clip, not at its end. The holder then goes back to
			// Idle, and FirstBallReady makes PlayersManager hide the fake ball.
			if (playerAnim["prepare_holder"].normalizedTime >= 0.92)
			{
				actionTaken = true;
				playerAnimComp.fsm.State = State.Idle;

				LevelRoot.Instance.BroadcastMessage("FirstBallReady");

			}
		}
		
		protected void OnPrepareExit(AnimationsFSM self, float time)
		{
		}
		
		protected void OnHalfTimeEnter(AnimationsFSM self, float time)
		{	
			playerAnim.Play("happy2_holder");
			actionTaken = false;
		}
		
		protected void OnHalfTimeExec(AnimationsFSM self, float time)
		{
			if (playerAnim["happy2_holder"].normalizedTime >= 1.0f)
			{
				actionTaken = true;
				// After the half-time celebration, the holder holds the matching _stay pose until
				// another message changes the state.
				playerAnim.Play("happy2_holder_stay");
			}
		}
		
		protected void OnHalfTimeExit(AnimationsFSM self, float time)
		{
		}
	};
}
