/*
 * Builds a fixed table of 41 level definitions when the component wakes, and hands one out as the
 * current level on request. Each LevelSetup stores ranges for start slot, target slot, wind
 * strength and launch angle, and rolls concrete values from them in Randomize, which its
 * constructor runs at once. Randomize reads the manager's Inspector-assigned position arrays. It
 * also shares the manager's prevWindIdx and sameWindCount across every LevelSetup, so wind rolls
 * of consecutive constructions or rerolls affect one another. Start triggers the interface fade
 * and broadcasts FreezeAll under the level root. Update sends the level-start messages once
 * sendLevelStartedMsg is set.
 */
using UnityEngine;

public class FKLevelsManager : MonoBehaviour {

    /// <summary>
    /// Holds 41 entries indexed from 0, filled by InitializeLevels during Awake;
    /// PrepareCurrentLevelSetup maps 1-based level numbers onto it.
    /// </summary>
    protected LevelSetup[]  levels;

    /// <summary>
    /// Null until PrepareCurrentLevelSetup has been called.
    /// </summary>
    protected LevelSetup currentLevelSetup;

    /// <summary>
    /// Counts how many times in a row Randomize rolled the same wind direction as the previous
    /// roll; when it reaches 2 the direction is shifted. One counter is shared by all LevelSetup
    /// instances.
    /// </summary>
    protected int sameWindCount = 0;

    /// <summary>
    /// Last wind direction chosen by any LevelSetup.Randomize, from 1 to 6; the starting 0 can
    /// never equal a roll.
    /// </summary>
    protected int prevWindIdx = 0;

    /// <summary>
    /// Start-slot transforms per distance band. Randomize reads element slot-1 from one of these
    /// arrays, and the levels in every band use slot numbers up to 5, so each array needs at least
    /// five entries.
    /// </summary>
    public Transform[] veryClosePositions;

    public Transform[] closePositions;

    public Transform[] midPositions;

    public Transform[] farPositions;

    public Transform[] veryFarPosition;

    public LevelSetup CurrentLevelSetup
    {
        get { return currentLevelSetup; }
    }

    /// <summary>
    /// Takes a 1-based level number: 1 gives levels[0] and 41 gives levels[40], while 0 or anything
    /// above 41 throws IndexOutOfRangeException. The setup keeps the values rolled when it was
    /// built unless Randomize is called on it again.
    /// </summary>
    public void PrepareCurrentLevelSetup(int levelIndex)
    {
        currentLevelSetup = levels[levelIndex-1];
    }

	void OnLevelStarted()
	{
		Debug.Log("ON level started di FKLevelsManager");
	}

	/// <summary>
	/// Running in Awake means the table, and the rolls that read the position arrays, are ready
	/// before any Start in the scene runs.
	/// </summary>
	void Awake()
	{
		InitializeLevels();
	}

	void Start()
	{
        Debug.Log("start di FKlevelsManager");
		// FindGameObjectWithTag returns null when no object carries the tag, and this line then
		// throws.
		GameObject.FindGameObjectWithTag("Interface").SendMessage("InitFade");
		LevelRoot.Instance.BroadcastMessage("FreezeAll");
	}

    protected bool firstFrame = true;

    protected bool secondFrame = false;

    protected bool sendLevelStartedMsg = false;
	/// <summary>
	/// Does nothing until sendLevelStartedMsg is true. On the first such frame both blocks run in
	/// the same call, because the first block sets secondFrame before the second block tests it.
	/// Freeze is broadcast, then OnLevelStarted_Managers is sent with a StartLevelMessage(0,
	/// false). Afterwards both flags stay false, so the sequence happens once.
	/// </summary>
	void Update()
    {
        if(sendLevelStartedMsg)
        {
            if(firstFrame)
            {
                firstFrame = false;
                secondFrame = true;
                LevelRoot.Instance.BroadcastMessage("Freeze");
            }

            if(secondFrame)
            {
                GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers", new FKInterface.StartLevelMessage(0, false));
            
                secondFrame = false;
            }
        }
    }

    /// <summary>
    /// Resets the shared wind-repeat state first, because every LevelSetup constructor below calls
    /// Randomize, which reads and writes it. The 41 constructions therefore form one chain of wind
    /// rolls.
    /// </summary>
    protected void InitializeLevels()
    {
        sameWindCount = 0;
        prevWindIdx = 0;

        levels = new LevelSetup[41];

        // Arguments in order are target shape, speed, candidate target slots, distance band
        // choosing the start-slot array, candidate 1-based start slots, launch angle {min, max}
        // and wind {min, max}. For example, levels[0] always starts at slot 3 of
        // veryClosePositions and always rolls a wind of exactly 1.
        levels[0]  = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{3},             LevelSetup.DistanceTypes.VeryClose, new StartAngles(new int[]{3}),             new int[]{4, 5},  new int[]{1, 1},   this);
        levels[1]  = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{3},             LevelSetup.DistanceTypes.VeryClose, new StartAngles(new int[]{2}),             new int[]{5, 7},  new int[]{2, 3},   this);
        levels[2]  = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{2},             LevelSetup.DistanceTypes.VeryClose, new StartAngles(new int[]{5}),             new int[]{5, 7},  new int[]{4, 4},   this);
        levels[3]  = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{5},             LevelSetup.DistanceTypes.VeryClose, new StartAngles(new int[]{1}),             new int[]{6, 12}, new int[]{5, 5},   this);
        levels[4]  = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{3},             LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{4, 2}),          new int[]{6, 7},  new int[]{5, 6},   this);
        levels[5]  = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{2, 4},          LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{5}),             new int[]{6, 12}, new int[]{6, 7},   this);
        levels[6]  = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{1, 5},          LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{3}),             new int[]{6, 12}, new int[]{8, 9},   this);
        levels[7]  = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{3},             LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{3}),             new int[]{8, 12}, new int[]{8, 9},   this);
        levels[8]  = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{1},             LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{7, 8},   this);
        levels[9]  = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{2, 4},          LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{1, 5}),          new int[]{8, 14}, new int[]{10, 10}, this);
        levels[10] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0.5f, new int[]{2, 4},          LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{5, 5},   this);
        levels[11] = new LevelSetup(LevelSetup.TargetShapes.Cube,      0f,   new int[]{2},             LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{3}),             new int[]{8, 14}, new int[]{6, 6},   this);
        levels[12] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{1},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{7, 7},   this);
        levels[13] = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{2},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{8, 8},   this);
        levels[14] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0.5f, new int[]{2},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{6, 6},   this);
        levels[15] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{2, 4},          LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{8, 8},   this);
        levels[16] = new LevelSetup(LevelSetup.TargetShapes.Cube,      0f,   new int[]{3},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{9, 9},   this);
        levels[17] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0.5f, new int[]{3},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{3}),             new int[]{8, 14}, new int[]{7, 7},   this);
        levels[18] = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{3},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{8, 14}, new int[]{9, 9},   this);
        levels[19] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{2, 4},          LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{8, 14}, new int[]{11, 11}, this);
        levels[20] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{1, 5},          LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{12, 12}, this);
        levels[21] = new LevelSetup(LevelSetup.TargetShapes.Cube,      0f,   new int[]{4, 5},          LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{12, 12}, this);
        levels[22] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{2, 4},          LevelSetup.DistanceTypes.VeryClose, new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{8, 14}, new int[]{5, 6},   this);
        levels[23] = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{1, 2},          LevelSetup.DistanceTypes.VeryClose, new StartAngles(new int[]{1, 2, 4, 5}),    new int[]{8, 14}, new int[]{5, 7},   this);
        levels[24] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{1, 5},          LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{2, 4}),          new int[]{8, 14}, new int[]{5, 7},   this);
        levels[25] = new LevelSetup(LevelSetup.TargetShapes.Cube,      0f,   new int[]{1, 2},          LevelSetup.DistanceTypes.Close,     new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{8, 14}, new int[]{6, 8},   this);
        levels[26] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{1, 2},          LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{3}),             new int[]{7, 14}, new int[]{6, 9},   this);
        levels[27] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0.5f, new int[]{1, 2, 3},       LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{7, 9},   this);
        levels[28] = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{3},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{2, 4}),          new int[]{7, 14}, new int[]{7, 9},   this);
        levels[29] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0.5f, new int[]{3},             LevelSetup.DistanceTypes.Mid,       new StartAngles(new int[]{1, 5}),          new int[]{7, 14}, new int[]{7, 9},   this);
        levels[30] = new LevelSetup(LevelSetup.TargetShapes.Cube,      0f,   new int[]{1, 5},          LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{2, 3, 4}),       new int[]{7, 14}, new int[]{6, 9},   this);
        levels[31] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{2, 3, 4},       LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{4, 5}),          new int[]{7, 14}, new int[]{7, 10},  this);
        levels[32] = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{2},             LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2}),          new int[]{7, 14}, new int[]{6, 10},  this);
        levels[33] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0.5f, new int[]{1, 2, 3},       LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{8, 11},  this);
        levels[34] = new LevelSetup(LevelSetup.TargetShapes.VerDouble, 0f,   new int[]{1, 2, 3, 4, 5}, LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{10, 12}, this);
        levels[35] = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{1, 2},          LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{7, 10},  this);
        levels[36] = new LevelSetup(LevelSetup.TargetShapes.HorDouble, 0f,   new int[]{3},             LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{7, 11},  this);
        levels[37] = new LevelSetup(LevelSetup.TargetShapes.Cube,      0f,   new int[]{1, 2, 3},       LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{8, 12},  this);
        levels[38] = new LevelSetup(LevelSetup.TargetShapes.Cube,      0f,   new int[]{4, 5},          LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{7, 11},  this);
        levels[39] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0f,   new int[]{1, 2, 3, 4, 5}, LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{8, 12},  this);
        levels[40] = new LevelSetup(LevelSetup.TargetShapes.VerSingle, 0.5f, new int[]{1, 5},          LevelSetup.DistanceTypes.Far,       new StartAngles(new int[]{1, 2, 3, 4, 5}), new int[]{7, 14}, new int[]{7, 9},   this);
    }

    /// <summary>
    /// Wraps the list of 1-based start-slot numbers; LevelSetup keeps this same array reference.
    /// </summary>
    public class StartAngles
    {
        public int[] angles;

        public StartAngles(int[] _angles)
        {
            angles = _angles;
        }
    }
    
    /// <summary>
    /// Holds one level's ranges and the concrete values last rolled from them. Each public property
    /// returns either a rolled value or a fixed setting, never a range.
    /// </summary>
    public class LevelSetup
	{
		public enum TargetShapes
		{
			VerDouble, VerSingle, VerMoving, HorDouble, HorSingle, HorMoving, Cube, CubeMoving,
            BackPlane
		}
		
		public enum DistanceTypes
		{
            VeryClose, Close, Mid, Far, VeryFar
		}
		
		protected DistanceTypes 	distanceType;
		
		protected TargetShapes 		targetShape;
		
		/// <summary>
		/// Candidate target slot numbers; each roll copies one of them unchanged into
		/// targetPositionIndex.
		/// </summary>
		protected int[]				shapePos;
		
		/// <summary>
		/// Candidate 1-based start slots taken from StartAngles.
		/// </summary>
		protected int[] 			angles;
		
        /// <summary>
        /// Wind strength as a {min, max} pair, both inclusive.
        /// </summary>
        protected int[] 			winds;
		
		/// <summary>
		/// Launch-angle magnitude as a {min, max} pair, both inclusive; the sign is rolled
		/// separately.
		/// </summary>
		protected int[] startShootAngles;
		
		/// <summary>
		/// Rolled wind direction, from 1 to 6.
		/// </summary>
		protected int windDirection;
		
		protected int currentWind;
        protected int currentAngle;
		
		/// <summary>
		/// Position of the chosen start slot with y forced to 0.
		/// </summary>
		protected Vector3 startPosition;
		
		protected int targetPositionIndex;
		
		protected int startShootAngle;
		
		protected float speed;

        protected FKLevelsManager levelsManager;
		
		/// <summary>
		/// Stores the arguments and rolls immediately, so levelsManager's position arrays must
		/// already be assigned when a LevelSetup is created.
		/// </summary>
		public LevelSetup(TargetShapes _targetShape, float _speed, int[] _shapePos,  DistanceTypes _distanceType, StartAngles _angles,
                          int[] _startShootAngles, int[] _winds, FKLevelsManager _levelsManager)
		{
			// set the target shape
			targetShape = _targetShape;
			
			// fill in the target pos array
			shapePos = _shapePos;

            distanceType = _distanceType;
            
			angles = _angles.angles;
            winds = _winds;

            levelsManager = _levelsManager;

            startShootAngles = _startShootAngles;
            speed = _speed;
			
			Randomize();
        }
		
		public Vector3 StartPosition
		{
			get { return startPosition; }
		}
		
		public int TargetPositionIndex
		{
			get { return targetPositionIndex; }
		}
		
		public TargetShapes TargetShape
		{
			get { return targetShape; }
		}
		
		/// <summary>
		/// Returns the rolled wind strength, not the range.
		/// </summary>
		public int WindSpeed
		{
			get { return currentWind; }
		}
		
		public int WindDirection
		{
			get { return windDirection; }
		}
		
		public int StartShootAngle
		{
			get { return startShootAngle; }
		}

        public float Speed
        {
            get { return speed; }
        }
		
		/// <summary>
		/// Rolls start position, target slot, wind direction, wind strength and launch angle, in
		/// that order. Random.Range with int bounds excludes the upper bound, so Random.Range(0,
		/// array.Length) yields any valid index. Calling it again rerolls a level and continues the
		/// manager's shared wind-repeat chain.
		/// </summary>
		public void Randomize()
		{
			// prepare the desired TrackAngles styles depending on the selected distance type
			Transform[]	 anglesSlots;
            
            switch(distanceType)
			{
			case DistanceTypes.VeryClose:
				anglesSlots = levelsManager.veryClosePositions;
				break;
			case DistanceTypes.Close:
				anglesSlots = levelsManager.closePositions;
				break;
			case DistanceTypes.Mid:
				anglesSlots = levelsManager.midPositions;
				break;
            case DistanceTypes.Far:
				anglesSlots = levelsManager.farPositions;
				break;
            // VeryFar, and any other value, falls back to closePositions.
            default:
                anglesSlots = levelsManager.closePositions;
                break;
			}

			// set the ball start position
            
            int slotToUse = angles[Random.Range(0, angles.Length)];
            
            // Slots are 1-based, so slot 3 reads element 2. A candidate list of one slot, such as
            // {3}, always gives the same start.
            startPosition = anglesSlots[slotToUse - 1].position;
            
            // Only the horizontal placement of the slot is kept.
            startPosition.y = 0;
			
			// set the target position
			targetPositionIndex = shapePos[Random.Range(0, shapePos.Length)];
			
			// set the wind direction
            windDirection = Random.Range(0, 10000);
            // Maps 0..9999 onto 1..6. For example, 4321 % 6 is 1, giving direction 2.
            windDirection = windDirection % 6 + 1;

            // Compares against the last direction stored by any LevelSetup, so repeats are tracked
            // across levels, not per level.
            if (windDirection == levelsManager.prevWindIdx)
            {
                levelsManager.sameWindCount = levelsManager.sameWindCount + 1;
                // Once the same direction has come up three times in a row, the repeat is shifted.
                if (levelsManager.sameWindCount >= 2)
                {
                    // Random.Range(1, 3) adds 1 or 2. Example: the previous direction is 5, the
                    // count reaches 2, and the roll adds 2, giving 7. That is out of range, so the
                    // next lines replace it and restart the count.
                    windDirection = windDirection + Random.Range(1, 3);
                    if (windDirection > 6)
                    {
                        // Yields 1, 2 or 3. When a shift stays within 6, the count is not reset,
                        // so an immediate repeat of the shifted value on the next roll is shifted
                        // again.
                        windDirection = Random.Range(1, 4);
                        levelsManager.sameWindCount = 0;
                    }
                }
            }
            else
            {
                // A different direction ends the run.
                levelsManager.sameWindCount = 0;
            }

            // choose one speed
			// winds is a {min, max} pair, and the +1 makes max reachable. For example, {7, 9}
			// yields 7, 8 or 9.
			currentWind = Random.Range(winds[0], winds[1] + 1);
			
			// set the launch direction
			float direction = 1;
			// Coin flip for the sign of the launch angle.
			if(Random.Range(0, 2) == 0) direction = -1;
			// Example: with startShootAngles {8, 14}, a roll of 10 and a direction of -1 give -10.
			// Casting ±1 to int is exact.
			startShootAngle = Random.Range(startShootAngles[0], startShootAngles[1]+1) * (int) direction;

            // Stored after any shift, so the next roll compares against the direction actually
            // used.
            levelsManager.prevWindIdx = windDirection;
        }
	}
	
}
