/*
 * Turns game messages into states of a FiniteStateMachine on the same object and exposes the
 * current one as CamState. Most handlers only set a state. OnEndShot also resets the interpolator,
 * and OnStartSlideShow also starts the slideshow on CameraStates. StartInterpolation sets a state
 * and starts a blend from the camera's current pose. Components are fetched in Awake, so messages
 * are expected only after it has run.
 */
using UnityEngine;

public class FKCameraManager : MonoBehaviour 
{
    public enum CamStates
    {
    	idle,
    	wait,
    	follow,
        endShot,
        happy,
        slideshow,
        freeze,
        halfTime,
        prepare
    }
    
    protected FiniteStateMachine camFsm;
    
    protected Vector3 cameraSourceOffsetTo;
    protected Vector3 cameraSourceOffsetStartInterp;
    protected float smoothSourceOffsetInterpolationTime;
    protected Vector3 cameraTargetOffsetTo;
    protected Vector3 cameraTargetOffsetStartInterp;
    protected float smoothTargetOffsetInterpolationTime;
    protected float smoothSourceOffsetTimer = -1;
    protected float smoothTargetOffsetTimer = -1;
    
    protected bool smoothCameraInterp;
    
    protected float lastCamChangeTime = -1;
    
    protected CameraInterpolator cameraInterpolator;
    protected CameraStates cameraStates;

    public CamStates CamState
    {
        // The machine stores states as ints, cast to and from this enum.
        get { return (CamStates)camFsm.State; }
    }
    
    private void Awake()
    {
        camFsm = gameObject.GetComponent<FiniteStateMachine>();
        cameraInterpolator = gameObject.GetComponent<CameraInterpolator>();
        cameraStates = gameObject.GetComponent<CameraStates>();
    }
    
    private void LateUpdate()
    {       
    }
    
    private void Update()
    {
    }
    
    private void OnStartCam()
    {
    }
    
    private void OnFinishCamera()
    {
    }
    
    private void OnIdleCamera()
    {
        camFsm.State = (int)CamStates.idle;
    }
    
    private void OnKick()
    {
        // The state passes through wait and ends in follow.
        camFsm.State = (int)CamStates.wait;
        camFsm.State = (int)CamStates.follow;
    }
    
    private void OnEndShot()
    {
        cameraInterpolator.SendMessage("ResetRace");
        camFsm.State = (int)CamStates.endShot;
    }
    
    private void OnKickRequest()
    {
        camFsm.State = (int)CamStates.wait;
    }
    
    private void OnStartSlideShow()
    {
        Debug.Log("ON START SLIDE SHOW"+camFsm);
        camFsm.State = (int)CamStates.slideshow;
        cameraStates.SendMessage("StartSlideShow");
    }

    private void Freeze()
    {
        camFsm.State = (int)CamStates.freeze;
    }

    private void OnFinished()
    {
        camFsm.State = (int)CamStates.happy;
    }

    private void OnHalfTimeCutScene()
    {
        camFsm.State = (int)CamStates.halfTime;
    }

    private void OnTimeout()
    {
        camFsm.State = (int)CamStates.happy;
    }

    private void OnNoBalls()
    {
        camFsm.State = (int)CamStates.happy;
    }

    private void OnPrepareFirstShot()
    {
        // The state is set to prepare and is then replaced at once by idle, with a 0.4 s blend
        // started from the current pose.
        camFsm.State = (int)CamStates.prepare;
        StartInterpolation(CamStates.idle, 0.4f);
    }

    private void OnStartCamera()
    {
        Debug.Log("cam state "+camFsm.State);

        // The state is only reset when it differs from the machine's start state.
        if(camFsm.State != camFsm.startState)
        {
            camFsm.State = camFsm.startState;
        }
    }
    
    private void OnLevelStarted()
    {
       
    }

    public void StartInterpolation(CamStates camState, float interTime)
    {
        // The pose is captured before the state changes and is passed to the interpolator as the
        // start of the blend.
        Vector3 startPos = gameObject.transform.position;
        Quaternion startRot = gameObject.transform.rotation;
        camFsm.State = (int)camState;
        Debug.Log("STATE IS***********"+camFsm.State);
        cameraInterpolator.StartInterpolation(startPos, startRot, interTime);
    }
}
