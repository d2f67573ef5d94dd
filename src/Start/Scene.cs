/*
 * Builds the level as a tree of game objects and then hands it to the engine. Build resets the
 * engine and player prefs, names the level and creates an inactive root. It then calls one builder
 * per part (managers, camera, kick spots, door, targets, bonuses, ball, players, fireworks), and
 * these share the Make, Collide, Animate and Clip helpers. Every placed part is positioned
 * relative to DoorPosition. targetsLayer is looked up at the start of Build and read by the door,
 * target and bonus builders, so those builders only work after that lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: builds the level in code as the scene would hold it (hierarchy, tags, layers,
/// components and their Inspector fields), with placeholder clips, sounds and materials and a plain
/// geometry. The ball flies toward -x; the door stands at x = 40, z = 0; the kick spots lie from
/// x = 54 to x = 69.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Anchor for most positions below. For example, the ball sits at DoorPosition + (18, 0.17, 0)
    /// = (58, 0.17, 0).
    /// </summary>
    public static readonly Vector3 DoorPosition = new Vector3(40f, 0f, 0f);

    /// <summary>Ball mass that lets a kick of about half charge reach the targets.</summary>
    public const float BallMass = 5.5f;

    /// <summary>
    /// Holds 0 until Build looks up the "Targets" layer. BuildDoor, BuildTarget and BuildBonus read
    /// it, so their calls must stay after that lookup.
    /// </summary>
    static int targetsLayer;

    /// <summary>
    /// Clears the engine, builds the level inactive, sets its fields, then activates it so Awake
    /// sees them as in Unity.
    /// </summary>
    public static GameObject Build()
    {
        Engine.Reset();
        PlayerPrefs.Reload();
        // Set before the root is activated, so components reading the level name when they wake
        // see "level_1".
        Application.loadedLevelName = "level_1";
        targetsLayer = LayerMask.NameToLayer("Targets");

        GameObject root = new GameObject("LevelRoot");
        // Children made under an inactive root are inactive in the hierarchy, so no component
        // added anywhere below wakes until the root is activated.
        root.SetActive(false);
        root.AddComponent<TimeManager>();
        root.AddComponent<LevelRoot>();
        root.AddComponent<FKInputs>();

        GameObject managers = Make("Managers", root, Vector3.zero);
        GameObject gameManagers = Make("GameManagers", managers, Vector3.zero, "GameManagers");
        FKGameManager gameManager = gameManagers.AddComponent<FKGameManager>();
        gameManager.crowdMaterials = new Material[] { new Material { name = "crowd_1" }, new Material { name = "crowd_2" } };
        gameManager.bannersMaterials = new Material[] { new Material { name = "banners" } };
        // Each key must name an AudioClip[] field of the script, and the value sets the array's
        // length. For example, { "kickBall", 3 } yields kickBall_1 to kickBall_3.
        FillClips(gameManagers.AddComponent<FKSoundsManager>(), new Dictionary<string, int> {
            { "crowdBallOut", 2 }, { "crowdCombo", 3 }, { "crowdExult", 2 }, { "crowdNoPoints", 2 },
            { "kickBall", 3 }, { "loudSpeaker", 2 } });
        FillClips(gameManagers.AddComponent<FKSpeakerSoundsManager>(), new Dictionary<string, int> {
            { "left30Secs", 3 }, { "badKicks", 3 }, { "badKicksLeft", 2 }, { "badKicksRight", 2 },
            { "extraBonusBall", 2 }, { "extraBonusTime", 2 }, { "celeb", 5 }, { "combos", 7 },
            { "combosEnf", 6 }, { "streakCombos", 2 }, { "streakCombosEnf", 2 }, { "endBallsGameOver", 4 },
            { "hurryUp", 7 }, { "intro", 7 }, { "lastChance", 4 }, { "noten", 9 }, { "okKicks", 11 },
            { "okKicksEnf", 11 }, { "post", 3 }, { "shortKicks", 3 }, { "timeGameOver", 4 },
            { "winGameOver", 4 }, { "wind", 3 } });
        gameManagers.AddComponent<TexShiftManager>();
        gameManagers.AddComponent<CheatsManager>();
        // The interface's own page states are added when it starts; it begins in none of them.
        Make("Interface", managers, Vector3.zero, "Interface").AddComponent<FKInterface>().startState = FKInterface.Void;

        BuildCamera(root);
        BuildSpots(root);
        Make("BonusManager", root, Vector3.zero, "BonusManager").AddComponent<FKBonusManager>();
        BuildDoor(root);
        // Each shape gets its trigger size and piece count. VerDouble is 3 high with 10 pieces,
        // and Cube is 1.2 on every side with 8.
        BuildTarget(root, FKLevelsManager.LevelSetup.TargetShapes.VerDouble, new Vector3(0.3f, 3f, 1.4f), 10);
        BuildTarget(root, FKLevelsManager.LevelSetup.TargetShapes.VerSingle, new Vector3(0.3f, 3f, 1f), 8);
        BuildTarget(root, FKLevelsManager.LevelSetup.TargetShapes.HorDouble, new Vector3(0.3f, 1.4f, 3f), 10);
        BuildTarget(root, FKLevelsManager.LevelSetup.TargetShapes.Cube, new Vector3(1.2f, 1.2f, 1.2f), 8);
        BuildBonus(root, "BonusTime", FKBonusManager.BonusTypes.Time);
        BuildBonus(root, "BonusBall", FKBonusManager.BonusTypes.Ball);
        BuildBall(root);
        BuildPlayers(root);
        BuildFireworks(root);

        // Activation wakes every component added above together, after all fields and references
        // have been set.
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// The parent is set with worldPositionStays false and localPosition is set after it, so
    /// localPosition is relative to the parent. A null tag leaves the object's tag unchanged.
    /// </summary>
    static GameObject Make(string name, GameObject parent, Vector3 localPosition, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        go.transform.localPosition = localPosition;
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    /// <summary>Every AudioClip field gets a placeholder clip, each array the length given.</summary>
    static void FillClips(MonoBehaviour script, Dictionary<string, int> arrayLengths)
    {
        // Only public instance fields are filled, including those the script inherits. Fields of
        // other types are left as they are.
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(script, Clip(field.Name));
            }
            else if (field.FieldType == typeof(AudioClip[]))
            {
                // A field name missing from arrayLengths throws KeyNotFoundException here, which
                // stops the whole build.
                AudioClip[] clips = new AudioClip[arrayLengths[field.Name]];
                for (int i = 0; i < clips.Length; ++i)
                {
                    clips[i] = Clip(field.Name + "_" + (i + 1));
                }
                field.SetValue(script, clips);
            }
        }
    }

    static AudioClip Clip(string name)
    {
        // Every placeholder clip lasts 1.5 seconds.
        return new AudioClip { name = name, length = 1.5f };
    }

    /// <summary>Placeholder clips of the given length; only their time moves.</summary>
    static Animation Animate(GameObject go, float length, params string[] clipNames)
    {
        // Each name serves as both the clip name and the animation state name, and all clips on
        // the object share one length.
        Animation animation = go.AddComponent<Animation>();
        foreach (string clipName in clipNames)
        {
            animation.AddClip(new AnimationClip { name = clipName, length = length }, clipName);
        }
        return animation;
    }

    /// <summary>
    /// Setting the layer moves the whole object to that layer, not just its collider. Solid parts
    /// use layer 0, while the triggers use targetsLayer.
    /// </summary>
    static T Collide<T>(GameObject go, bool trigger, int layer) where T : Collider, new()
    {
        T collider = go.AddComponent<T>();
        collider.isTrigger = trigger;
        go.layer = layer;
        return collider;
    }

    static void BuildCamera(GameObject root)
    {
        GameObject camera = Make("MainCamera", root, new Vector3(72f, 2f, 0f), "MainCamera");
        FiniteStateMachine fsm = camera.AddComponent<FiniteStateMachine>();
        // In FKCameraManager.CamStates order; CameraStates holds each state's messages.
        fsm.stateNames = new string[] { "IdleCamera", "WaitCamera", "FollowCamera", "EndShotCamera", "HappyCamera",
            "SlideshowCamera", "FreezeCamera", "HalfTimeCamera", "PrepareCamera" };
        // The enum value is used as an index into stateNames, so that array must keep the order of
        // FKCameraManager.CamStates.
        fsm.startState = (int)FKCameraManager.CamStates.slideshow;
        camera.AddComponent<FKCameraManager>();
        camera.AddComponent<CameraInterpolator>();
        CameraStates states = camera.AddComponent<CameraStates>();
        states.IdleSourceOffset = new Vector3(0f, 1.8f, -4f);
        states.IdleTargetOffset = new Vector3(0f, 2f, 10f);
        states.FollowSourceOffset = new Vector3(0f, 2f, -4f);
        states.FollowTargetOffset = new Vector3(0f, 3f, 10f);
        states.FollowSourceOffsetKen = new Vector3(0f, 2f, -4f);
        states.FollowTargetOffsetKen = new Vector3(0f, 3f, 10f);
        states.happySourceOffset = new Vector3(0f, 1.7f, 4f);
        states.happyTargetOffset = new Vector3(0f, 1f, 0f);
        states.halfTimeSourceOffset = new Vector3(2f, 1.7f, 4f);
        states.prepareSourceOffset = new Vector3(3f, 1.5f, 2f);
        states.prepareTargetOffset = new Vector3(0f, 1f, 0f);
        Animate(camera, 4f, "camera_anim_1", "camera_anim_2", "camera_anim_3", "camera_anim_4");
    }

    /// <summary>Five kick spots for each distance, spread across the pitch.</summary>
    static void BuildSpots(GameObject root)
    {
        GameObject levels = Make("LevelsManager", root, Vector3.zero, "LevelsManager");
        FKLevelsManager manager = levels.AddComponent<FKLevelsManager>();
        // Each group lies on a line at the given distance in x from the door, with 6 units between
        // spots.
        manager.veryClosePositions = Spots(levels, "VeryClose", 14f, 6f);
        manager.closePositions = Spots(levels, "Close", 18f, 6f);
        manager.midPositions = Spots(levels, "Mid", 23f, 6f);
        manager.farPositions = Spots(levels, "Far", 29f, 6f);
        manager.veryFarPosition = Spots(levels, "VeryFar", 34f, 6f);
    }

    static Transform[] Spots(GameObject parent, string name, float distance, float spread)
    {
        Transform[] spots = new Transform[5];
        for (int i = 0; i < spots.Length; ++i)
        {
            // Spot i is shifted (i - 2) * spread in z, so the five spots run from -12 to +12. For
            // example, Close_1 is at (58, 0, -12) and VeryClose_5 at (54, 0, 12).
            spots[i] = Make(name + "_" + (i + 1), parent, DoorPosition + new Vector3(distance, 0f, (i - 2) * spread)).transform;
        }
        return spots;
    }

    static void BuildDoor(GameObject root)
    {
        GameObject door = Make("Door", root, DoorPosition, "Door");
        // The posts are 9 high and centred at y 7.5, so they span y 3 to 12 at z -3.1 and 3.1.
        // They are solid colliders, unlike the trigger targets.
        Collide<BoxCollider>(Make("PoleLeft", door, new Vector3(0f, 7.5f, -3.1f)), false, 0).size = new Vector3(0.15f, 9f, 0.15f);
        Collide<BoxCollider>(Make("PoleRight", door, new Vector3(0f, 7.5f, 3.1f)), false, 0).size = new Vector3(0.15f, 9f, 0.15f);
        // The crossbar is 6.2 wide at y 3, reaching from one post to the other. The base below it
        // spans y 0 to 3.
        Collide<BoxCollider>(Make("PoleBar", door, new Vector3(0f, 3f, 0f)), false, 0).size = new Vector3(0.15f, 0.15f, 6.2f);
        Collide<BoxCollider>(Make("PoleBase", door, new Vector3(0f, 1.5f, 0f)), false, 0).size = new Vector3(0.2f, 3f, 0.2f);
        foreach (float z in new float[] { -3.08f, 3.3f })
        {
            // A negative z picks the left name, so the flag at -3.08 is FlagLeft and the one at
            // 3.3 is FlagRight.
            GameObject flag = Make(z < 0 ? "FlagLeft" : "FlagRight", door, new Vector3(0.3f, 10.96f, z));
            Animate(flag, 1f, "flag_slow", "flag_mid", "flag_fast");
            flag.AddComponent<FlagAnim>();
        }
        // Placed 0.3 behind the goal line at x 39.7, it is 11 high around y 8.5, spanning y 3 to
        // 14. At 5.8 wide, it fits inside the posts at plus and minus 3.1.
        GameObject backPlane = Make("BackTargetPlane", door, new Vector3(-0.3f, 8.5f, 0f));
        Collide<BoxCollider>(backPlane, true, targetsLayer).size = new Vector3(0.1f, 11f, 5.8f);
        backPlane.AddComponent<FKTarget>().targetShape = FKLevelsManager.LevelSetup.TargetShapes.BackPlane;
    }

    /// <summary>A target parked below the pitch, with its pieces, bonus anchor and five positions across the goal.</summary>
    static void BuildTarget(GameObject root, FKLevelsManager.LevelSetup.TargetShapes shape, Vector3 size, int pieceCount)
    {
        // Each target starts at y -50, below the pitch.
        GameObject target = Make("Target" + shape, root, new Vector3(0f, -50f, 0f));
        Collide<BoxCollider>(target, true, targetsLayer).size = size;
        GameObject pieces = Make("Pieces", target, Vector3.zero);
        for (int n = 1; n <= pieceCount; ++n)
        {
            // Piece n sits at the centre of the nth of pieceCount equal slices of the height. For
            // VerSingle (3 high, 8 pieces), piece 1 is at y -1.3125 and piece 8 at 1.3125.
            Make("Piece_" + n, pieces, new Vector3(0f, size.y * ((n - 0.5f) / pieceCount - 0.5f), 0f)).AddComponent<Renderer>();
        }
        FKTarget script = target.AddComponent<FKTarget>();
        script.targetShape = shape;
        script.pieces = pieces;
        // The anchor is 0.8 above the top face. For a height of 3, that puts it at 1.5 + 0.8 =
        // 2.3.
        script.bonusAnchor = Make("Anchor", target, new Vector3(0f, size.y * 0.5f + 0.8f, 0f)).transform;
        script.positions = new Vector3[5];
        for (int i = 0; i < 5; ++i)
        {
            // All five positions are at x 40.3 and y 5.5, with z running from -2 to 2 in steps of
            // 1.
            script.positions[i] = DoorPosition + new Vector3(0.3f, 5.5f, (i - 2) * 1f);
        }
    }

    static void BuildBonus(GameObject root, string name, FKBonusManager.BonusTypes type)
    {
        GameObject bonus = Make(name, root, Vector3.zero);
        // The pickup is a trigger sphere of radius 0.6 on the targets layer. Its Renderer is on
        // the Gfx child, which is handed over as gfxMdl.
        Collide<SphereCollider>(bonus, true, targetsLayer).radius = 0.6f;
        GameObject gfx = Make("Gfx", bonus, Vector3.zero);
        gfx.AddComponent<Renderer>();
        FKBonus script = bonus.AddComponent<FKBonus>();
        script.bonusType = type;
        script.gfxMdl = gfx;
    }

    static void BuildBall(GameObject root)
    {
        // With a collider radius of 0.16 and a centre height of 0.17, the sphere's lowest point is
        // at y 0.01.
        GameObject ball = Make("Ball", root, DoorPosition + new Vector3(18f, 0.17f, 0f), "Ball");
        ball.AddComponent<Renderer>();
        ball.AddComponent<Rigidbody>().mass = BallMass;
        Collide<SphereCollider>(ball, false, 0).radius = 0.16f;
        ball.AddComponent<ConstantForce>();
        ball.AddComponent<TrailRenderer>();
        FKBall script = ball.AddComponent<FKBall>();
        // Each effect is a separate inactive object under the root that holds a ParticleSystem.
        script.fxExplosion = Placeholder(root, "Explosion");
        script.fxBackExplosion = Placeholder(root, "BackExplosion");
        script.fxBonusExplosion = Placeholder(root, "BonusExplosion");

        GameObject shadow = Make("BallShadow", root, Vector3.zero);
        shadow.AddComponent<Renderer>();
        shadow.AddComponent<BallShadow>();
    }

    static GameObject Placeholder(GameObject root, string name)
    {
        GameObject fx = Make(name, root, Vector3.zero);
        fx.AddComponent<ParticleSystem>();
        fx.SetActive(false);
        return fx;
    }

    static void BuildPlayers(GameObject root)
    {
        // The group stands at (58, 0, 0), over the ball. The kicker ends up at (57.5, 0, -1.5),
        // the holder at (58.5, 0, 0), and the fake ball at the group's origin.
        GameObject players = Make("Players", root, DoorPosition + new Vector3(18f, 0f, 0f), "Players");
        GameObject kicker = Make("Kicker", players, new Vector3(-0.5f, 0f, -1.5f));
        Animate(kicker, 1f, "kick", "happy1_kicker", "happy1_kicker_stay", "happy2_kicker", "happy2_kicker_stay",
            "sad1_kicker", "sad1_kicker_stay", "prepare_kicker");
        kicker.AddComponent<KickerAnim>();
        GameObject holder = Make("Holder", players, new Vector3(0.5f, 0f, 0f));
        Animate(holder, 1f, "holderIdle", "happy1_holder", "happy1_holder_stay", "happy2_holder", "happy2_holder_stay",
            "sad1_holder", "sad1_holder_stay", "prepare_holder", "lookGoal", "fixHelmet", "hurryUp");
        holder.AddComponent<HolderAnim>();
        GameObject fakeBall = Make("FakeBall", players, Vector3.zero);
        fakeBall.AddComponent<Renderer>();
        PlayersManager manager = players.AddComponent<PlayersManager>();
        manager.kicker = kicker;
        manager.holder = holder;
        manager.fakeBall = fakeBall;

        // The referee stands at (46, 0, 8), off to the side between the goal and the kick spots.
        GameObject referee = Make("Referee", root, DoorPosition + new Vector3(6f, 0f, 8f));
        Animate(referee, 1.5f, "idle1", "idle2", "idle1_variation", "idle2_variation", "targetMiss", "targetHit");
        referee.AddComponent<RefereeAnim>();
    }

    /// <summary>The fireworks clip calls its emitters and sounds through clip events.</summary>
    static void BuildFireworks(GameObject root)
    {
        // The fireworks sit at (30, 15, 0), beyond the goal in the ball's flight direction.
        GameObject fireworks = Make("Fireworks", root, DoorPosition + new Vector3(-10f, 15f, 0f));
        AnimEvents events = fireworks.AddComponent<AnimEvents>();
        events.emitters = new ParticleSystem[2];
        events.audioSources = new AudioSource[2];
        // WrapMode.Once plays the clip a single time per start.
        AnimationClip clip = new AnimationClip { name = "fireworks", length = 2f, wrapMode = WrapMode.Once };
        for (int i = 0; i < 2; ++i)
        {
            events.emitters[i] = Make("Rocket" + (i + 1), fireworks, Vector3.zero).AddComponent<ParticleSystem>();
            AudioSource source = Make("RocketSound" + (i + 1), fireworks, Vector3.zero).AddComponent<AudioSource>();
            source.clip = Clip("fireworks_burst_" + (i + 1));
            events.audioSources[i] = source;
            // Each event's stringParameter is the name of the object made in the same pass. Rocket
            // i's emitter and sound events share the time 0.2 + i * 0.6, so rocket 1 fires at 0.2
            // s and rocket 2 at 0.8 s of the 2-second clip.
            clip.AddEvent(new AnimationEvent { functionName = "PlayEmitter", stringParameter = "Rocket" + (i + 1), time = 0.2f + i * 0.6f });
            clip.AddEvent(new AnimationEvent { functionName = "PlaySound", stringParameter = "RocketSound" + (i + 1), time = 0.2f + i * 0.6f });
        }
        // The clip is registered under its own name, "fireworks".
        fireworks.AddComponent<Animation>().AddClip(clip, clip.name);
    }
}
