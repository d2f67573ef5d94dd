/*
 * Drives the camera through named states (slideshow, idle, wait, freeze, prepare, follow, end
 * shot, happy and half time), each with Enter, Exec and Exit methods that take a time value. The
 * ball, players, door, inputs and manager references are looked up by tag in Awake, Start and
 * OnLevelStarted. Any state that messages the game manager, speaker or sounds manager therefore
 * needs OnLevelStarted to have run first. Shared fields carry data between states: SetupIdleCamera
 * stores shootDir, which the follow, wait and Ken setups reuse, and stateEnterTime and actionTaken
 * time the one-shot messages. Timing comes from TimeManager.Instance.MasterSource, and progress is
 * reported through SendMessage or BroadcastMessage.
 */
using UnityEngine;
using SBS.Math;

public class CameraStates : MonoBehaviour
{
    #region Variables

    //! Public
    public Vector3 IdleSourceOffset = new Vector3(0, 0, 0);
    public Vector3 IdleTargetOffset = new Vector3(0, 0, 0);
    public Vector3 IdlePivot        = new Vector3(0, 0, 0);

    public Vector3 FollowSourceOffset = new Vector3(0, 0, 0);
    public Vector3 FollowTargetOffset = new Vector3(0, 0, 0);
    public Vector3 FollowPivot        = new Vector3(0, 0, 0);
    
    public Vector3 FollowSourceOffsetKen = new Vector3(0, 0, 0);
    public Vector3 FollowTargetOffsetKen = new Vector3(0, 0, 0);

    public float followMinDistanceFromDoor     = 10f;
    public float followMinHeightFromDoor       = 1f;
    public float followMaxLateralDistanceFromDoor = 4f;
	
    public float followAcceleration  = 10f;
    public float followSpeed          = 10f;
    
    public float followTargetAcceleration = 10f;
    public float followTargetSpeed = 10f;
    
    public Vector3 happySourceOffset;
    public Vector3 happyTargetOffset;
    
    public Vector3 halfTimeSourceOffset;
    
    public Vector3 prepareSourceOffset;
    public Vector3 prepareTargetOffset;
    
    protected float originalFollowSpeed;
    
    protected GameObject ball;
    protected GameObject players;
    protected GameObject door;
    
    protected FKBall ballScript;

    protected Vector3 shootDir;
    protected Vector3 prevShootDir;

    protected FKInputs inputs;
    /// <summary>
    /// -1 means no state has been entered since the last reset; the happy state requires a positive
    /// value before it sends GoToReward.
    /// </summary>
    protected float stateEnterTime = -1;

    protected FKLevelsManager levelsManager;

    protected FKGameManager gameManager;

    protected FKInterface interfaces;

    protected float endCamFollowSpeed;

    /// <summary>
    /// Camera position and look-at point are kept between frames so SetupFollowCamera can move them
    /// gradually from the idle values.
    /// </summary>
    protected Vector3 worldSource;
    protected Vector3 worldTarget;
    /// <summary>
    /// These are the current speed caps for source and target, ramped from zero toward followSpeed
    /// and followTargetSpeed.
    /// </summary>
    protected float sourceMaxVel;
    protected float targetMaxVel;

    /// <summary>
    /// Latches true once the ball's vertical velocity turns negative, and is reset in
    /// OnFollowCameraEnter.
    /// </summary>
    protected bool ballIsGoingDown = false;
    
    public Vector3 ShootDir
    {
        get {return shootDir;}
    }

    /// <summary>
    /// Holds the order of camera_anim clip numbers for the slideshow; slideShowIdx indexes into it.
    /// </summary>
    protected int[] slideShowCameras;
    protected int slideShowIdx;
    
    protected FKSpeakerSoundsManager speaker;
    protected FKSoundsManager soundsManager;
    protected FKInterface fkinterface;

    /// <summary>
    /// Set by StartSlideShow; until then OnSlideshowCameraExec returns immediately.
    /// </summary>
    protected bool canStart;
    protected bool interfacePlayPressed;


    #endregion

    /// <summary>
    /// Builds a frame at the ball whose z axis is the flat ball-to-door direction turned by
    /// inputs.CurrentShootAngle about up. It places the camera at IdleSourceOffset in that frame,
    /// looking at IdleTargetOffset, and stores the direction in this.shootDir for later states.
    /// </summary>
    protected void SetupIdleCamera()
    {
        Vector3 shootDir = door.transform.position - ball.transform.position;
        // Zeroing y before normalizing keeps the aim horizontal even when the door is higher than
        // the ball.
        shootDir.y = 0;
        shootDir.Normalize();
        shootDir = Quaternion.Euler(0, inputs.CurrentShootAngle, 0) * shootDir;
        this.shootDir = shootDir;

        // Because shootDir is horizontal, up × shootDir gives a right axis perpendicular to both,
        // so the frame has x right, y up and z along the shot.
        Vector3 right = Vector3.Cross(Vector3.up, shootDir);
        SBSMatrix4x4 localToWorld = new SBSMatrix4x4();
        localToWorld.xAxis = right;
        localToWorld.yAxis = Vector3.up;
        localToWorld.zAxis = shootDir;

        // The frame origin is the ball position plus IdlePivot expressed in the frame's axes.
        localToWorld.position = ball.transform.position + localToWorld * IdlePivot;

        worldSource = localToWorld * IdleSourceOffset;
        worldTarget = localToWorld * IdleTargetOffset;
        
        transform.position = worldSource;
        transform.LookAt(worldTarget);
    }

    protected float ballfactor;
    protected float lookAtZ;
    protected bool actionTaken;
    protected float rotationSmooth;

    /// <summary>
    /// Each call computes a desired source and target, pushes them away from the door limits, then
    /// moves worldSource toward the source at an accelerating capped speed. The view direction
    /// turns toward the desired one by at most targetMaxVel*dt.
    /// </summary>
    protected void SetupFollowCamera()
    {
        Vector3 shootDir = this.shootDir;

        Vector3 right = Vector3.Cross(Vector3.up, shootDir);
        SBSMatrix4x4 localToWorld = new SBSMatrix4x4();
        localToWorld.xAxis = right;
        localToWorld.yAxis = Vector3.up;
        localToWorld.zAxis = shootDir;

        // The ease runs from 0 to 1 over a duration of 1 measured from stateEnterTime and is
        // clamped, so the pivot and target blend from idle to follow values and then hold.
        float easePercentage = SBSEasing.EaseInQuad(TimeManager.Instance.MasterSource.TotalTime - stateEnterTime, 0, 1, 1);
        easePercentage = Mathf.Clamp01(easePercentage);

        localToWorld.position = ball.transform.position + localToWorld * Vector3.Lerp(IdlePivot, FollowPivot, easePercentage);

        Vector3 followSource = localToWorld * FollowSourceOffset;
        Vector3 followTarget = localToWorld * Vector3.Lerp(IdleTargetOffset, FollowTargetOffset, easePercentage);

        Vector3 distFromDoor = door.transform.position - followSource;
        // Expressing the door offset in the shot frame splits it into lateral x, height y and
        // along-shot z.
        Vector3 localDisFromDoor = localToWorld.inverseFast.MultiplyVector(distFromDoor);

        // If the door is less than followMinDistanceFromDoor ahead, the source is pulled back
        // along shootDir by the shortfall and the target moves with it; for example, a minimum of
        // 10 with the door 6 ahead moves both back 4.
        if (localDisFromDoor.z < followMinDistanceFromDoor)
        {
            followTarget -= followSource;
            followSource -= shootDir * (followMinDistanceFromDoor - localDisFromDoor.z);
            followTarget += followSource;
        }

        // Only push the camera upwards when the ball is going down
        if (!ballIsGoingDown)
            ballIsGoingDown = (ball.rigidbody.velocity.y < 0f);

        // y is door height minus camera height, so while it exceeds -followMinHeightFromDoor the
        // camera is lifted to exactly that height above the door; for example, a door 1 above with
        // a minimum of 1 lifts the camera 2.
        if (ballIsGoingDown && localDisFromDoor.y > -followMinHeightFromDoor)
        {
            followTarget -= followSource;
            followSource += localToWorld.yAxis * (localDisFromDoor.y + followMinHeightFromDoor);
            followTarget += followSource;
        }

        // The camera is pulled sideways only by the excess past followMaxLateralDistanceFromDoor,
        // keeping its sign.
        float lateralDistance = Mathf.Abs(localDisFromDoor.x);
        if (lateralDistance > followMaxLateralDistanceFromDoor)
        {
            followTarget -= followSource;
            // For example, x = -6 with a limit of 4 shifts the source by -2 along right.
            followSource += localToWorld.xAxis * (localDisFromDoor.x >= 0 ? localDisFromDoor.x - followMaxLateralDistanceFromDoor : localDisFromDoor.x + followMaxLateralDistanceFromDoor);
            followTarget += followSource;
        }

        float factor = TimeManager.Instance.MasterSource.DeltaTime;
        // Both caps approach their limits by acceleration*dt per frame, starting from the zeros
        // set in OnFollowCameraEnter, so the camera eases into motion.
        sourceMaxVel = Mathf.MoveTowards(sourceMaxVel, followSpeed, factor * followAcceleration);
        targetMaxVel = Mathf.MoveTowards(targetMaxVel, followTargetSpeed, factor * followTargetAcceleration);

        // prevDir is read before worldSource moves, so the view turns from last frame's direction
        // instead of snapping.
        Vector3 prevDir   = (worldTarget - worldSource).normalized;
        worldSource = Vector3.MoveTowards(worldSource, followSource, factor * sourceMaxVel);
        Vector3 targetDir = (followTarget - followSource).normalized;

        SBSAngleAxis diffAngleAxis = new SBSAngleAxis(SBSVector3.Angle(prevDir, targetDir), SBSVector3.Cross(prevDir, targetDir));
        // A NaN angle, or a near-zero cross axis when the directions are parallel, falls back to
        // no rotation this frame.
        if (float.IsNaN(diffAngleAxis.angle) || diffAngleAxis.axis.sqrMagnitude < SBSMath.Epsilon)
        {
            diffAngleAxis.axis.Set(0, 0, 0);
            diffAngleAxis.angle = 0;
        }
        else
        {
            diffAngleAxis.axis.Normalize();
            diffAngleAxis.angle = Mathf.Min(targetMaxVel * factor, diffAngleAxis.angle);
        }

        targetDir = SBSQuaternion.AngleAxis(diffAngleAxis.angle, diffAngleAxis.axis) * prevDir;
        // worldTarget is kept one unit from worldSource along the turned direction.
        worldTarget = worldSource + targetDir;

        transform.position = worldSource;
        transform.LookAt(worldTarget);
    }

    /// <summary>
    /// Places the camera directly at the Ken offsets in the shot frame on every call, with no
    /// easing or door limits, and syncs worldSource and worldTarget to match.
    /// </summary>
    protected void SetupFollowCameraKen()
    {
        Vector3 shootDir = this.shootDir;
        shootDir.Normalize();

        Vector3 right = Vector3.Cross(Vector3.up, shootDir);
        SBSMatrix4x4 localToWorld = new SBSMatrix4x4();
        localToWorld.xAxis = right;
        localToWorld.yAxis = Vector3.up;
        localToWorld.zAxis = shootDir;

        localToWorld.position = ball.transform.position + localToWorld * IdlePivot;

        Vector3 followSource = localToWorld * FollowSourceOffsetKen;
        Vector3 followTarget = localToWorld * FollowTargetOffsetKen;

        worldSource = followSource;
        worldTarget = followTarget;
        
        transform.position = worldSource;
        transform.LookAt(worldTarget);
    }
    
    void OnReset()
    {
        // Resetting stateEnterTime to -1 blocks the happy-state reward until OnHappyCameraEnter
        // runs again, and clearing canStart halts slideshow cycling.
        animation.Stop();
        stateEnterTime = -1;
        canStart = false;
    }

    void OnInterfacePlayPressed()
    {
        interfacePlayPressed = true;
    }
    
    public void OnSlideshowCameraEnter(float time)
    {
        Debug.Log("SlideShowCamera enter");
        
        animation.Stop();
        canStart = false;
        stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
        
        // The integer Random.Range excludes its upper bound, so one of the four clip orders is
        // picked.
        switch (Random.Range(0, 4))
        {
            case 0:
                slideShowCameras = new int[] { 1, 2, 3, 4 };
                break;
            case 1:
                slideShowCameras = new int[] { 3, 4, 2, 1 };
                break;
            case 2:
                slideShowCameras = new int[] { 2, 3, 1, 4 };
                break;
            case 3:
                slideShowCameras = new int[] { 4, 2, 3, 1 };
                break;
        }
        
        slideShowIdx = 0;
        // Speed 0, followed by Play and Sample, poses the camera on the first frame of the first
        // clip and holds it there until StartSlideShow sets the speed to 0.6.
        animation["camera_anim_1"].speed = 0;
        animation["camera_anim_2"].speed = 0;
        animation["camera_anim_3"].speed = 0;
        animation["camera_anim_4"].speed = 0;

        animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);
        animation.Sample();
        interfacePlayPressed = false;
    }
    
    /// <summary>
    /// Resumes the clips, starts the intro audio on the speaker and sounds manager, and sets
    /// canStart so Exec begins cycling. It needs slideShowCameras from OnSlideshowCameraEnter and
    /// the managers from OnLevelStarted.
    /// </summary>
    void StartSlideShow()
    {
        animation["camera_anim_1"].speed = 0.6f;
        animation["camera_anim_2"].speed = 0.6f;
        animation["camera_anim_3"].speed = 0.6f;
        animation["camera_anim_4"].speed = 0.6f;
        
        animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);
        
        speaker.SendMessage("PlayIntro");
        soundsManager.SendMessage("PlayIntro");
        
        canStart = true;
    }
    
    public void OnSlideshowCameraExec(float time)
    {
        if (!canStart)
            return;
        
        // While MasterSource is paused, neither clip advance nor the start input is checked.
        if (TimeManager.Instance.MasterSource.IsPaused)
            return;
        
        // A normalizedTime of 1 or more means the clip has finished, so the next clip in the order
        // plays, wrapping to index 0 after the fourth.
        if (animation["camera_anim_" + slideShowCameras[slideShowIdx]].normalizedTime >= 1f)
        {
           slideShowIdx++;
            if (slideShowIdx >= slideShowCameras.Length)
                slideShowIdx = 0;
         
            animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);
        }
        
        // Space or the flag from OnInterfacePlayPressed ends the slideshow; the flag is cleared
        // only in OnSlideshowCameraEnter, so this branch repeats on each Exec while the state
        // stays active.
        if (Input.GetKeyUp("space") || interfacePlayPressed)
        {
            animation.Stop();
            gameManager.SendMessage("StartGameplay");
            LevelRoot.Instance.BroadcastMessage("OnPrepareFirstShot");
            
            interfaces.SendMessage("TutorialDone");
        }
    }
    
    public void OnSlideshowCameraExit(float time)
    {
        
    }
    
    public void OnIdleCameraEnter(float time)
    {
        Debug.Log("OnIdleCameraEnter");
        // Positioning on enter means the first frame already shows the idle pose; Exec then
        // recomputes it so changes to the ball position or shoot angle apply live.
        SetupIdleCamera();
        stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
    }
    public void OnIdleCameraExec(float time) 
    {
        SetupIdleCamera();
    }
    
    public void OnIdleCameraExit(float time)
    {
        
    }
    
    public void OnWaitCameraEnter(float time)
    {
        Debug.Log("OnWaitCameraEnter");
    }
    
    public void OnWaitCameraExec(float time)
    {
        float elapsedTime = TimeManager.Instance.MasterSource.DeltaTime;
        // Backs the camera away along the stored shot direction at 0.07 units per second of master
        // time.
        transform.position = transform.position - shootDir * elapsedTime * 0.07f;
    }
    
    public void OnWaitCameraExit(float time)
    {
        
    }
    
    public void OnFreezeCameraEnter(float time)
    {
        Debug.Log("Freeze camera enter");
    }
    
    public void OnFreezeCameraExec(float time)
    {
        
    }
    
    public void OnFreezeCameraExit(float time)
    {
        
    }
    
    public void OnPrepareCameraEnter(float time)
    {
        Debug.Log("ON PREPARE CAMERA" + players.transform.position);        
        animation.Stop();
        
        // The prepare pose is fixed relative to the players object and converted from its local
        // space with TransformPoint.
        gameObject.transform.position = players.transform.TransformPoint(prepareSourceOffset);
        gameObject.transform.LookAt(players.transform.TransformPoint(prepareTargetOffset));
        
        soundsManager.SendMessage("PlayCrowdCombo", 1);
        soundsManager.SendMessage("FadeIntro");
        
        stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
        actionTaken = false;
    }
    
    public void OnPrepareCameraExec(float time)
    {

    }
    
    public void OnPrepareCameraExit(float time)
    {

    }

    public void OnFollowCameraEnter(float time)
    {
        Debug.Log("OnFollowCameraEnter");

        // ballIsGoingDown and the speed caps restart on each follow so movement ramps up from
        // rest.
        ballIsGoingDown = false;
        
        stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
        sourceMaxVel = 0;
        targetMaxVel = 0;
        
        followSpeed = originalFollowSpeed;
        
        // Follow starts at speed 2.15 and acceleration 7.2 with ballfactor 1 and rotationSmooth
        // 0.5; Exec changes these as the camera nears the door.
        followSpeed = 2.15f;
        ballfactor = 1;
        
        followAcceleration = 7.2f;
        lookAtZ = -1f;
        actionTaken = false;
        
        rotationSmooth = 0.5f;
    }
    
    public void OnFollowCameraExec(float time) 
    {
        float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
        
        Vector3 distanceFromDoor = door.transform.position - transform.position;
        distanceFromDoor.y = 0;
        
        float doorDist = distanceFromDoor.magnitude;

        // Within 23 horizontal units of the door, ballfactor and rotationSmooth decay and
        // acceleration switches once to braking.
        if (doorDist < 23f)
        {            
            // At 0.25 per second, ballfactor reaches 0 after 4 s.
            ballfactor -= deltaTime * 0.25f;
            ballfactor = Mathf.Max(ballfactor, 0);
            
            if (!actionTaken)
            {
                actionTaken = true;
                // Braking at v²/13 stops forward motion after about v²/(2·v²/13) = 6.5 units along
                // shootDir; for example, 10 units/s gives -7.69 units/s².
                followAcceleration = (-followSpeed*followSpeed) / 13f;
            }
            
            rotationSmooth -= deltaTime * 0.35f;
            rotationSmooth = Mathf.Max(rotationSmooth, 0);
        }
        
        followSpeed = followSpeed + followAcceleration*deltaTime;
        // The lower bound of 0 keeps braking from reversing the camera.
        followSpeed = Mathf.Clamp(followSpeed, 0, 10);
        
        float heightMul = 0.215f;
        
        // The camera climbs at 0.215 of its forward speed.
        gameObject.transform.position = gameObject.transform.position +
            shootDir*deltaTime*followSpeed + Vector3.up*deltaTime*followSpeed*heightMul;
                
        Vector3 targetPos = door.transform.position;
        // As ballfactor falls to 0, the look-at z slides from the midpoint of door and ball to
        // half the door's z.
        targetPos.z = (door.transform.position.z + ball.transform.position.z*ballfactor) *0.5f;
        targetPos.y = (door.transform.position.y + ball.transform.position.y) *0.5f;
        
        if (doorDist < 23f)
            targetPos.y = 5;
        
        
        Quaternion idealRotation = Quaternion.LookRotation(targetPos - transform.position);
        // rotationSmooth falls from 0.5 to 0 in about 1.43 s, after which the camera stops
        // turning.
        transform.rotation = Quaternion.Slerp(transform.rotation, idealRotation, deltaTime*rotationSmooth);
    }
    
    public void OnFollowCameraExit(float time)
    {
        
    }

    public void OnEndShotCameraEnter(float time)
    {
        Debug.Log("OnEndCameraEnter");
        endCamFollowSpeed = 8;
    }
    public void OnEndShotCameraExec(float time)
    {
        float dt = TimeManager.Instance.MasterSource.DeltaTime;

        // Starting at 8 units/s and slowing by 2 per second, the forward drift stops after 4 s.
        endCamFollowSpeed = Mathf.Max(endCamFollowSpeed - dt * 2.0f, 0);
        gameObject.transform.position = gameObject.transform.position + gameObject.transform.forward*dt*endCamFollowSpeed;
    }
    public void OnEndShotCameraExit(float time) { }
    
    public void OnHappyCameraEnter(float time)
    {
        gameObject.transform.position = players.transform.TransformPoint(happySourceOffset);
        gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
        
        stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
        actionTaken = false;
    }
    
    public void OnHappyCameraExec(float time)
    {
        float totalTime = TimeManager.Instance.MasterSource.TotalTime;
     
        gameObject.transform.position = players.transform.TransformPoint(happySourceOffset);
        gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
        
        // Go to reward screens after enough time time
        if (totalTime - stateEnterTime > 3.2f && !actionTaken && stateEnterTime > 0)
        {
            // actionTaken makes GoToReward broadcast only once per entry; stateEnterTime > 0 holds
            // it back after OnReset.
            actionTaken = true;
            LevelRoot.Instance.BroadcastMessage("GoToReward");
        }
    }

    public void OnHappyCameraExit(float time)
    {

    }
    
    public void OnHalfTimeCameraEnter(float time)
    {
        gameObject.transform.position = players.transform.TransformPoint(halfTimeSourceOffset);
        // The half-time view reuses the happy state's target offset.
        gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
        soundsManager.SendMessage("PlayCrowdCombo", 1);
        stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
        actionTaken = false;
    }

    public void OnHalfTimeCameraExec(float time)
    {
        float totalTime = TimeManager.Instance.MasterSource.TotalTime;
     
        gameObject.transform.position = players.transform.TransformPoint(halfTimeSourceOffset);
        gameObject.transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
        
        // After 3.2 s, NewShot is sent once with false; unlike the happy state, there is no
        // stateEnterTime check.
        if (totalTime - stateEnterTime > 3.2f && !actionTaken)
        {
            actionTaken = true;
            gameManager.SendMessage("NewShot", false);
        }
    }

    public void OnHalfTimeCameraExit(float time)
    {

    }
    
    void Awake()
    {
        ball = GameObject.FindGameObjectWithTag("Ball");
        ballScript = ball.GetComponent<FKBall>();
        players = GameObject.FindGameObjectWithTag("Players");
        door = GameObject.FindGameObjectWithTag("Door");

        // The camera's parent must carry FKInputs, because SetupIdleCamera reads its shoot angle.
        inputs = gameObject.transform.parent.GetComponent<FKInputs>();

        levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>();

        // Captures the inspector value before the follow states overwrite followSpeed.
        originalFollowSpeed = followSpeed;
    }
    
    void Start()
    {
        interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<FKInterface>();
    }
    
    void OnLevelStarted()
    {
        // The game manager, speaker and sounds manager share one GameManagers-tagged object and
        // are found only here, so the slideshow, prepare and half-time states depend on this
        // message.
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
        speaker = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSpeakerSoundsManager>();
        soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();
    }
}
