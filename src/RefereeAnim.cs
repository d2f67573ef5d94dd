/*
 * Drives the referee's Animation component with a nested state machine. OnSetup, OnIdle,
 * OnTargetHit, OnMissed and OnMissedShort switch its state, and Update advances it after Start
 * builds it. In Idle it randomly alternates between two idle clips at varied speeds and from time
 * to time crossfades into the matching variation clip. The hit and miss states crossfade to a
 * reaction clip and stay there until another message returns the machine to Idle.
 */
using UnityEngine;
using System;

using DALTETEC.Core;

public class RefereeAnim : MonoBehaviour
{
	public enum State
	{
		Void = -1,
		Idle = 0,
		TargetHit,
		TargetMiss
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

	void OnSetup()
	{
		fsm.State = State.Idle;
	}
	
	void OnTargetHit()
	{
		fsm.State = State.TargetHit;
	}
	
	void OnMissed()
	{
		fsm.State = State.TargetMiss;
	}
	
	void OnMissedShort()
	{
		// A short miss plays the same reaction as an ordinary miss.
		fsm.State = State.TargetMiss;
	}
	
	void OnIdle()
	{
		fsm.State = State.Idle;
	}

	void Start ()
	{
		Animation animation = GetComponent<Animation>();
		
		fsm = new AnimationsFSM(this, animation);
	}
	
	// Update is called once per frame
	void Update ()
	{
		fsm.Update();
	}

	protected class AnimationsFSM : FSM.Object<AnimationsFSM, State>
	{
		protected RefereeAnim playerAnimComp;
		protected Animation playerAnim;
		protected float stateEnterTime;

		/// <summary>
		/// This index is 1 or 2, and it is used to build the names of the idle and variation clips.
		/// </summary>
		protected int currentIdleIdx = 1;

		public AnimationsFSM(RefereeAnim _playerAnimComp, Animation _playerAnim)
		{
			playerAnimComp = _playerAnimComp;
			playerAnim = _playerAnim;


			Function stateVoidCB = delegate(AnimationsFSM self, float time) {};
			AddState(State.Void, stateVoidCB, stateVoidCB, stateVoidCB);
			AddState(State.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
			AddState(State.TargetHit, OnTargetHitEnter, OnTargetHitExec, OnTargetHitExit);
			AddState(State.TargetMiss, OnTargetMissEnter, OnTargetMissExec, OnTargetMissExit);

			State = State.Idle;
		}
		
		public Animation PlayerAnim
		{
			get { return playerAnim; }
		}

		protected void OnIdleEnter(AnimationsFSM self, float time)
		{
			// Range(1,3) on ints returns 1 or 2. The idle speed then varies between 0.72 and 1.02.
			currentIdleIdx = UnityEngine.Random.Range(1,3);
			playerAnim["idle" + currentIdleIdx].speed = 0.72f + UnityEngine.Random.Range(0.0f, 0.3f);
			
			playerAnim.Play("idle" + currentIdleIdx);
			
			// In Idle, stateEnterTime holds the time of the next variation, 2 to 7 seconds from
			// now. For example, at a total time of 10 the variation lands between 12 and 17.
			stateEnterTime = TimeManager.Instance.MasterSource.TotalTime + 1 + UnityEngine.Random.Range(1.0f, 6.0f);
		}

		protected void OnIdleExec(AnimationsFSM self, float time)
		{
			
			// variante
			if(time>stateEnterTime)
			{
				// After a variation starts, the next one is scheduled 6 to 11 seconds later.
				stateEnterTime = TimeManager.Instance.MasterSource.TotalTime + 5 + UnityEngine.Random.Range(1.0f, 6.0f);
				playerAnim.CrossFade("idle" + currentIdleIdx + "_variation");
			}
			
			// Once the variation clip finishes, its time is rewound to 0 so this check does not
			// fire again on the following frames. A new idle clip and speed are then chosen.
			if(playerAnim["idle" + currentIdleIdx + "_variation"].normalizedTime >= 1.0f)
			{
				playerAnim["idle" + currentIdleIdx + "_variation"].normalizedTime = 0.0f;
				
				currentIdleIdx = UnityEngine.Random.Range(1,3);
				playerAnim["idle" + currentIdleIdx].speed = 0.72f + UnityEngine.Random.Range(0.0f, 0.3f);
				playerAnim.CrossFade("idle" + currentIdleIdx);
			}
		}
		
		protected void OnIdleExit(AnimationsFSM self, float time)
		{
		}
		
		
		protected void OnTargetMissEnter(AnimationsFSM self, float time)
		{	
			playerAnim.CrossFade("targetMiss");
			// The speed is set after the crossfade and varies between 0.72 and 1.40, so repeated
			// reactions do not look identical.
			playerAnim["targetMiss"].speed = 0.72f + UnityEngine.Random.Range(0.0f, 0.68f);
			stateEnterTime = time; 

		}
		
		protected void OnTargetMissExec(AnimationsFSM self, float time)
		{
			
		}
		
		protected void OnTargetMissExit(AnimationsFSM self, float time)
		{
		}
		
		protected void OnTargetHitEnter(AnimationsFSM self, float time)
		{	
			playerAnim.CrossFade("targetHit");
			playerAnim["targetHit"].speed = 0.72f + UnityEngine.Random.Range(0.0f, 0.68f);
			stateEnterTime = time; 
		}
		
		protected void OnTargetHitExec(AnimationsFSM self, float time)
		{
			
		}
		
		protected void OnTargetHitExit(AnimationsFSM self, float time)
		{
		}
	};
}
