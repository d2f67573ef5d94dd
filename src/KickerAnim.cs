/*
 * Drives the kicker character's Animation component with a nested state machine. Message handlers
 * switch its state, and Update advances it once Start has built it. Idle freezes the kick clip on
 * its first frame as a ready pose. A kick request resumes that clip and broadcasts OnShoot once
 * through LevelRoot when the clip is 73% through. The happy, half-time and sad states play a
 * one-shot clip and then hold a matching _stay pose, and no state here moves on by itself, so the
 * next message decides what follows.
 */
using UnityEngine;
using System;
using DALTETEC.Core;


public class KickerAnim : MonoBehaviour
{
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
	}
	
	void OnKickRequest()
	{
		// This handler is the only way into Kick, and Kick stays active until another message sets
		// a new state.
		fsm.State = State.Kick;
	}

	void OnPrepareFirstShot()
	{
		fsm.State = State.Prepare;
	}

	void Start ()
	{

		Animation animation = GetComponent<Animation>();
		
		// fsm is null until this line runs, so the message handlers must not arrive before Start.
		fsm = new AnimationsFSM(this, animation);
	}
	
	// Update is called once per frame
	void Update ()
	{
		fsm.Update();
	}

	protected class AnimationsFSM : FSM.Object<AnimationsFSM, State>
	{
		protected KickerAnim playerAnimComp;
		protected Animation playerAnim;
		protected float stateEnterTime;
		protected bool actionTaken = false;
		protected FKGameManager gameManager;
		

		public AnimationsFSM(KickerAnim _playerAnimComp, Animation _playerAnim)
		{
			playerAnimComp = _playerAnimComp;
			playerAnim = _playerAnim;


			// The kick speed starts at 1, but Idle later sets it to 0 to freeze the pose.
			playerAnim["kick"].speed = 1.0f;
			playerAnim["happy1_kicker"].speed = 1.2f;
			playerAnim["happy2_kicker"].speed = 1.2f;

			Function stateVoidCB = delegate(AnimationsFSM self, float time) {};

			AddState(State.Void, stateVoidCB, stateVoidCB, stateVoidCB);
			AddState(State.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
			AddState(State.Prepare, OnPrepareEnter, OnPrepareExec, OnPrepareExit);
			AddState(State.Kick, OnKickEnter, OnKickExec, OnKickExit);
			AddState(State.Happy, OnHappyEnter, OnHappyExec, OnHappyExit);
			AddState(State.HalfTime, OnHalfTimeEnter, OnHalfTimeExec, OnHalfTimeExit);
			AddState(State.Sad, OnSadEnter, OnSadExec, OnSadExit);

			gameManager = GameObject.Find("Managers").GetComponentInChildren<FKGameManager>();

			State = State.Idle;
		}
		
		public Animation PlayerAnim
		{
			get { return playerAnim; }
		}

		protected void OnIdleEnter(AnimationsFSM self, float time)
		{
			playerAnim.Play("kick");
			playerAnim["kick"].normalizedTime = 0.0f;
			// Holding the clip at time 0 with zero speed shows the kick's first frame as a static
			// stance.
			playerAnim["kick"].speed = 0.0f;
		}

		protected void OnIdleExec(AnimationsFSM self, float time)
		{
			
		}
		
		protected void OnIdleExit(AnimationsFSM self, float time)
		{
		}

		protected void OnKickEnter(AnimationsFSM self, float time)
		{	

			Debug.Log("ON KICK ENTER");


			playerAnim.Play("kick");
			// The speed has to be restored here because Idle left the kick clip at speed 0.
			playerAnim["kick"].speed = 1.1f;
			stateEnterTime = time;
			actionTaken = false;
		}

		protected void OnKickExec(AnimationsFSM self, float time)
		{
			// actionTaken limits the OnShoot broadcast to once per kick. Each entry into Kick
			// resets it, so repeated kick requests each fire again.
			if (playerAnim["kick"].normalizedTime >= 0.73f && actionTaken == false)
			{
				actionTaken = true;
				LevelRoot.Instance.BroadcastMessage("OnShoot");
			}
		}
		
		protected void OnKickExit(AnimationsFSM self, float time)
		{
		}
		
		protected void OnHappyEnter(AnimationsFSM self, float time)
		{
			actionTaken = false;
			playerAnim.Play("happy1_kicker");
		}
		
		protected void OnHappyExec(AnimationsFSM self, float time)
		{
			if (playerAnim["happy1_kicker"].normalizedTime >= 1.0f)
			{
				actionTaken = true;

				// When the clip finishes, the kicker switches to the held celebration pose.
				playerAnim.Play("happy1_kicker_stay");
			}
		}
		
		protected void OnHappyExit(AnimationsFSM self, float time)
		{
		}

		protected void OnSadEnter(AnimationsFSM self, float time)
		{	
			stateEnterTime = time;
			
			playerAnim.Play("sad1_kicker");
			
			actionTaken = false;
		}
		
		protected void OnSadExec(AnimationsFSM self, float time)
		{
			if (playerAnim["sad1_kicker"].normalizedTime >= 1.0f)
			{
				actionTaken = true;
				// When the clip finishes, the kicker holds the sad _stay pose until another
				// message arrives.
				playerAnim.Play("sad1_kicker_stay");
			}
			
		}
		
		protected void OnSadExit(AnimationsFSM self, float time)
		{
		}
		
		protected void OnHalfTimeEnter(AnimationsFSM self, float time)
		{	
			playerAnim.Play("happy2_kicker");
			
			actionTaken = false;
		}
		
		protected void OnHalfTimeExec(AnimationsFSM self, float time)
		{
			if (playerAnim["happy2_kicker"].normalizedTime >= 1.0f)
			{
				actionTaken = true;
				playerAnim.Play("happy2_kicker_stay");
			}
		}
		
		protected void OnHalfTimeExit(AnimationsFSM self, float time)
		{
		}
		protected void OnPrepareEnter(AnimationsFSM self, float time)
		{	
			playerAnim.Play("prepare_kicker");
			// Sample applies the first prepare pose right away instead of waiting for the next
			// animation update.
			playerAnim.Sample();
			actionTaken = false;
			
		}
		
		protected void OnPrepareExec(AnimationsFSM self, float time)
		{
			// The finish is only recorded here. The kicker stays in Prepare until a message such
			// as OnSetup moves it on.
			if (playerAnim["prepare_kicker"].normalizedTime >= 1.0f)
			{
				actionTaken = true;
			}
		}
		
		protected void OnPrepareExit(AnimationsFSM self, float time)
		{
		}
	};
}
