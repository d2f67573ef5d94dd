/*
 * Drives one kicked ball. A setup message freezes the ball, places it facing the door and clears
 * its per-shot state. A kick message releases physics and splits the kick into an immediate
 * impulse plus a force spread over several physics steps. Each FixedUpdate sweeps a sphere from
 * the previous to the current position to find targets, bonuses and back planes, and also decides
 * when the ball has stopped. Update announces misses by position. The commented flag makes each
 * shot produce at most one commentary.
 */
using System.Collections;
using UnityEngine;

public class FKBall : MonoBehaviour
{
    public enum HitTypes
    {
        nothing,
        target,
        backPlane
    }

    public enum BallCommentType
    {
        hitTarget,
        hitBackPlane,
        hitPost,
        missLeft,
        missRight,
        missWideLeft,        
        missWideRight,
        tooShort
    }

    /// <summary>
    /// Bit mask with only the Targets layer set; it is built in Start and limits the sphere sweep
    /// in FixedUpdate.
    /// </summary>
    protected int targetsMask;
    /// <summary>
    /// Ball position at the end of the previous physics step, used as the start of the swept hit
    /// test.
    /// </summary>
    protected Vector3 prevPos;
    /// <summary>
    /// Set once a normal target or back plane registers; it stops further sweeps until the next
    /// setup clears it.
    /// </summary>
    protected bool hasHitTarget;
    protected HitTypes hitType;
    protected FKGameManager gameManager;
    protected FKInterface interfaces;
    /// <summary>
    /// Set by AddCommentary so Update stops judging misses after the first announcement of a shot.
    /// </summary>
    protected bool commented;
    protected bool onGround;
    protected TrailRenderer trailRenderer;
    protected FKSoundsManager soundsManager;
    protected FKSpeakerSoundsManager speaker;
    protected GameObject door;
    protected Vector3 shootDir;

    public GameObject fxExplosion;
    public GameObject fxBackExplosion;
    public GameObject fxBonusExplosion;

    public HitTypes HitType
    {
        get { return hitType; }
    }

    public bool IsGrounded
    {
        // True while no kick is in flight: OnSetup and the stop check in FixedUpdate set
        // lastKickTime to -1, and OnKick sets it to the current time.
        get { return lastKickTime < 0;}
    }

    public class KickData
    {
        public float angle;
        public float power;
        public Vector3 windForce;
        public Vector3 shootDir;
    }

    /// <summary>
    /// Waits 80 end-of-frame yields, then broadcasts a half-power, windless kick along the camera's
    /// shoot direction, in the same way a real kick message arrives.
    /// </summary>
    private IEnumerator TestKick ()
    {
        int i = 0 ;
        while(i<80)
        {
            yield return new WaitForEndOfFrame() ;
            i++ ;
        }

        KickData testKick = new KickData() ;
        testKick.power = 0.5f ;
        testKick.angle = 0 ;
        testKick.windForce = new Vector3(0, 0, 0) ;

        testKick.shootDir = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraStates>().ShootDir ;

        LevelRoot.Instance.BroadcastMessage("OnKick", testKick) ;
    }

    private void OnSetup(FKLevelsManager.LevelSetup levelSetup) 
    {
		// The ball is frozen with its collider off, so moving it here cannot trigger physics or
		// collisions.
		rigidbody.constraints = RigidbodyConstraints.FreezeAll ;
        collider.enabled = false;
		// A height of 0.17 sits just above the 0.16 radius used by the sweep, so the ball rests on
		// the ground.
		transform.position = new Vector3(levelSetup.StartPosition.x, 0.17f, levelSetup.StartPosition.z);
		Vector3 doorDir = door.transform.position - transform.position;
        // Flattening the direction makes the ball only turn about the vertical axis toward the
        // door.
        doorDir.y = 0;
        Quaternion look = Quaternion.LookRotation(doorDir);
        transform.rotation = look;
        
        // Resetting prevPos to the new spot keeps the next sweep from spanning the teleport from
        // the old position.
        prevPos = transform.position;
        hasHitTarget = false;
        hitType = HitTypes.nothing;
        lastKickTime = -1;
        commented = false;
        onGround = false;
        trailRenderer.enabled = false;
        renderer.enabled = true;
        renderer.castShadows = true;
    }

    private void OnReset() 
    {
        collider.enabled = false;
        renderer.enabled = false;
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
    }

    protected float lastKickTime = -1;

    /// <summary>
    /// Lift in degrees added to the shot direction; shootMagnitude scales the kick power into
    /// force.
    /// </summary>
    protected float shootAngle = 40.0f;
    protected float shootMagnitude = 150.0f;

    protected Vector3 kickForce;
    /// <summary>
    /// Number of physics steps over which the deferred part of the kick is applied.
    /// </summary>
    protected int totFrameToApplyForce = 15;
    /// <summary>
    /// -1 means no kick force is pending; 0 to totFrameToApplyForce counts the steps applied so far.
    /// </summary>
    protected int currentFrameForce = -1;

    
    void OnKick(KickData kickData) 
    {
        soundsManager.SendMessage("PlayKickBall");
        
        trailRenderer.enabled = true;
        rigidbody.constraints = RigidbodyConstraints.None;
        collider.enabled = true;
        constantForce.force = kickData.windForce;
        
        Vector3 shootDir = kickData.shootDir;
        // Tilts the normalized direction by shootAngle degrees about the horizontal axis
        // perpendicular to it, then scales it by power.
        shootDir = Quaternion.AngleAxis(shootAngle, Vector3.Cross(shootDir, Vector3.up)) * shootDir.normalized;
        shootDir *= kickData.power * shootMagnitude;

        // Example with power 0.5: the magnitude is 0.5*150 = 75. The impulse applied here is 35%
        // of it, which is 26.25. The other 65%, 48.75, is divided by fixedDeltaTime*15. Applied as
        // a continuous force for 15 steps, it adds the same 48.75 of impulse. With a 0.02 step,
        // kickForce is 162.5.
        rigidbody.AddForce(shootDir * 0.35f, ForceMode.Impulse);
        kickForce = shootDir * 0.65f / (Time.fixedDeltaTime * totFrameToApplyForce);
        // Starting the counter at 0 makes FixedUpdate begin applying kickForce.
        currentFrameForce = 0;
		windforce = kickData.windForce;
        
        // Every timing check in Update and FixedUpdate measures from this moment.
        lastKickTime = TimeManager.Instance.MasterSource.TotalTime;
        renderer.castShadows = false;
    }

    void Awake() 
    {
        door = GameObject.FindGameObjectWithTag("Door");
        trailRenderer = gameObject.GetComponent<TrailRenderer>();
    }

    void FreezeAll() 
    {
        renderer.enabled = false;
        collider.enabled = false;
    }

    void FirstBallReady() 
    {
        renderer.enabled = true;
    }

    void OnPrepareFirstShot() 
    {
        renderer.enabled = false;
    }

    void Start() 
    {
        targetsMask = 1 << LayerMask.NameToLayer("Targets");
        gameManager = GameObject.Find("Managers").GetComponentInChildren<FKGameManager>();
        interfaces = GameObject.Find("Managers").GetComponentInChildren<FKInterface>();
        soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();
        speaker = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSpeakerSoundsManager>();
        prevPos = transform.position;
    }

	 Vector3 windforce;

    void Update()
    {
        // Misses are judged only while a kick is active, nothing has been hit and nothing has been
        // announced.
        if(lastKickTime >= 0 && hitType == HitTypes.nothing && !commented)
        {
            float doorX = door.transform.position.x;
            float doorZ = door.transform.position.z;

            // Once the ball's x is more than 0.6 below the door's x, z picks the outcome. For
            // example, z = 5 is missRight, z = 12 is missWideRight, z = -10 is missWideLeft and z
            // = 1 is tooShort.
            if(transform.position.x < doorX-0.6f)
            {
                if(transform.position.z > 3.5)
                {                 
                    if(transform.position.z > 9)
                        AddCommentary(BallCommentType.missWideRight);
                    else
						AddCommentary(BallCommentType.missRight);
                }
                else if(transform.position.z < -3.5)
                {
                    if(transform.position.z < -9)
                        AddCommentary(BallCommentType.missWideLeft);
                    else
						AddCommentary(BallCommentType.missLeft);
                }
                else
                {
                    AddCommentary(BallCommentType.tooShort);
                }
            }
            else
            {
                // Otherwise, if the ball is still under height 1 more than 0.8 s after the kick,
                // it counts as too short.
                float now = TimeManager.Instance.MasterSource.TotalTime;
                if(now - lastKickTime > 0.8f)
                {
                    if(transform.position.y < 1)
                    {
                        AddCommentary(BallCommentType.tooShort);
                    }
                }
            }
        }
    }

    void AddCommentary(BallCommentType commentType)
    {
        // Set before anything else, so Update's checks stop on the next frame.
        commented = true;
        Debug.Log("comment type"+commentType);
        switch(commentType)
        {
            // Hit outcomes produce no speaker sound or broadcast here.
            case BallCommentType.hitTarget:
                break;
            case BallCommentType.hitBackPlane:
                break;
            case BallCommentType.hitPost:
                speaker.SendMessage("PlayCrowdBallOut");
                speaker.SendMessage("PlayPost");
                break;
            case BallCommentType.missLeft:
                // The second argument is 1 for an ordinary miss and 2 for a wide one.
                speaker.SendMessage("PlayBadKicksLeft", 1);
                LevelRoot.Instance.BroadcastMessage("OnMissed");
                break;
            case BallCommentType.missRight:
                speaker.SendMessage("PlayBadKicksRight", 1);
                LevelRoot.Instance.BroadcastMessage("OnMissed");
                break;
            case BallCommentType.missWideLeft:
                speaker.SendMessage("PlayBadKicksLeft", 2);
                LevelRoot.Instance.BroadcastMessage("OnMissed");
                break;
            case BallCommentType.missWideRight:
                speaker.SendMessage("PlayBadKicksRight", 2);
                LevelRoot.Instance.BroadcastMessage("OnMissed");
                break;
            case BallCommentType.tooShort:
                speaker.SendMessage("PlayShortKicks");
                LevelRoot.Instance.BroadcastMessage("OnMissedShort");
                break;

        }
    }

    public void AddExplosion(Vector3 position)
    {
        GameObject fx = (GameObject)Instantiate(fxExplosion);
        Transform fxTransform = fx.transform;
        fxTransform.position = position;
        // Each effect instance destroys itself 5.5 s after it is spawned.
        Destroy(fxTransform.gameObject, 5.5f);
    }

    public void AddBackExplosion(Vector3 position)
    {
        GameObject fx = (GameObject)Instantiate(fxBackExplosion);
        Transform fxTransform = fx.transform;
        fxTransform.position = position;
        Destroy(fxTransform.gameObject, 5.5f);
    }
    public void AddBonusExplosion(Vector3 position)
    {
        GameObject fx = (GameObject)Instantiate(fxBonusExplosion);
        Transform fxTransform = fx.transform;
        fxTransform.position = position;
        Destroy(fxTransform.gameObject, 5.5f);
    }

    /// <summary>
    /// Bonus hits are handled for each hit as they are found and do not end the sweep. Among the
    /// other hits, the last normal target and the last back plane are kept. A normal target wins
    /// over a back plane, and only the winner is notified. After a hit, the ball's velocity is
    /// halved and hasHitTarget stops later sweeps.
    /// </summary>
    void OnTargetCollision(RaycastHit[] hits)
    {
        
        RaycastHit normalTarget = new RaycastHit() ;
        RaycastHit backTarget = new RaycastHit() ;
        bool hasHitNormal = false;
        bool hasHitBackPlane = false;

        foreach(RaycastHit hit in hits)
        {
            
            if(hit.collider.name.Contains("Bonus"))
            {
                hit.collider.gameObject.SendMessage("OnCollision", hit);
                AddBonusExplosion(hit.point);
                continue;
            }
            else if(hit.collider.name.Contains("BackTargetPlane"))
            {
                hasHitBackPlane = true;
                backTarget = hit;
            }
            else
            {
                hasHitNormal = true;
                normalTarget = hit;
            }
        }
        
        if(hasHitNormal || hasHitBackPlane)
        {
            if(hasHitNormal)
            {
                hitType = HitTypes.target;
                AddExplosion(normalTarget.point);
                // Broadcast with no argument; a receiver is not required.
                LevelRoot.Instance.BroadcastMessage("OnTargetHit", SendMessageOptions.DontRequireReceiver);
                normalTarget.collider.gameObject.SendMessage("OnCollision", normalTarget);
            }
            else
            {
                hitType = HitTypes.backPlane;
                AddBackExplosion(backTarget.point);
                LevelRoot.Instance.BroadcastMessage("OnBackPlaneHit", SendMessageOptions.DontRequireReceiver);
                backTarget.collider.gameObject.SendMessage("OnCollision", backTarget);
            }
            
            rigidbody.velocity = rigidbody.velocity * 0.5f;
            hasHitTarget = true;
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.name.Contains("Pole"))
        {
            soundsManager.SendMessage("PlayPost");
            // The post commentary plays only after a target or back plane hit has set hitType;
            // otherwise only the sound plays.
            if(hitType != HitTypes.nothing)
                AddCommentary(BallCommentType.hitPost);
        }        
    }


    void FixedUpdate() 
    {
        // While the game waits to start, nothing runs: no kick force, no sweep and no stop check.
        if(gameManager.GameState == FKGameManager.GameStates.WaitStart)
            return;
        
        float now = TimeManager.Instance.MasterSource.TotalTime;

        if(currentFrameForce >= 0)
        {
            // The force is applied just behind the ball's center, along its local z, which can add
            // spin as well as push.
            rigidbody.AddForceAtPosition(kickForce, transform.TransformPoint(Vector3.forward * -0.05f), ForceMode.Force);
            currentFrameForce++;
            // Counts from 0 up to totFrameToApplyForce, so the force is applied totFrameToApplyForce
            // times.
            if(currentFrameForce >= totFrameToApplyForce)
                currentFrameForce = -1;
        }

        if(!hasHitTarget)
        {					
            Vector3 curPos = transform.position;
            Vector3 movement = curPos - prevPos;
            float movMag = movement.magnitude;
			float ballRadius = 0.16f;
            // The sweep runs from prevPos along this step's movement for its full length, so
            // targets passed between two steps are still found.
            RaycastHit[] hits = Physics.SphereCastAll(prevPos, ballRadius, movement, movMag, targetsMask);
                                        
            if (hits.Length > 0)
            {
				OnTargetCollision(hits);	
            }
        }
        
        // More than 0.8 s after the kick, a ball under height 0.5 loses its wind force and counts
        // as on the ground.
        if(now  - lastKickTime > 0.8f && lastKickTime > 0)
        {
            if(transform.position.y < 0.5f)
            {
                constantForce.force *= 0;
                onGround = true;
            }
        }
        
        // More than 1 s after the kick, a slow ball (speed 0.5 or less) or a low ball (under
        // height 0.6) is reported stopped. Setting lastKickTime to -1 makes this happen once per
        // kick, and OnBallLost follows only when nothing was hit.
        if((lastKickTime > 0) && (now - lastKickTime > 1f))
        {
            if(rigidbody.velocity.magnitude <= 0.5f || transform.position.y < 0.6f)
            {
                gameManager.SendMessage("OnBallStopped");
                lastKickTime = -1;

                if(hitType == HitTypes.nothing)
                    gameManager.SendMessage("OnBallLost");
            }
        } 

        // Must run every step so the next sweep starts where this one ended.
        prevPos = transform.position;
    }

}
