/*
 * Runs one target shape through a level. Awake caches the breakable child pieces and their
 * starting poses, indexed by the number at the end of each child's name. OnSetup shows the target
 * only when the level asks for its shape: it places the target at a 1-based position, rebuilds the
 * pieces and starts activation. Update then scales and tints the pieces in, fades the tint down,
 * scrolls or rotates their texture, and moves Ver shapes between positions. OnCollision gives each
 * piece a rigidbody and blasts the pieces apart. OnReset and FreezeAll move the target out of
 * view, and OnReset also restores the pieces. OnLevelStarted must precede OnSetup.
 */
using UnityEngine;
using System;
using SBS.Math;

public class FKTarget : MonoBehaviour {

	public float cubeRotationSpeed = 90;
	public float verticalShiftSpeed = 0.25f;
	public float horizontalShiftSpeed = 0.25f;
	
	/// <summary>
	/// Read with 1-based indices (positions[posIndex - 1]). Vertical movement uses indices 1 and 5,
	/// so moving targets need at least five entries.
	/// </summary>
	public Vector3[] positions;
	public Transform bonusAnchor;
	
	public FKLevelsManager.LevelSetup.TargetShapes targetShape;
	public GameObject pieces;
	/// <summary>
	/// Indexed, like piecesRef, by the child's name number minus one, not by child order.
	/// </summary>
	protected SBSMatrix4x4[] piecesTransforms;

	protected float startTime;
	protected int posIndex;

	protected FKGameManager gameManager;
	protected FKBonusManager bonusManager;

	protected bool activated;
	protected float speed;

	protected GameObject[] piecesRef;
	protected bool activatingPieces;
	protected bool fadingPieces;
	/// <summary>
	/// Per-piece start time and length. StartActivation writes them for the scale-in, and
	/// StartFading overwrites them for the tint fade.
	/// </summary>
	protected float[] activationTimes;
	protected float[] durations;

	/// <summary>
	/// For cube shapes this accumulates rotation without limit. For Hor and Ver shapes Frac keeps
	/// it in [0,1).
	/// </summary>
	protected float shiftValue;
	protected int nextPosIndex = -1;

	/// <summary>
	/// Hides each piece (zero scale, zero tint, identity texture transform) and staggers its start.
	/// k = n/count sets a start offset from 0 up to count*0.05 seconds and a duration from 0.5 down
	/// toward 0.15. With 10 pieces, piece 5 (k 0.5) starts 0.25 s later and lasts 0.325 s.
	/// </summary>
	private void StartActivation() {
		shiftValue = 0;
		
	    float time = TimeManager.Instance.MasterSource.TotalTime;
		float count = piecesRef.Length;
		
		for (int n = 0; n < piecesRef.Length; ++n) {
			piecesRef[n].transform.localScale = Vector3.zero;
			piecesRef[n].renderer.material.SetColor("_TintColor", new Color(0, 0, 0, 0));
			piecesRef[n].renderer.material.SetMatrix("_Transform", Matrix4x4.identity);
			
			float k = n / count;
			activationTimes[n] = time + SBSEasing.EaseNone(k, 0, count * 0.05f, 1);
			durations[n] = SBSEasing.EaseNone(k, 0.5f, -0.35f, 1);
		}
		
		activatingPieces = true;
	}

	/// <summary>
	/// All pieces fade together, each over 0.5 s from the same moment.
	/// </summary>
	private void StartFading() {
	    float time = TimeManager.Instance.MasterSource.TotalTime;
		
		for (int n = 0; n < piecesRef.Length; ++n) {
			activationTimes[n] = time;
			durations[n] = 0.5f;
		}
		
		fadingPieces = true;
	}
	
	/// <summary>
	/// Pieces whose start time has not come yet are skipped and not counted. The phase ends only
	/// when every piece has reached k &gt;= 1. At that point fading starts and OnActivationEnded
	/// goes to this object's components; DontRequireReceiver avoids an error if none handles it.
	/// </summary>
	private void ActivatePieces() {
		if (!activatingPieces) {
			return;
		}
		
	    float time = TimeManager.Instance.MasterSource.TotalTime;
		
		int n = 0;
		int count = durations.Length;
		
		int completed = 0;
		
		for (; n < count; ++n) {
			float k = time - activationTimes[n];
			if (k < 0) {
				continue;
			}
			
			k /= durations[n];
			float val = SBSEasing.EaseInOutCubic(Mathf.Clamp01(k), 0, 1, 1);
			
			piecesRef[n].transform.localScale = new Vector3(val, val, val);
			
			// The tint peaks at 3, the value the fade starts from, so the handover causes no jump.
			val *= 3;
			piecesRef[n].renderer.material.SetColor("_TintColor", new Color(val, val, val, val));
		
			if (k >= 1) {
				++completed;
			}
		}
		
		if (completed == count) {
			activatingPieces = false;
			
			StartFading();
			
			gameObject.SendMessage("OnActivationEnded", SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	private void FadePieces() {
		if (!fadingPieces) {
			return;
		}
		
	    float time = TimeManager.Instance.MasterSource.TotalTime;
		
		int n = 0;
		int count = durations.Length;
		
		int completed = 0;
		
		for (; n < count; ++n) {
			float k = time - activationTimes[n];
			if (k < 0) {
				continue;
			}
			
			k /= durations[n];
			// Eases the tint from 3 down toward 0.7 (3 plus -2.3). The tint stays there once
			// fading ends.
			float val = SBSEasing.EaseOutQuad(Mathf.Clamp01(k), 3, -2.3f, 1);

			piecesRef[n].renderer.material.SetColor("_TintColor", new Color(val, val, val, val));
		
			if (k >= 1) {
				++completed;
			}
		}
		
		if (completed == count) {
			fadingPieces = false;
		}
		
	}
	

	/// <summary>
	/// Cube shapes replace the whole texture matrix with a rotation about the texture centre. Hor
	/// shapes write the offset into the matrix's y translation and Ver shapes into x. For those,
	/// the matrix is read back first so its other entries survive. Other shapes, such as BackPlane,
	/// are left alone.
	/// </summary>
	private void ShiftTexture(float dt) {
		switch (targetShape) {
		case FKLevelsManager.LevelSetup.TargetShapes.Cube:
		case FKLevelsManager.LevelSetup.TargetShapes.CubeMoving:
			shiftValue += dt * cubeRotationSpeed;
			foreach (GameObject piece in piecesRef) {
				piece.renderer.material.SetMatrix("_Transform", SBS.UI.Overlay.RotateAroundPivot(shiftValue, new Vector2(0.5f, 0.5f)));
			}
			break;

		
		case FKLevelsManager.LevelSetup.TargetShapes.HorDouble:
		case FKLevelsManager.LevelSetup.TargetShapes.HorSingle:
		case FKLevelsManager.LevelSetup.TargetShapes.HorMoving:
			shiftValue = SBSMath.Frac(shiftValue + dt * horizontalShiftSpeed);
			foreach (GameObject piece in piecesRef) {
				SBSMatrix4x4 mat = (SBSMatrix4x4)piece.renderer.material.GetMatrix("_Transform");
				SBSVector3 p = mat.position;
				p.y = shiftValue;
				mat.position = p;
				piece.renderer.material.SetMatrix("_Transform", (Matrix4x4)mat);
			}
			break;

		case FKLevelsManager.LevelSetup.TargetShapes.VerDouble:
		case FKLevelsManager.LevelSetup.TargetShapes.VerSingle:
		case FKLevelsManager.LevelSetup.TargetShapes.VerMoving:
			shiftValue = SBSMath.Frac(shiftValue + dt * verticalShiftSpeed);
			foreach (GameObject piece in piecesRef) {
				SBSMatrix4x4 mat = (SBSMatrix4x4)piece.renderer.material.GetMatrix("_Transform");
				SBSVector3 p = mat.position;
				p.x = shiftValue;
				mat.position = p;
				piece.renderer.material.SetMatrix("_Transform", (Matrix4x4)mat);
			}
			break;
		}
	}

	/// <summary>
	/// This is the only place gameManager is set, and OnSetup reads gameManager.IsRepeatShot.
	/// Without this message first, OnSetup throws.
	/// </summary>
	private void OnLevelStarted() {
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>(); 
	}
	
	
	private void OnSetup(FKLevelsManager.LevelSetup levelSetup) {

		// On a repeat shot, every target keeps its current place and state.
		if (targetShape == FKLevelsManager.LevelSetup.TargetShapes.BackPlane || gameManager.IsRepeatShot) {
			return;
		}

		// position the target at the given position index if this is the wanted target
		if (levelSetup.TargetShape == targetShape) {
			posIndex = levelSetup.TargetPositionIndex;
			// TargetPositionIndex is 1-based: index 1 places the target at positions[0].
			transform.position = positions[posIndex - 1];
			
			speed = levelSetup.Speed;
			
			pieces.SetActiveRecursively(true);
			
			for (int n = 0; n < pieces.transform.childCount; ++n) {
				Transform child = piecesRef[n].transform;
			
				// if this is the first time we show up, there is no rigidbody attached (Pieces rigidbodies are attached upon collisions)
				Destroy(child.gameObject.rigidbody);
				
				// piecesRef and piecesTransforms are both indexed by the number in the child's name.
				child.localPosition = piecesTransforms[n].position;
				child.localRotation = piecesTransforms[n].rotation;
			}
			
			// Only the sign of speed matters here. HandleVerMovement always steps at 0.5 units per
			// second.
			if (speed > 0) {
				SetNextVerMovementIndex();
			}

			activated = true;
			
			StartActivation();
		}
		else {
			// Targets of other shapes go to the origin, inactive and hidden.
			transform.position = new Vector3(0, 0,0);
			activated = false;
			pieces.SetActiveRecursively(false);
		}
		
		startTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	/// <summary>
	/// Each child gets a rigidbody with a random mass from 5 to 15 and is pushed away from a point
	/// 0.25 to the right of the hit. The push is 3900*(20 - dist)/20, applied at the hit point, and
	/// is zero beyond 20 units. A piece 2 units away receives 3510.
	/// </summary>
	private void OnCollision(RaycastHit hit) {
		
		Debug.Log("ON COLLISION MSG");
		// backplane neither collide nor explode
		if (targetShape == FKLevelsManager.LevelSetup.TargetShapes.BackPlane) {
			return;
		}
		
		// activate rigidbody on each piece
		for (int n = 0; n < pieces.transform.childCount; ++n) {
			GameObject go = pieces.transform.GetChild(n).gameObject;
			
			go.AddComponent<Rigidbody>();
			go.rigidbody.mass = UnityEngine.Random.Range(5.0f, 15.0f);
			go.rigidbody.inertiaTensor = new Vector3(1, 1, 2) * go.rigidbody.mass * 0.5f;
			
			Vector3 hitPos = hit.point + Vector3.right * 0.25f;
			Vector3 vec = hitPos - go.rigidbody.position;
			
			float dist = vec.magnitude;
			float invDist = 1.0f / dist;
			Vector3 forceDir = -vec*invDist;
			Vector3 forcePos = hit.point;
			
			forceDir*=3900*Mathf.Max(0,20-dist)/20;
		    go.rigidbody.AddForceAtPosition(forceDir, forcePos);
		}
		
	}
	
	
	/// <summary>
	/// Only the active target writes its anchor position into the bonus manager.
	/// </summary>
	void SetBonusAnchorPos(){
		if(activated){
			bonusManager.BonusAnchorPos = bonusAnchor.transform.position;
		}
	}

	/// <summary>
	/// Drops the target to y -50, out of view. activated is unchanged, so Update keeps animating it
	/// there.
	/// </summary>
	private void FreezeAll() {

		if (targetShape == FKLevelsManager.LevelSetup.TargetShapes.BackPlane) {
			return;
		}
		
		Debug.Log("****FREEEZE TARGET" + targetShape);

		transform.position = new Vector3(0, -50, 0);
	}
	
	/// <summary>
	/// Hides the target and restores every piece to its cached pose without rigidbodies, ready for
	/// the next OnSetup. Destroy takes effect at the end of the frame.
	/// </summary>
	private void OnReset() {
		if (targetShape == FKLevelsManager.LevelSetup.TargetShapes.BackPlane) {
			return;
		}
		Debug.Log("*** ON RESET *** " + targetShape);
		transform.position = new Vector3(0, -50, 0);
		activated = false;
		
		pieces.SetActiveRecursively(true);
		for (int n = 0; n < pieces.transform.childCount; ++n) {
			Transform child = piecesRef[n].transform;
			
			Destroy(child.gameObject.rigidbody);
			child.localPosition = piecesTransforms[n].position;
			child.localRotation = piecesTransforms[n].rotation;
		}
		
	}
	
	/// <summary>
	/// bonusManager is looked up before the pieces check, so SetBonusAnchorPos works even on
	/// targets without pieces. Each child name must end in "_" plus a number from 1 to childCount:
	/// "piece_3" goes to index 2. Any other name fails to parse or falls out of range.
	/// </summary>
	private void Awake() {
		
		bonusManager = GameObject.FindGameObjectWithTag("BonusManager").GetComponent<FKBonusManager>();

		if (pieces == null) {
			return;
		}

		// cache the transformation matrices of the pieces to reset position upon activation
		piecesTransforms = new SBSMatrix4x4[pieces.transform.childCount];
		piecesRef = new GameObject[pieces.transform.childCount];
		activationTimes = new float[piecesRef.Length];
		durations = new float[piecesRef.Length];

		for (int n = 0; n < pieces.transform.childCount; ++n) {
		    Transform child = pieces.transform.GetChild(n);
		    
		    int index = int.Parse(child.name.Substring(child.name.LastIndexOf('_') + 1)) - 1;
			
			piecesTransforms[index] = SBSMatrix4x4.TRS(child.localPosition,
			                                           child.localRotation,
			                                           Vector3.one);
			
		    piecesRef[index] = child.gameObject;
		}
		
	}
	
	private void Start() {
	}
	
	/// <summary>
	/// Moves toward positions[nextPosIndex - 1] at 0.5 units per second of master-clock time.
	/// Within 0.05 units of that goal, it picks the next goal instead of moving.
	/// </summary>
	private void HandleVerMovement() {
		if (speed <= 0) {
			return;
		}
		
		Vector3 goalPos = positions[nextPosIndex - 1];
		Vector3 vec = goalPos - transform.position;

		float dist = vec.magnitude;
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		vec.Normalize();
		
		if (dist <= 0.05f) {
			SetNextVerMovementIndex();
		}
		else {
			transform.position = transform.position + vec * dt * 0.5f;
		}
	}
	
	/// <summary>
	/// From 1 the next goal is always 5, and from 5 it is always 1. From 2 to 4 it is 1 or 5 with
	/// equal odds. Any other value leaves nextPosIndex as it was. posIndex takes the new goal at
	/// once, so it always names where the target is heading.
	/// </summary>
	private void SetNextVerMovementIndex() {
		
		switch (posIndex) {
			case 1:
			if (UnityEngine.Random.Range(0, 2) == 0) {
				nextPosIndex = 5;
			}else{
				nextPosIndex = 5;
			}
			break;
			
			case 2	:
			case 3	:
			case 4	:
			if (UnityEngine.Random.Range(0, 2) == 0) {
				nextPosIndex = 1;
			}else{
				nextPosIndex = 5;
			}
			break;
			
			case 5:
			if (UnityEngine.Random.Range(0, 2) == 0) {
				nextPosIndex = 1;
			}else{
				nextPosIndex = 1;
			}
			break;
		}

		posIndex = nextPosIndex;
	}
	
	/// <summary>
	/// Only the Ver shapes move. CubeMoving and HorMoving keep still here, apart from their texture
	/// animation.
	/// </summary>
	private void Update() {
		if (!activated) {
			return;
		}
		
		// backplane has no pieces nor shift texture
		if (targetShape != FKLevelsManager.LevelSetup.TargetShapes.BackPlane) {
			ActivatePieces();
			FadePieces();
			ShiftTexture(TimeManager.Instance.MasterSource.DeltaTime);
		}
		
		switch (targetShape) {
		case FKLevelsManager.LevelSetup.TargetShapes.CubeMoving:
			break;
			
		case FKLevelsManager.LevelSetup.TargetShapes.VerDouble:
			HandleVerMovement();
			break;
			
		case FKLevelsManager.LevelSetup.TargetShapes.VerSingle:
		case FKLevelsManager.LevelSetup.TargetShapes.VerMoving:
			HandleVerMovement();
			break;
		}
		
	}
}
