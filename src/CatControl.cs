/*
 * Drives one cat's behaviour with coroutines and a NavMeshAgent. Start wires up references, spawns
 * a sound child and a tappable collider, places the cat on a node from Stage and starts an idle
 * loop that alternates waiting and walking between random nodes. InitiateActivity breaks that loop
 * for eating, scratching, ball, laser or box, marks the cat busy and starts the matching routine;
 * each activity ends by clearing IsBusy and sending the cat back into the loop. Nodes are borrowed
 * with Stage.GetRandomNode and handed back with ReturnNodeToList, keyed by action type. Update
 * turns the cat, picks move or idle animation from agent speed and starts laser chases.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CatControl : MonoBehaviour
{
    /// <summary>
    /// These coroutines are started by name because Unity's StopCoroutine(string) only stops
    /// coroutines started with that same string; StopCurrentAI and RoutineFinishLaserPenActivity
    /// depend on it.
    /// </summary>
    const string ROUTINE_RANDOM_MOVEMENT_WAIT = "RoutineRandomMovementWait";
    const string ROUTINE_RANDOM_MOVEMENT_GO = "RoutineRandomMovementGo";
    const string ROUTINE_GO_TO_ACTIVITY_DESTINATION = "RoutineGoToActivityDestination";
    const string ROUTINE_EAT = "RoutineEat";
    const string ROUTINE_SCRATCHING_POST = "RoutineScratchingPost";
    const string ROUTINE_FOLLOW_LASER_SPOT = "RoutineFollowLaserSpot";

    /// <summary>
    /// Used both by Update to start a chase and by RoutineLaserPen, which drains interest while the
    /// spot is above this height or farther than LaserPenMaxDistance.
    /// </summary>
    const float LaserPenMaxHeight = 0.25f;
    const float LaserPenMaxDistance = 3f;

    Player Player { get; set; }
    Stage Stage { get; set; }
    Rigidbody RB { get; set; }
    NavMeshAgent NavMeshAgent { get; set; }
    NavMeshPath NavMeshPath { get; set; }
    CatAnimation Anim { get; set; }

    /// <summary>
    /// OccupiedNode is the node the cat currently holds from Stage and is handed back before
    /// another is taken; TargetNode is set just before RoutineRandomMovementGo, which copies it
    /// into OccupiedNode.
    /// </summary>
    Transform OccupiedNode { get; set; }
    Transform TargetNode { get; set; }

    enum CatMoveMode { WALK, TROT, RUN }
    CatMoveMode MoveMode { get; set; }
    string MoveAnimStr { get; set; }

    enum IdleAnimationType { NORMAL, EATING, SCRATCH_POST }

    ActionType ActionCurrent { get; set; }
    IdleAnimationType IdleAnimation { get; set; }

    FoodDish FoodDish { get; set; }
    ScratchPost ScratchPost { get; set; }
    Ball Ball { get; set; }
    Box Box { get; set; }

    Vector3 BallDestination { get; set; }
    /// <summary>
    /// True during a punch, the box jump or a scare; it blocks the movement animation, random idles
    /// and re-pathing in the chase loops.
    /// </summary>
    bool PerformingOddAnimation { get; set; }

    bool LookingAtTarget { get; set; }
    Vector3 LookTarget { get; set; }

    /// <summary>
    /// Chooses where RoutineLeapIntoBox goes: true into the box, false back to the box's jump node.
    /// </summary>
    bool JumpingIn { get; set; }

    bool RecentlyScared { get; set; }
    bool CanInteractWithLaserPen { get; set; }

    /// <summary>
    /// Setting true hides the interact collider at once; setting false leaves it alone, and
    /// Update's UpdateCollider turns it back on when the player is near.
    /// </summary>
    bool _IsBusy = false;
    public bool IsBusy
    {
        get
        {
            return _IsBusy;
        }
        set
        {
            _IsBusy = value;

            if (_IsBusy == true)
            {
                CatCollider.SetActive(false);
            }
        }
    }

    public CatSounds CatSounds { get; set; }

    GameObject CatCollider { get; set; }


    /// <summary>
    /// Runs before the first Update, so every reference Update reads is assigned here.
    /// </summary>
    void Start()
    {
        Player = GameObject.FindWithTag("Player").GetComponent<Player>();
        Stage = GameObject.FindWithTag("GameController").GetComponent<Stage>();
        CanInteractWithLaserPen = true;

        FoodDish = GameObject.Find("Food Dish").GetComponent<FoodDish>();
        ScratchPost = GameObject.Find("Scratch Post").GetComponent<ScratchPost>();
        Box = GameObject.Find("Box").GetComponent<Box>();

        GameObject catSoundsGO = GameObjectFactory.CreateObject(PathFinder.ForCatPrefab(Constants.Prefabs.Cats.CatSounds), null);
        catSoundsGO.transform.SetParent(transform);
        catSoundsGO.transform.localPosition = Vector3.zero;
        CatSounds = catSoundsGO.GetComponent<CatSounds>();

        GameObject catCollider = GameObjectFactory.CreateObject(PathFinder.ForCatPrefab(Constants.Prefabs.Cats.CatInteractCollider), null);
        catCollider.transform.SetParent(transform);
        catCollider.transform.localPosition = Vector3.zero;
        catCollider.transform.localScale = new Vector3(1f, 1f, 1f);
        
        // The collider prefab must carry an EventTrigger; a pointer-down on it calls Touched,
        // which asks the player to throw a ball.
        EventTrigger eventTrigger = catCollider.GetComponent<EventTrigger>();
        EventTrigger.Entry pointerDownEvent = new EventTrigger.Entry();
        pointerDownEvent.eventID = EventTriggerType.PointerDown;
        pointerDownEvent.callback.AddListener((eventData) => { Touched(); });
        eventTrigger.triggers.Add(pointerDownEvent);

        CatCollider = catCollider;

        RB = GetComponent<Rigidbody>();
        NavMeshAgent = GetComponent<NavMeshAgent>();
        Anim = gameObject.AddComponent<CatAnimation>();

        // ActionCurrent still holds its default value here, so the first node comes from that
        // type's list.
        OccupiedNode = Stage.GetRandomNode(ActionCurrent);
        transform.position = OccupiedNode.transform.position;

        SetLookDirection();
        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_WAIT);
    }

    void SetLookDirection()
    {
        // Using the cat's own height as the target's y keeps the turn purely horizontal.
        transform.LookAt(new Vector3(-1.16f, transform.position.y, -1.2f));
    }

    void Update()
    {
        if (LookingAtTarget)
        {
            Quaternion rot = GetLookRotation(LookTarget);
            // Slerp by a fraction of the remaining angle eases in: at 60 fps each frame covers
            // about 11/60 ≈ 0.18 of what is left.
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 11f);
        }

        float speed = NavMeshAgent.velocity.magnitude;

        // Above 0.1 the cat counts as moving and plays MoveAnimStr from the current move mode;
        // otherwise the idle choice runs every frame, and RunAnimation's state check keeps it from
        // restarting.
        if (speed > 0.1f)
        {
            if (!PerformingOddAnimation)
            {
                Anim.RunAnimation(MoveAnimStr, 0.15f);
            }
        }
        else
        {
            PlayIdleAnim();
        }

        if (IsBusy == false)
        {
            UpdateCollider();

            // Only an idle, non-busy cat reacts to the laser, and not in the 1.5 seconds after its
            // last chase: within 1.95 units and with the spot below 0.25 in world height.
            float distToLaserSpot = Stage.GetDistanceToLaserSpot(transform.position);

            if (distToLaserSpot < 1.9499999f)
            {
                float laserSpotHeight = Stage.LaserSpot.transform.position.y;

                if (laserSpotHeight < LaserPenMaxHeight && CanInteractWithLaserPen)
                {
                    InitiateActivity(ActionType.LASER_PEN);
                }
            }
        }
    }


    /// <summary>
    /// Distance is measured on the ground plane only, so height differences are ignored. Example:
    /// cat at (0,0,0), player at (3,1.7,4) gives 5, which is not under 4.75, so the collider is
    /// hidden.
    /// </summary>
    void UpdateCollider()
    {
        float dist = Vector2.Distance(new Vector2(transform.position.x, transform.position.z),
            new Vector2(Player.transform.position.x, Player.transform.position.z));

        if (dist < 4.75f)
        {
            CatCollider.SetActive(true);
        }
        else
        {
            CatCollider.SetActive(false);
        }
    }


    /// <summary>
    /// Eating and scratching animations play only within 0.7 of their object; farther away the cat
    /// falls back to a random idle and stops facing the object.
    /// </summary>
    void PlayIdleAnim()
    {
        switch (IdleAnimation)
        {
            case IdleAnimationType.NORMAL:
                if (!PerformingOddAnimation)
                {
                    Anim.PlayRandomIdleAnimation();
                }
                break;
            case IdleAnimationType.EATING:
                float distToFoodDish = Vector3.Distance(transform.position, FoodDish.transform.position);

                if (distToFoodDish < 0.7f)
                {
                    Anim.RunAnimation(Constants.Animations.Eat, 0.3f);
                    LookingAtTarget = true;
                    LookTarget = FoodDish.transform.position;
                }
                else
                {
                    Anim.PlayRandomIdleAnimation();
                    LookingAtTarget = false;
                }
                break;
            case IdleAnimationType.SCRATCH_POST:
                float distToScratchPost = Vector3.Distance(transform.position, ScratchPost.transform.position);

                if (distToScratchPost < 0.7f)
                {
                    Anim.RunAnimation(Constants.Animations.ScratchPostStart, 0.1f);
                    LookingAtTarget = true;
                    LookTarget = ScratchPost.transform.position;
                }
                else
                {
                    Anim.PlayRandomIdleAnimation();
                    LookingAtTarget = false;
                }
                break;
        }
    }


    Quaternion GetLookRotation(Vector3 lookTarget)
    {
        // Flattening the target to the cat's height gives a yaw-only rotation for Update's Slerp.
        Vector3 dir = new Vector3(lookTarget.x, transform.position.y, lookTarget.z) - transform.position;
        return Quaternion.LookRotation(dir);
    }

    #region Animation Events

    /// <summary>
    /// Animation event from the punch clips; dir comes from the event and flips the sideways push.
    /// The ball is hit only during a ball activity and within 0.4, forward by 8–11 plus 3–5
    /// sideways.
    /// </summary>
    public void AE_Punch(int dir)
    {
        if (ActionCurrent == ActionType.BALL)
        {
            float dist = Vector3.Distance(transform.position, Ball.transform.position);

            if (dist < 0.4f)
            {
                Vector3 sidewaysForce = transform.right * dir * Random.Range(3f, 5f);
                Ball.AddForce(transform.forward * Random.Range(8f, 11f) + sidewaysForce, true);
            }
        }
    }

    /// <summary>
    /// Animation event from the Jump clip; the leap's direction is decided by JumpingIn.
    /// </summary>
    public void AE_JumpStart()
    {
        CatSounds.PlayBounceSound();
        StartCoroutine(RoutineLeapIntoBox());
    }

    #endregion

    #region Interactions

    public void GoToFoodDish()
    {
        InitiateActivity(ActionType.EATING);
    }

    public void GoToScratchPost()
    {
        InitiateActivity(ActionType.SCRATCH_POST);
    }

    public void GoToBox()
    {
        InitiateActivity(ActionType.BOX);
    }

    public void BallThrown(Ball ball)
    {
        // Stored before InitiateActivity because RoutineBall reads Ball every frame.
        Ball = ball;
        InitiateActivity(ActionType.BALL);
    }

    #endregion

    #region Main AI

    /// <summary>
    /// Stops the idle loop and path first, then sets the idle animation and starts each type's
    /// routine. Eating and scratching keep their node until RoutineGoToActivityDestination swaps
    /// it.
    /// </summary>
    void InitiateActivity(ActionType actionType)
    {
        StopCurrentAI();

        switch (actionType)
        {
            case ActionType.EATING:
                IdleAnimation = IdleAnimationType.EATING;
                break;
            case ActionType.SCRATCH_POST:
                IdleAnimation = IdleAnimationType.SCRATCH_POST;
                break;
            case ActionType.BALL:
                IdleAnimation = IdleAnimationType.NORMAL;

                // ActionCurrent is only overwritten after the switch, so the node goes back to the
                // list of the action the cat was doing before.
                Stage.ReturnNodeToList(OccupiedNode, ActionCurrent);

                StartCoroutine(RoutineBallWait());
                break;
            case ActionType.LASER_PEN:
                IdleAnimation = IdleAnimationType.NORMAL;

                Stage.ReturnNodeToList(OccupiedNode, ActionCurrent);
                SetMoveMode(CatMoveMode.RUN);

                // Two routines run side by side: one steers and punches, the other watches
                // interest and ends the activity by stopping the first by name.
                StartCoroutine(ROUTINE_FOLLOW_LASER_SPOT);
                StartCoroutine(RoutineLaserPen());
                break;
            case ActionType.BOX:
                IdleAnimation = IdleAnimationType.NORMAL;

                JumpingIn = true;
                Stage.ReturnNodeToList(OccupiedNode, ActionCurrent);

                StartCoroutine(RoutineRunToBoxJumpNode());
                break;
        }

        // Must be set before the routine started below, which reads ActionCurrent immediately when
        // StartCoroutine runs it up to its first yield.
        ActionCurrent = actionType;
        IsBusy = true;

        // Ball, box and laser move via their own routines; other types run to an activity node.
        if (ActionCurrent != ActionType.BALL)
        {
            if (ActionCurrent != ActionType.BOX)
            {
                if (ActionCurrent != ActionType.LASER_PEN)
                {
                    StartCoroutine(ROUTINE_GO_TO_ACTIVITY_DESTINATION);
                }
            }
        }
    }


    void SetRandomMoveMode()
    {
        // Integer Random.Range excludes 3, so each mode has a one-in-three chance.
        int randomIndex = Random.Range(0, 3);

        switch (randomIndex)
        {
            case 0:
                SetMoveMode(CatMoveMode.WALK);
                break;
            case 1:
                SetMoveMode(CatMoveMode.TROT);
                break;
            case 2:
                SetMoveMode(CatMoveMode.RUN);
                break;
        }
    }

    /// <summary>
    /// Speeds: walk 0.75, trot 1.4, run 2; MoveAnimStr is what Update plays while the agent moves.
    /// </summary>
    void SetMoveMode(CatMoveMode moveMode)
    {
        MoveMode = moveMode;

        switch (moveMode)
        {
            case CatMoveMode.WALK:
                NavMeshAgent.speed = 0.75f;
                MoveAnimStr = Constants.Animations.Walk;
                break;
            case CatMoveMode.TROT:
                NavMeshAgent.speed = 1.4f;
                MoveAnimStr = Constants.Animations.Trot;
                break;
            case CatMoveMode.RUN:
                NavMeshAgent.speed = 2f;
                MoveAnimStr = Constants.Animations.Run;
                break;
        }
    }

    /// <summary>
    /// Only the two name-started idle routines are stopped; activity routines already running keep
    /// going.
    /// </summary>
    void StopCurrentAI()
    {
        StopCoroutine(ROUTINE_RANDOM_MOVEMENT_WAIT);
        StopCoroutine(ROUTINE_RANDOM_MOVEMENT_GO);

        NavMeshAgent.ResetPath();
    }

    IEnumerator RoutineRandomMovementWait()
    {
        LookingAtTarget = false;

        // Waits 0.45–7 seconds, then Random.value above 0.75 gives roughly a one-in-four chance of
        // a meow.
        float randomWaitTime = Random.Range(0.45f, 7f);
        yield return new WaitForSeconds(randomWaitTime);

        float randomValue = Random.value;

        if (randomValue > 0.75f)
        {
            CatSounds.PlayMeowSound();
        }

        TargetNode = Stage.GetRandomNode(ActionType.IDLE);
        // Passing true makes the walk hand the current node back before taking the target.
        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_GO, true);
    }

    /// <summary>
    /// returnNode is false when the caller already returned OccupiedNode. ActionCurrent is set to
    /// IDLE first, so a node returned here always goes to the idle list.
    /// </summary>
    IEnumerator RoutineRandomMovementGo(bool returnNode)
    {
        LookingAtTarget = false;

        ActionCurrent = ActionType.IDLE;
        IdleAnimation = IdleAnimationType.NORMAL;

        if (returnNode)
        {
            Stage.ReturnNodeToList(OccupiedNode, ActionCurrent);
        }

        OccupiedNode = TargetNode;

        SetRandomMoveMode();
        NavMeshAgent.SetDestination(OccupiedNode.transform.position);

        bool moving = true;

        while (moving)
        {
            // Polled once per frame; arriving means within 0.1 of the agent's destination, after
            // which the wait routine restarts the loop.
            float distanceToDestination = Vector3.Distance(transform.position, NavMeshAgent.destination);

            if (distanceToDestination < 0.1f)
            {
                moving = false;
            }
            yield return null;
        }

        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_WAIT);
    }

    IEnumerator RoutineGoToActivityDestination()
    {
        // The new node is taken from the activity's list before the old one goes back to the idle
        // list.
        Transform newNode = Stage.GetRandomNode(ActionCurrent);
        Stage.ReturnNodeToList(OccupiedNode, ActionType.IDLE);

        OccupiedNode = newNode;

        SetMoveMode(CatMoveMode.RUN);
        NavMeshAgent.SetDestination(OccupiedNode.transform.position);

        bool moving = true;

        while (moving)
        {
            float distanceToDestination = Vector3.Distance(transform.position, NavMeshAgent.destination);

            if (distanceToDestination < 0.1f)
            {
                moving = false;
            }
            yield return null;
        }

        ReachedActivityDestination();
    }

    /// <summary>
    /// Only eating and scratching have an arrival step; any other action does nothing here.
    /// </summary>
    void ReachedActivityDestination()
    {
        switch (ActionCurrent)
        {
            case ActionType.EATING:
                CatSounds.PlaySatisfiedSound();
                StartCoroutine(ROUTINE_EAT);
                break;
            case ActionType.SCRATCH_POST:
                CatSounds.PlaySatisfiedSound();
                StartCoroutine(ROUTINE_SCRATCHING_POST);
                break;
        }
    }

    IEnumerator RoutineLeaveActivity() // Just like reaching a new idle node
    {
        // After a 0.1–0.35 second pause the cat is freed, its node goes back under the activity
        // type, and the walk gets false because the node is already returned.
        float randomTime = Random.Range(0.1f, 0.35f);
        yield return new WaitForSeconds(randomTime);

        IsBusy = false;
        LookingAtTarget = false;

        Stage.ReturnNodeToList(OccupiedNode, ActionCurrent);
        TargetNode = Stage.GetRandomNode(ActionType.IDLE);

        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_GO, false);
    }

    IEnumerator RoutineEat()
    {
        // Calls ConsumeFood once per frame until FoodRemaining is no longer positive; an already
        // empty dish skips straight to leaving.
        while (FoodDish.FoodRemaining > 0)
        {
            FoodDish.ConsumeFood();
            yield return null;
        }

        StartCoroutine(RoutineReturnToIdleAfterEating());
    }

    IEnumerator RoutineReturnToIdleAfterEating()
    {
        float randomTime = Random.Range(0.2f, 0.65f);
        yield return new WaitForSeconds(randomTime);

        // Resetting to NORMAL first ends the eating animation choice in PlayIdleAnim before the
        // cat walks off.
        IdleAnimation = IdleAnimationType.NORMAL;

        StartCoroutine(RoutineLeaveActivity());
    }

    IEnumerator RoutineScratchingPost()
    {
        // The cat scratches for 5 to 11 seconds.
        float randomTime = Random.Range(5f, 11f);
        yield return new WaitForSeconds(randomTime);

        IdleAnimation = IdleAnimationType.NORMAL;

        // The post answers again only once the cat has given back its node.
        yield return StartCoroutine(RoutineLeaveActivity());
        ScratchPost.CatFinishedActivity();
    }

    #endregion

    #region Ball Activity

    public void Touched()
    {
        Player.ThrowBallAtCat(this);
    }

    IEnumerator RoutineBallWait()
    {
        // Half a second and a meow before the chase starts.
        yield return new WaitForSeconds(0.5f);

        CatSounds.PlayMeowSound();

        StartCoroutine(RoutineBall());
    }

    /// <summary>
    /// Chases for 7 seconds. Each frame the punch cooldown counts down, and reaching 0 clears
    /// PerformingOddAnimation so re-pathing resumes; within 0.35 the cat faces the ball and
    /// punches, otherwise it re-paths. Example: a punch at 1.0 s blocks re-pathing until 1.55 s.
    /// </summary>
    IEnumerator RoutineBall()
    {
        bool chasing = true;

        SetPathToBall();
        float punchCD = 0f;

        float timeCounter = 0f;

        while (chasing)
        {
            float distance = Vector3.Distance(transform.position, Ball.transform.position);
            timeCounter += Time.deltaTime;

            if (punchCD > 0)
            {
                punchCD = Mathf.MoveTowards(punchCD, 0f, Time.deltaTime);
                if (punchCD == 0)
                {
                    PerformingOddAnimation = false;
                }
            }

            if (distance < 0.35f)
            {
                LookingAtTarget = true;
                LookTarget = Ball.transform.position;

                // A dot product above 0.9 means the ball lies within about 25.8 degrees of the
                // cat's forward direction.
                bool isObjectInConeOfVision = CastDetectionCone(Ball.transform.position, 0.90f);

                if (isObjectInConeOfVision && punchCD == 0)
                {
                    punchCD = 0.55f;
                    string[] punchStr = { Constants.Animations.Punch_L, Constants.Animations.Punch_M, Constants.Animations.Punch_R };
                    int randomPunchSlot = Random.Range(0, punchStr.Length);
                    Anim.RunAnimation(punchStr[randomPunchSlot], 0.04f);
                    PerformingOddAnimation = true;

                    // Clearing the path stops the agent so the punch happens in place.
                    NavMeshAgent.ResetPath();
                }
            }
            else
            {
                LookingAtTarget = false;

                if (!PerformingOddAnimation)
                {
                    SetPathToBall();
                }
            }

            if (timeCounter >= 7f)
            {
                chasing = false;
            }

            yield return null;
        }

        // The node was returned when the activity began, so the walk is told not to return it
        // again.
        PerformingOddAnimation = false;
        IsBusy = false;

        TargetNode = Stage.GetRandomNode(ActionType.IDLE);
        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_GO, false);
        Ball.Finish();
    }

    #endregion

    #region Laser Pen

    /// <summary>
    /// Loops until stopped by name. If LaserSpot becomes null the cat keeps heading for the last
    /// known spot; the punch radius here is 0.45, wider than the ball's 0.35.
    /// </summary>
    IEnumerator RoutineFollowLaserSpot()
    {
        Vector3 followSpot = Stage.LaserSpot.transform.position;
        float punchCD = 0f;

        SetPathToLaserPen(followSpot);

        while (true)
        {
            if (Stage.LaserSpot != null)
            {
                followSpot = Stage.LaserSpot.transform.position;
            }
                
            float distance = Vector3.Distance(transform.position, followSpot);

            if (distance < 0.45f)
            {
                LookingAtTarget = true;
                LookTarget = followSpot;

                bool isObjectInConeOfVision = CastDetectionCone(followSpot, 0.9f);

                if (isObjectInConeOfVision && punchCD == 0)
                {
                    punchCD = 0.55f;
                    string[] punchStr = { Constants.Animations.Punch_L, Constants.Animations.Punch_M, Constants.Animations.Punch_R };
                    int randomPunchSlot = Random.Range(0, punchStr.Length);
                    Anim.RunAnimation(punchStr[randomPunchSlot], 0.04f);
                    PerformingOddAnimation = true;

                    NavMeshAgent.ResetPath();

                    // Random.value above 0.8 gives a sound about 20% of the time; of those, a
                    // quarter are shocked, so about 5% shocked and 15% meow per punch.
                    float randomValue = Random.value;

                    if (randomValue > 0.8f)
                    {
                        float randomSoundType = Random.value;

                        if (randomSoundType > 0.75f)
                        {
                            CatSounds.PlayShockedSound();
                        }
                        else
                        {
                            CatSounds.PlayMeowSound();
                        }
                    }
                }
            }
            else
            {
                LookingAtTarget = false;

                if (!PerformingOddAnimation)
                {
                    SetPathToLaserPen(followSpot);
                }
            }

            // Unlike the ball loop, the cooldown counts down after the punch check, so a new punch
            // can start on the frame after it reaches 0.
            if (punchCD > 0)
            {
                punchCD = Mathf.MoveTowards(punchCD, 0f, Time.deltaTime);
                if (punchCD == 0)
                {
                    PerformingOddAnimation = false;
                }
            }

            yield return null;
        }
    }

    IEnumerator RoutineLaserPen()
    {
        // Interest is a grace period of 0.5–1.2 seconds: it drains one per second while the spot
        // is out of range or too high and refills to its maximum whenever it comes back. Example:
        // a maximum of 0.8 ends the chase after 0.8 seconds continuously out of range.
        float interestLevelMax = Random.Range(0.5f, 1.2f);
        float interestLevel = interestLevelMax;

        while (Stage.LaserSpot != null && interestLevel > 0)
        {
            float distance = Vector3.Distance(transform.position, Stage.LaserSpot.transform.position);

            if (distance > LaserPenMaxDistance || 
                Stage.LaserSpot.transform.position.y > LaserPenMaxHeight)
            {
                interestLevel = Mathf.MoveTowards(interestLevel, 0f, Time.deltaTime);
            }
            else
            {
                interestLevel = interestLevelMax;
            }
            yield return null;
        }

        // Blocks Update from restarting the chase until the cooldown routine sets this back to
        // true.
        CanInteractWithLaserPen = false;
        StartCoroutine(RoutineFinishLaserPenActivity());
    }


    IEnumerator RoutineLaserPenInteractionCooldown()
    {
        yield return new WaitForSeconds(1.5f);
        CanInteractWithLaserPen = true;
    }

    IEnumerator RoutineFinishLaserPenActivity()
    {
        // Waits out any punch in progress so the cat does not leave mid-animation.
        while (PerformingOddAnimation)
        {
            yield return null;
        }

        StopCoroutine(ROUTINE_FOLLOW_LASER_SPOT);
        StartCoroutine(RoutineLaserPenInteractionCooldown());

        IsBusy = false;

        TargetNode = Stage.GetRandomNode(ActionType.IDLE);
        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_GO, false);
    }

    #endregion

    void SetPathToLaserPen(Vector3 pos)
    {
        // Only x and z follow the spot; y stays at the cat's height for the agent.
        NavMeshAgent.SetDestination(new Vector3(
            pos.x,
            transform.position.y,
            pos.z));
    }

    void SetPathToBall()
    {
        NavMeshAgent.SetDestination(new Vector3(
            Ball.transform.position.x,
            transform.position.y,
            Ball.transform.position.z));
    }

    IEnumerator RoutineRunToBoxJumpNode()
    {
        // The jump node's position is captured once, so the cat runs to where it was at the start.
        Vector3 destination = Box.JumpFromNode.transform.position;
        NavMeshAgent.SetDestination(destination);

        float distanceToJumpNode = float.PositiveInfinity;

        while (distanceToJumpNode > 0.1f)
        {
            distanceToJumpNode = Vector3.Distance(transform.position, destination);
            yield return null;
        }

        PerformingOddAnimation = true;
        NavMeshAgent.ResetPath();
        LookingAtTarget = true;
        LookTarget = Box.transform.position;

        // The Jump clip's event calls AE_JumpStart, which performs the actual leap.
        Anim.RunAnimation(Constants.Animations.Jump, 0.05f);
    }


    /// <summary>
    /// Moves the transform directly over 0.35 seconds; timer is normalised progress, rising by
    /// deltaTime/0.35 per frame, about 0.048 at 60 fps, so roughly 21 frames.
    /// </summary>
    IEnumerator RoutineLeapIntoBox()
    {
        float timer = 0f;
        float jumpDuration = 0.35f;

        LookingAtTarget = false;
        Vector3 startPos = transform.position;
        // Jumping in lands 0.02 above the box origin; jumping out lands on the jump node.
        Vector3 endPos = Box.transform.position + Vector3.up * 0.02f;

        if (JumpingIn == false)
        {
            endPos = Box.JumpFromNode.transform.position;
        }

        while (timer < 1f)
        {
            timer += Time.deltaTime / jumpDuration;
            timer = Mathf.Clamp(timer, 0f, 1f);
            transform.position = Vector3.Lerp(startPos, endPos, timer);

            yield return null;
        }

        if (JumpingIn)
        {
            StartCoroutine(RoutineJumpInFinishDelay());
        }
        else
        {
            StartCoroutine(RoutineJumpOutFinishDelay());
        }
    }

    IEnumerator RoutineJumpInFinishDelay()
    {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(RoutineSitInBox());
    }

    /// <summary>
    /// Sits for 5 to 7 seconds facing the player, refreshed every frame; then it turns to the jump
    /// node, clears JumpingIn and replays Jump so the next AE_JumpStart leaps out.
    /// </summary>
    IEnumerator RoutineSitInBox()
    {
        float counter = 0f;
        Anim.RunAnimation(Constants.Animations.SitDown, 0.05f);
        CatSounds.PlayMeowSound();

        float counterLimit = Random.Range(5f, 7f);

        LookingAtTarget = true;

        while (counter < counterLimit)
        {
            counter += Time.deltaTime;

            LookTarget = Player.transform.position;

            yield return null;
        }

        LookTarget = Box.JumpFromNode.transform.position;
        JumpingIn = false;
        Anim.RunAnimation(Constants.Animations.Jump, 0.05f);
    }

    IEnumerator RoutineJumpOutFinishDelay()
    {
        // The node was returned when the box activity began, so the walk passes false.
        yield return new WaitForSeconds(0.5f);

        Box.CatFinishedActivity();

        PerformingOddAnimation = false;
        IsBusy = false;

        TargetNode = Stage.GetRandomNode(ActionType.IDLE);
        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_GO, false);
    }

    #region Scared
    
    /// <summary>
    /// Both vectors are unit length, so the dot is the cosine of the angle to the target; a target
    /// at the cat's own position normalises to zero and gives false.
    /// </summary>
    bool CastDetectionCone(Vector3 target, float coneRange)
    {
        Vector3 dirToTarget = (target - transform.position).normalized;
        float dot = Vector3.Dot(dirToTarget, transform.forward);

        if (dot > coneRange)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignored while RecentlyScared; otherwise the idle loop stops, the cat turns to the scare, an
    /// effect is parented to it and the scare routine runs.
    /// </summary>
    public void Scare(Vector3 scareCentre)
    {
        if (RecentlyScared == false)
        {
            StopCurrentAI();

            RecentlyScared = true;
            IsBusy = true;

            LookTarget = scareCentre;
            LookingAtTarget = true;

            GameObject exclamationFX = 
                GameObjectFactory.CreateObject(PathFinder.ForParticlePrefab(Constants.Prefabs.Particles.ScaredFX), null);
            
            exclamationFX.transform.SetParent(transform);
            exclamationFX.transform.localScale = new Vector3(1f, 1f, 1f);
            exclamationFX.transform.localEulerAngles = new Vector3(270, 0f, 0f);
            exclamationFX.transform.localPosition = new Vector3(0f, 0.121f, 0.047f);

            CatSounds.PlayShockedSound();

            StartCoroutine(RoutineScare(scareCentre));
        }
    }

    IEnumerator RoutineScare(Vector3 scareCentre)
    {
        PerformingOddAnimation = true;
        // A 0.75 second startled jump before fleeing.
        Anim.RunAnimation(Constants.Animations.Jump, 0.05f);

        yield return new WaitForSeconds(0.75f);

        StartCoroutine(RoutineScareRun(scareCentre));
    }
    
    IEnumerator RoutineScareRun(Vector3 scareCentre)
    {
        LookingAtTarget = false;

        // Flees to the node farthest from the scare, handing back its current node.
        TargetNode = Stage.GetFurthestNode(scareCentre);
        StartCoroutine(ROUTINE_RANDOM_MOVEMENT_GO, true);
        // StartCoroutine has already run SetRandomMoveMode inside the walk before its first yield,
        // so this call overrides it with RUN.
        SetMoveMode(CatMoveMode.RUN);
        PerformingOddAnimation = false;

        // The walk continues on its own; after 4 seconds the cat is freed and can be scared again.
        yield return new WaitForSeconds(4f);

        IsBusy = false;
        RecentlyScared = false;
    }
    #endregion
}
