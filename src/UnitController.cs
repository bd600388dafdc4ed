/*
 * Runs one unit in a two-sided lane battle. Awake loads its data and caches its components, and
 * Initialize places the unit and works out its attack, vision and activation settings. After that,
 * FixedUpdate runs once per physics step and advances effect timers, visibility fading, target
 * choice, attacks, continuous damage, movement and door state. Calls that ask matchStateController
 * to deploy, kill, attack or move a unit are made only when this peer is the server, while local
 * effects of hits are applied here. Other units, vision ranges and lights feed the unit through
 * its Add/Remove list methods, and each direct hit lands after a fixed delay run by a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UnitController : MonoBehaviour
{
    [SerializeField]
    GameObject projectilePrefab;

    /// <summary>
    /// Unit number used to match ids in ChangeTargetTo and Damage, and shown in idString.
    /// </summary>
    public int id { get; protected set; }

    public UnitData unitData { get; protected set; }

    /// <summary>
    /// Set on the prefab. Awake loads unitData from it, so it must be correct before the object
    /// wakes.
    /// </summary>
    public UnitType unitType;

    /// <summary>
    /// True only when the unit is not always visible, deals positive direct damage and can attack
    /// Ground. Together with canAttack, it makes hiding create a Box decoy unit instead of showing
    /// the plain box icon.
    /// </summary>
    public bool canBackstab { get; protected set; }

    /// <summary>
    /// Half of the last physics step's delta, refreshed at the top of FixedUpdate. Every countdown
    /// timer counts as expired once it is no longer above this value. Example: with a 0.02 s step,
    /// a freeze timer left at 0.008 already reads as not frozen.
    /// </summary>
    public float halfDeltaTime { get; protected set; }

    public float health { get; protected set; }

    /// <summary>
    /// Current side, 0 or 1. Confusion flips it with 1 - shipID, so it can differ from origShipID
    /// while the unit is confused.
    /// </summary>
    public int shipID { get; protected set; }

    SpriteRenderer mySpriteRenderer;

    /// <summary>
    /// Side given to Initialize. PerformDamage compares the attacker's side to it, so a confusing
    /// hit from this unit's original side ends its confusion at once.
    /// </summary>
    int origShipID;

    public string idString
    {
        get { return unitType + "(" + shipID + ":" + id + ")"; }
    }

    UnitStatus _status;
    public UnitStatus status
    {
        get { return _status; }
        // Writes only when the value actually changes, so callers may assign the same status
        // repeatedly.
        set
        {
            if (value == _status)
                return;

            _status = value;
        }
    }

    /// <summary>
    /// Enemy units, other than objects and spells, whose triggers currently overlap this unit's
    /// body. It decides whether BodyTriggersRangeAttack ranges get switched on.
    /// </summary>
    List<UnitController> touchedList;

    /// <summary>
    /// Each timed effect reads as active while its timer is above halfDeltaTime. FixedUpdate counts
    /// the timer down and runs the expiry step on the step where the check turns false.
    /// </summary>
    public bool isFrozen { get { return (freezeTimer > halfDeltaTime ? true : false); } }
    float freezeTimer;

    /// <summary>
    /// Slow comes only from continuous damage and is recomputed every step by
    /// UpdateContinuousDamages, so it ends as soon as no slowing attacker remains.
    /// </summary>
    public bool isSlowed { get { return isSlowedContinuously; } }
    bool isSlowedContinuously;

    public bool isConfused { get { return (confusedTimer > halfDeltaTime ? true : false); } }
    float confusedTimer;

    public bool isStunned { get { return (stunnedTimer > halfDeltaTime ? true : false); } }
    float stunnedTimer;

    /// <summary>
    /// Blindness can come from a timed hit or from continuous damage. Either source makes
    /// FixedUpdate switch to the melee vision range.
    /// </summary>
    public bool isBlind { get { return (isBlindContinuously || blindTimer > halfDeltaTime ? true : false); } }
    float blindTimer;
    bool isBlindContinuously;

    /// <summary>
    /// Buildings are never cloaked, whatever the timer or the continuous flag says.
    /// </summary>
    public bool isCloaked { get { return (unitData.category != UnitCategory.Building && (isCloakedContinuously || cloakedTimer > halfDeltaTime) ? true : false); } }
    float cloakedTimer;
    bool isCloakedContinuously;

    /// <summary>
    /// As with cloak, buildings are never obscured.
    /// </summary>
    public bool isObscured { get { return (unitData.category != UnitCategory.Building && (isObscuredContinuously || obscuredTimer > halfDeltaTime) ? true : false); } }
    float obscuredTimer;
    bool isObscuredContinuously;

    /// <summary>
    /// A tracked unit always reads as visible, even while cloaked; see the isVisible getter.
    /// </summary>
    bool isTracked { get { return (isTrackedContinuously || trackedTimer > halfDeltaTime ? true : false); } }
    float trackedTimer;
    bool isTrackedContinuously;

    /// <summary>
    /// Counts down the activationDuration of units that activate after a delay.
    /// </summary>
    public bool isActivationTimerOn { get { return (activationTimer > halfDeltaTime ? true : false); } }
    float activationTimer;

    /// <summary>
    /// Current attack target. Right after UpdateTargetList it is either a member of targetList or
    /// null.
    /// </summary>
    public UnitController targetObj { get; protected set; }

    /// <summary>
    /// Units this unit may attack now. UpdateTargetList moves units between this list and
    /// notTargetList as canBeTargetedByMe changes.
    /// </summary>
    public List<UnitController> targetList { get; protected set; }

    /// <summary>
    /// Units in range that currently fail canBeTargetedByMe, for example same-side units. They are
    /// moved back when the check passes again.
    /// </summary>
    public List<UnitController> notTargetList { get; protected set; }

    /// <summary>
    /// Units whose continuous damage currently applies to this unit.
    /// </summary>
    List<UnitController> continuouslyAttackedByList;

    /// <summary>
    /// Units in contact whose continuous damage is suspended because they cannot target this unit
    /// right now. They are moved back each step in which they can.
    /// </summary>
    List<UnitController> notContinuouslyAttackedByList;


    public List<UnitController> attackedByList { get; protected set; }

    /// <summary>
    /// Whether the unit has been turned to face its own base. MoveToPosition rotates the unit 180
    /// degrees whenever the requested facing differs.
    /// </summary>
    public bool isFacingBase { get; protected set; }

    /// <summary>
    /// World x where a deployer drops its deployment units, and where units with
    /// isActiveAtDestination switch on.
    /// </summary>
    float destinationX;

    public UnitDoorController unitDoorController { get; protected set; }

    bool _isVisible;
    /// <summary>
    /// Resolved in priority order: tracking shows the unit, then cloak hides it, then
    /// always-visible or attacking units show unless obscured, and only then the stored flag set by
    /// vision and light contacts applies. The setter writes only that stored flag, so a read after
    /// setting false can still return true.
    /// </summary>
    public bool isVisible
    {
        get
        {
            if (isTracked)
                return true;
            if (isCloaked)
                return false;
            if (unitData.isAlwaysVisible && !isObscured && !isCloaked)
                return true;
            if (!unitData.isAlwaysVisible && status == UnitStatus.Attacking && !isObscured && !isCloaked)
                return true;

            return _isVisible;
        }
        protected set { _isVisible = value; }
    }

    /// <summary>
    /// Countdown before a unit that nothing sees any more turns invisible. The value -1 means no
    /// fade is pending; it sits below the -0.8 bound FixedUpdate checks, so it never ends a fade.
    /// </summary>
    float visibleFadeTimer;

    public VisionRangeController visionRangeController { get; protected set; }

    /// <summary>
    /// Vision ranges of other units that currently see this unit. While this list or litByList is
    /// non-empty, BecomeInvisible does nothing.
    /// </summary>
    List<VisionRangeController> visibleToOthersList;

    /// <summary>
    /// Lights currently shining on this unit. They keep it visible in the same way as watching
    /// vision ranges.
    /// </summary>
    List<LightController> litByList;

    /// <summary>
    /// Every vision range in the hierarchy. EnableVisionType keeps only those of the requested type
    /// active.
    /// </summary>
    VisionRangeController[] visionRangeControllers;

    public bool canAttack { get; protected set; }
    public bool hasRangeAttack { get; protected set; }
    /// <summary>
    /// Narrowest attack range width, capped at LANE_LENGTH, or 0 when the unit has no attack
    /// ranges.
    /// </summary>
    public float attackRangeWidth { get; protected set; }

    AttackRangeController[] attackRangeControllers;


    IMovementController movementController;

    public bool canMove { get; protected set; }

    public LaneController laneController;

    public ShipController shipController { get; private set; }
    public MatchStateController matchStateController { get; private set; }
    public MatchSceneController matchSceneController { get; private set; }
    public AnimationController animationController { get; private set; }

    /// <summary>
    /// Sequence passed to Initialize. nextRandomInt reads it in a loop to make lane knock
    /// decisions.
    /// </summary>
    int[] randomInts;
    int randomIntsIdx;


    List<SpriteRenderer> attackIndicatorList;
    /// <summary>
    /// Units attached through AddChildUnit. They are detached and killed when this unit dies.
    /// </summary>
    public List<UnitController> childUnitControllerList;

    public float bodyColliderWidth { get; private set; }


    GameObject deadIconPrefab;

    GameObject boxPrefab;
    /// <summary>
    /// Box decoy created the first time a backstab-capable unit hides. It is reused until leaving
    /// hiding kills it.
    /// </summary>
    GameObject boxObj;

    GameObject deploymentMarkerPrefab;
    /// <summary>
    /// Marker shown at destinationX for deployers. It is removed when the deployer passes that
    /// point or is destroyed.
    /// </summary>
    GameObject deploymentMarkerObj;

    Collider2D bodyCollider;

    UnitController boxUnitController;

    float iconYRotation;

    /// <summary>
    /// Time left before the next step of SvrManageAttack: first the wind-up after initiating, then
    /// the gap between attacks. A value of 0 lets the next step start at once.
    /// </summary>
    float attackDelayTimer;

    /// <summary>
    /// Decks reported through AlertVulnerableLane; this list is only ever appended to.
    /// </summary>
    List<ShipDeckController> vulnerableLanes;

    /// <summary>
    /// Runs before Initialize. It loads the data for the inspector-set unitType and starts the unit
    /// in NotDeployed, so FixedUpdate does nothing until Initialize. It also caches components
    /// found on this object and its children.
    /// </summary>
    void Awake()
    {
        unitData = DataLoader.LoadUnitData(unitType);
        _status = UnitStatus.NotDeployed;

        deadIconPrefab = AssetManagerController.assetManager.GetAssetGameObject("Icon-Dead");
        boxPrefab = AssetManagerController.assetManager.GetAssetGameObject("Box");

        mySpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        visionRangeControllers = GetComponentsInChildren<VisionRangeController>();
        unitDoorController = GetComponent<UnitDoorController>();
        attackRangeControllers = GetComponentsInChildren<AttackRangeController>();

        movementController = GetComponent<IMovementController>();

        bodyCollider = GetComponent<Collider2D>();

        // A unit without a body collider reports a width of 0.
        bodyColliderWidth = (bodyCollider ? bodyCollider.bounds.size.x : 0);
    }

    /// <summary>
    /// Must be called once after instantiation; until then status stays NotDeployed and FixedUpdate
    /// returns early. _randomInts feeds nextRandomInt. _destinationX matters only for deployers and
    /// for units that activate at their destination.
    /// </summary>
    public void Initialize(ShipController _shipController, int _unitID, int _shipID, int _laneID, int[] _randomInts, Vector2 startPos2D, float _destinationX = 0f)
    {
        shipController = _shipController;
        matchSceneController = FindObjectOfType<MatchSceneController>();
        matchStateController = matchSceneController.matchStateController;

        laneController = matchSceneController.laneControllers[_laneID];

        id = _unitID;
        shipID = _shipID;
        origShipID = _shipID;
        randomInts = _randomInts;
        randomIntsIdx = 0;
        destinationX = _destinationX;

        iconYRotation = (shipID == 0 ? 0 : 180);

        trackedTimer = 0f;

        touchedList = new List<UnitController>();
        targetList = new List<UnitController>();
        notTargetList = new List<UnitController>();
        attackedByList = new List<UnitController>();

        continuouslyAttackedByList = new List<UnitController>();
        notContinuouslyAttackedByList = new List<UnitController>();

        childUnitControllerList = new List<UnitController>();

        transform.position = startPos2D;

        // Ship 1 units are mirrored by a 180-degree turn about y.
        float yAngle = 0;
        if (shipID == 1)
            yAngle = 180f;
        transform.Rotate(new Vector3(0, yAngle, 0));

        Transform attackIndicator = transform.Find("AttackIndicator");
        if (attackIndicator)
            attackIndicator.gameObject.SetActive(false);
        
        canBackstab = false;
        // A unit can backstab only if it is not always visible, deals positive direct damage and
        // can attack Ground.
        if (!unitData.isAlwaysVisible && unitData.damage != null && unitData.damage.damage > 0 && ContainsAttackCategory(UnitCategory.Ground))
            canBackstab = true;

        hasRangeAttack = false;
        // The minimum starts at the lane length, so the result is capped there. Example: ranges of
        // widths 0.8 and 2.4 give attackRangeWidth 0.8.
        float minAttackRangeWidth = GameConstants.LANE_LENGTH;
        for (int i = 0; i < attackRangeControllers.Length; i++)
        {
            if (attackRangeControllers[i].type == AttackRangeType.Range)
            {
                hasRangeAttack = true;

                // For BodyTriggersRangeAttack units, the range collider starts disabled. It is
                // switched on only once an enemy body touches this unit, in OnTriggerEnter2D or
                // ActivateUnit.
                if (ContainsAttackModifier(AttackModifier.BodyTriggersRangeAttack))
                    attackRangeControllers[i].gameObject.SetActive(false);
            }

            if (attackRangeControllers[i].attackRangeWidth < minAttackRangeWidth)
                minAttackRangeWidth = attackRangeControllers[i].attackRangeWidth;
        }

        attackRangeWidth = (attackRangeControllers.Length > 0 ? minAttackRangeWidth : 0);

        List<UnitSpawnData> projectileSpawnDatas = GetUnitSpawnDatasOfType(UnitSpawnType.ProjectileUnit);
        // A unit can attack only if it has a damage source (direct, continuous or a projectile
        // spawn) and at least one attack range. Otherwise hasRangeAttack is cleared too, so
        // targeting uses the lowest-health rule and hits do not make it retarget.
        canAttack = ((unitData.damage != null || unitData.continuousDamage != null || projectileSpawnDatas.Count > 0) && attackRangeControllers.Length > 0);
        if (!canAttack)
            hasRangeAttack = false;

        attackDelayTimer = 0f;

        freezeTimer = 0f;
        confusedTimer = 0f;
        stunnedTimer = 0f;

        health = unitData.hitPoint;

        healthDelta = 0f;

        visibleToOthersList = new List<VisionRangeController>();
        litByList = new List<LightController>();

        vulnerableLanes = new List<ShipDeckController>();

        attackIndicatorList = new List<SpriteRenderer>();
        SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
        // Each sprite tagged AttackIndicator is copied and parented to this unit, keeping the
        // original's offset from its own parent: new position = unit position + (sprite position -
        // parent position). The copies start hidden and are flashed by ShowAttackIndicator.
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            if (spriteRenderer.tag == "AttackIndicator")
            {
                SpriteRenderer newSpriteRenderer = Instantiate(spriteRenderer);
                newSpriteRenderer.transform.parent = transform;
                Vector2 newSpritePos2D = new Vector2(transform.position.x - (spriteRenderer.transform.parent.transform.position.x - spriteRenderer.transform.position.x), transform.position.y - (spriteRenderer.transform.parent.transform.position.y - spriteRenderer.transform.position.y));
                newSpriteRenderer.transform.position = newSpritePos2D;
                newSpriteRenderer.enabled = false;
                attackIndicatorList.Add(newSpriteRenderer);
            }
        }

        isFacingBase = false;

        if (unitData.isDeployer)
        {
            // The marker is created on single-player and host builds, and on other builds only for
            // ship 0 units.
            if (GameConstants.BUILD_MODE == BuildMode.SinglePlayer
                || GameConstants.BUILD_MODE == BuildMode.Host
                || shipID == 0)
            {
                deploymentMarkerPrefab = AssetManagerController.assetManager.GetAssetGameObject("Icon-Marker");
                deploymentMarkerObj = Instantiate(deploymentMarkerPrefab);
                deploymentMarkerObj.transform.position = new Vector3(destinationX, transform.position.y, transform.position.z);
            }
        }
        
        if (unitData.visionTier > 0)
        {
            float newVisionRange = 0f;
            float newXPos = 0f;
            
            // Tier 3 gives a width of 1.662, and each lower tier is one
            // VISION_RANGE_TIER_INCREMENT narrower. The x offset is half of the amount by which
            // the width exceeds SQUARE_LENGTH.
            newVisionRange = 1.662f - GameConstants.VISION_RANGE_TIER_INCREMENT * (3 - unitData.visionTier);
            newXPos = (newVisionRange - GameConstants.SQUARE_LENGTH) / 2;
  
            Transform visionRange = transform.Find("VisionRange");
            if (visionRange != null)
            {
                visionRange.localPosition = new Vector2(newXPos, 0);
                visionRange.localScale = new Vector3(newVisionRange, 1f);
            }

        }


        isVisible = false;
        visibleFadeTimer = -1f;
        // Always-visible units other than doors start briefly cloaked and blind. For the first 0.1
        // s of running match time, isVisible returns false unless the unit is tracked, and
        // FixedUpdate keeps the melee vision range active. Buildings skip the cloak part because
        // isCloaked ignores them.
        if (unitData.isAlwaysVisible && unitData.category != UnitCategory.Door)
        {
            cloakedTimer = 0.1f;
            blindTimer = 0.1f;
        }

        if (matchStateController.isServer)
        {
            // Deploy any children units with this spawning unit.
            List<UnitSpawnData> childSpawnDatas = GetUnitSpawnDatasOfType(UnitSpawnType.ChildUnit);
            for (int i = 0; i < childSpawnDatas.Count; i++)
            {
                // Each child spawns at this unit's x and lane, and this unit is passed along with
                // it, unlike the null passed for deployment and death spawns.
                matchStateController.DeployUnit(childSpawnDatas[i].unitType, shipController, transform.position.x, laneController.id, this, 0.06f);
            }
        }

        mySpriteRenderer.enabled = false;

        animationController = GetComponentInChildren<AnimationController>();
        animationController.Initialize();

        activationTimer = 0f;
        // There are three activation modes. A positive activationDuration counts down in
        // FixedUpdate, isActiveAtDestination waits until the unit reaches destinationX, and any
        // other unit activates at once. While activating, the unit has no vision range.
        if (unitData.activationDuration > halfDeltaTime)
        {
            activationTimer = unitData.activationDuration;
            status = UnitStatus.Activating;
            EnableVisionType(null);     
        }
        else if (unitData.isActiveAtDestination)
        {
            status = UnitStatus.Activating;
            EnableVisionType(null);     
        }
        else
        {
            ActivateUnit();
        }

    }

    /// <summary>
    /// Puts the unit into Active with its normal Range vision. A positive lifeTimeDuration makes
    /// health drain linearly to zero over that time: 100 hit points over 5 s give a healthDelta of
    /// 20 per second. A unit with hitPoint 0 keeps healthDelta 0 and dies only when lifeTimer runs
    /// out.
    /// </summary>
    void ActivateUnit()
    {
        status = UnitStatus.Active;
        EnableVisionType(VisionRangeType.Range);  
        animationController.UpdateDisplayBasedOnVisibility();

        if (unitData.lifeTimeDuration > 0)
        {
            isTimeLimited = true;
            lifeTimer = unitData.lifeTimeDuration;

            if (unitData.hitPoint > 0)
                healthDelta = (1f / unitData.lifeTimeDuration) * unitData.hitPoint;
        }


        // OnTriggerEnter2D enables the range collider only for Active units. Enemies that touched
        // this unit while it was activating therefore did not enable it, so it is enabled here.
        if (touchedList.Count > 0 && ContainsAttackModifier(AttackModifier.BodyTriggersRangeAttack))
        {
            for (int i = 0; i < attackRangeControllers.Length; i++)
            {
                if (attackRangeControllers[i].type == AttackRangeType.Range)
                    attackRangeControllers[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Attaches a unit so that it moves with this one, placed at this unit's origin. Killed later
    /// detaches and kills it.
    /// </summary>
    public void AddChildUnit(UnitController _childUnitController)
    {
        childUnitControllerList.Add(_childUnitController);
        _childUnitController.transform.parent = transform;
        _childUnitController.transform.localPosition = Vector3.zero;
    }


    void Start()
    {

    }


    /// <summary>
    /// Removes the deployment marker, which is a separate object, and drops list and controller
    /// references.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("UnitController.OnDestroy() " + idString);


        if (deploymentMarkerObj != null)
        {
            Destroy(deploymentMarkerObj);
        }

        touchedList.Clear();
        touchedList = null;

        if (attackedByList != null)
            attackedByList.Clear();
        attackedByList = null;

        matchSceneController = null;
        matchStateController = null;
        animationController = null;

        laneController = null;

        shipController = null;
        visionRangeController = null;

    }




    float healthDelta;

    List<UnitController> _emptyVisibleToMeList = new List<UnitController>();

    bool isTimeLimited;
    float lifeTimer;


    /// <summary>
    /// The order of work in each step matters. Timers and status are settled first, then
    /// UpdateTargetList runs, then the attack decision reads targetObj, and finally continuous
    /// damage, movement and door state are updated. Nothing happens before deployment, after death,
    /// outside Regulation, Overtime or Ended, or while the match is paused.
    /// </summary>
    void FixedUpdate()
    {
        // Computed before the early returns, so other units reading this unit's effect getters see
        // the current step's threshold even when this unit is idle.
        halfDeltaTime = Time.deltaTime * 0.5f;

        if (status == UnitStatus.NotDeployed || status == UnitStatus.Killed)
            return;

        if (! (matchStateController.status == MatchStatus.Regulation ||
            matchStateController.status == MatchStatus.Overtime ||
            matchStateController.status == MatchStatus.Ended) )
        {
            return;
        }

        if (matchStateController.isPaused)
            return;

        if (isTimeLimited)
        {
            lifeTimer = lifeTimer - Time.deltaTime;

            health -= healthDelta * Time.deltaTime;

            // Ends the unit when a draining life has emptied its health, or when the lifetime is
            // within half a step of zero. Every peer stops updating the unit for this step, but
            // only the server asks the match to kill it.
            if ((healthDelta > 0 && health <= 0) || lifeTimer < halfDeltaTime)
            {
                if (matchStateController.isServer)
                {
                    matchStateController.KillUnit(this, shipController, 0, true);
                }

                return;
            }
        }

        if (status == UnitStatus.Activating)
        {    
            // Uses the same test as Initialize, so this branch matches the activation mode chosen
            // there.
            if (unitData.activationDuration > halfDeltaTime)
            {
                activationTimer -= Time.deltaTime;

                if (activationTimer < halfDeltaTime)
                {
                    ActivateUnit();
                }
            }
            else if (unitData.isActiveAtDestination)
            {
                // Units that activate at their destination switch on within 0.05 world units of
                // destinationX.
                if (Mathf.Abs(transform.position.x - destinationX) < 0.05f)
                {
                    ActivateUnit();
                }
            }
            else
            {
                Debug.LogError("Invalid Unit Activation Type!");
            }
        }

     
        // Units still activating neither attack nor deploy. Stun and freeze below also clear this
        // flag.
        bool isUpdateAttackTask = (status != UnitStatus.Activating && status != UnitStatus.NotDeployed && status != UnitStatus.Killed);

		canMove = true;

        // When the confusion timer runs out, the unit returns to its original side by flipping
        // shipID again and turns back (buildings and bosses never turn). It then clears its
        // targets and colliders so that contacts are sorted again for the restored side.
        if (isConfused)
        {
            confusedTimer = confusedTimer - Time.deltaTime;
            if (!isConfused)
            {
                shipID = 1 - shipID;
                animationController.RemoveConfusedIcon();

                if (unitData.category != UnitCategory.Building && unitData.category != UnitCategory.Boss)
                    transform.Rotate(new Vector3(0, 180, 0));
                ResetTargetNStoppedByList();
            }
		}
		

        if (visionRangeController)
            visionRangeController.UpdateVisionRange();

        // While the unit is visible with a fade pending, the fade counts down. Once it drops below
        // half a step, the unit is hidden, but only if no vision range still sees it. The -0.8
        // bound keeps the -1 no-fade value out of this branch.
        if (isVisible && visibleFadeTimer > halfDeltaTime)
        {
            visibleFadeTimer -= Time.deltaTime;
        }
        else if (isVisible && visibleFadeTimer > -0.8f && visibleFadeTimer < halfDeltaTime && visibleToOthersList.Count == 0)
        {
            isVisible = false;
        }

        // A stunned unit neither attacks nor moves and sits in Distracted; a hiding unit is first
        // brought out of hiding. On the step where the stun ends, the unit is set back to Moving.
        if (isStunned)
        {
            stunnedTimer = stunnedTimer - Time.deltaTime;
            isUpdateAttackTask = false;
            canMove = false;
            if (status != UnitStatus.Distracted)
            {
                if (status == UnitStatus.Hiding)
                {
                    ComeOutOfHiding();
                }

                status = UnitStatus.Distracted;
            }

            if (!isStunned)
            {
                status = UnitStatus.Moving;
                animationController.RemoveStunnedIcon();
            }
        }

        // The blind timer counts down here, and the vision range follows isBlind every step.
        // EnableVisionType returns early when the type is unchanged.
        if (blindTimer > halfDeltaTime)
        {
            blindTimer = blindTimer - Time.deltaTime;
        }
        if (isBlind)
            EnableVisionType(VisionRangeType.Melee);
        else
            EnableVisionType(VisionRangeType.Range);

        // When a cloak or obscure timer expires, the display is refreshed once, on the step where
        // the timer crosses half a step.
        if (cloakedTimer > halfDeltaTime)
        {
            cloakedTimer = cloakedTimer - Time.deltaTime;
            if (cloakedTimer <= halfDeltaTime)
            {
                animationController.UpdateDisplayBasedOnVisibility();
            }
        }

        if (obscuredTimer > halfDeltaTime)
        {
            obscuredTimer = obscuredTimer - Time.deltaTime;
            if (obscuredTimer <= halfDeltaTime)
            {
                animationController.UpdateDisplayBasedOnVisibility();
            }
        }
      
        if (isTracked)
        {
            trackedTimer = trackedTimer - Time.deltaTime;
            if (!isTracked)
            {
                animationController.RemoveTrackedIcon();
            }
        }

        // Freeze blocks attacking and moving like stun, but leaves status unchanged. Its icon is
        // removed on the step where the timer expires.
        if (isFrozen)
        {
            freezeTimer = freezeTimer - Time.deltaTime;
            isUpdateAttackTask = false;
            canMove = false;
            if (!isFrozen)
            {
                animationController.RemoveFreezeIcon();
            }
        }

        UpdateTargetList();

        if (isUpdateAttackTask)
        {
            // An attack step runs in three cases: there is a target and the unit is not lock
            // picking; or an area unit that dies after one attack is already mid-attack and its
            // target is gone; or the unit can attack without a target.
            if ((targetObj != null && status != UnitStatus.LockPicking)
                || (targetObj == null && status == UnitStatus.Attacking && unitData.dieAfterFirstAttack && ContainsAttackModifier(AttackModifier.AreaOfEffectDamage))
                || (unitData.canAttackWoTarget))
            {
                SvrManageAttack();
                animationController.Play(AnimationName.Attack);
            }
            else
            {
                // With no target, the wind-up is discarded, so SvrManageAttack's initiate branch
                // engages the next target immediately.
                attackDelayTimer = 0f;

                if (unitData.isDeployer)
                {
                    // A deployer has passed its drop point when a ship 0 unit's x exceeds
                    // destinationX, or a ship 1 unit's x is below it. The marker is removed on
                    // every peer. The deployment units and the deployer's own kill are issued only
                    // on the server.
                    if ((shipID == 0 && transform.position.x > destinationX) ||
                        (shipID == 1 && transform.position.x < destinationX))
                    {
                        if (deploymentMarkerObj != null)
                        {
                            Destroy(deploymentMarkerObj);
                        }

                        if (matchStateController.isServer)
                        {
                            List<UnitSpawnData> deploySpawnDatas = GetUnitSpawnDatasOfType(UnitSpawnType.Deployment);
                            for (int i = 0; i < deploySpawnDatas.Count; i++)
                            {
                                matchStateController.DeployUnit(deploySpawnDatas[i].unitType, shipController, destinationX, laneController.id, null);
                            }
                            matchStateController.KillUnit(this, shipController, 0, true);
                        }
                    }
                }

                // A hiding unit with nothing to attack tries to leave hiding, except for Object
                // units, which stay hidden.
                if (status == UnitStatus.Hiding
                    && (unitData.category != UnitCategory.Object)                    
                    )
                {
                    ComeOutOfHiding();
                }
            }
        }


        UpdateContinuousDamages();


        if(movementController != null)
        {
            movementController.UpdateMovement();
        }

        if(unitDoorController != null)
        {
            unitDoorController.UpdateDoorState();
        }
    }


    /// <summary>
    /// Debug overlay placed at the unit's screen position: a yellow id, and for every unit except a
    /// Box its health in its side's colour. Both labels need a non-client build. Screen y counts
    /// from the bottom and GUI y from the top, hence pixelHeight minus y.
    /// </summary>
    void OnGUI()
    {
        Camera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        
        Vector2 unitOnScreenPos = cam.WorldToScreenPoint(this.transform.position);

        if (GameConstants.BUILD_MODE != BuildMode.Client ||
            (GameConstants.BUILD_MODE == BuildMode.Client && (shipID == 0 || isVisible)))
        {


            if (GameConstants.BUILD_MODE != BuildMode.Client)
            {
                GUI.contentColor = Color.yellow;
                GUI.Label(new Rect(unitOnScreenPos.x + 5, (cam.pixelHeight) - unitOnScreenPos.y + 10, 50, 20), id.ToString("N0"));

            }

            if (unitType != UnitType.Box && GameConstants.BUILD_MODE != BuildMode.Client)
            {
                GUIStyle customStyle = new GUIStyle();
                customStyle.fontSize = 40;
                customStyle.normal.textColor = GameConstants.SHIP_COLORS[shipID];

                GUI.contentColor = GameConstants.SHIP_COLORS[shipID];
                GUI.Label(new Rect(unitOnScreenPos.x, (cam.pixelHeight) - unitOnScreenPos.y - 40, 50, 20), health.ToString("N0"));
            }

        }

    }


    /// <summary>
    /// targetX is expressed from referenceShipID's side; when that differs from this unit's side,
    /// the position is mirrored through x = 0, so 1.5 becomes -1.5. The unit moves only when the
    /// lane changes or x differs by more than 0.05, and then laneController and the marker's y
    /// follow. Facing flips 180 degrees when _isFacingBase differs.
    /// </summary>
    public void MoveToPosition(int targetLaneID, float targetX, int referenceShipID, bool _isFacingBase)
    {
        Debug.Log("UnitController.MoveToPosition() " + idString + " targetLaneID: " + targetLaneID + " referenceShipID: " + referenceShipID);

        float laneYPos = matchSceneController.laneControllers[targetLaneID].transform.position.y;

        float xPos = 0f;
        if (referenceShipID != shipID)
        {
            xPos = -targetX;
        }
        else
        {
            xPos = targetX;
        }

        if (targetLaneID != laneController.id ||
           Mathf.Abs(xPos - transform.position.x) > 0.05f)
        {
            transform.position = new Vector2(xPos, laneYPos);
            laneController = matchSceneController.laneControllers[targetLaneID];

            if (deploymentMarkerObj != null)
            {
                deploymentMarkerObj.transform.position = new Vector2(deploymentMarkerObj.transform.position.x, laneYPos);
            }
        }

        if (_isFacingBase != isFacingBase)
        {
            transform.Rotate(new Vector3(0, 180, 0));
            isFacingBase = _isFacingBase;
        }
    }

    /// <summary>
    /// Ship 0 owns negative x and ship 1 owns positive x. A point exactly at x = 0 is on neither
    /// side.
    /// </summary>
    public bool IsOnMySide(Vector3 pos)
    {
        if (shipID == 0)
        {
            return (pos.x < 0);
        }
        else
        {
            return (pos.x > 0);
        }
    }

    /// <summary>
    /// Overwrites health with no kill check, so a value at or below zero does not end the unit
    /// here.
    /// </summary>
    public void UpdateHealth(float newHealth)
    {
        health = newHealth;
    }

    /// <summary>
    /// Toggles the body collider and the collider of every attack range found in the hierarchy at
    /// call time. Each AttackRangeController object needs a Collider2D.
    /// </summary>
    void EnableColliders(bool _enabled)
    {
        bodyCollider.enabled = _enabled;
        AttackRangeController[] attackRanges = GetComponentsInChildren<AttackRangeController>();
        for (int i = 0; i < attackRanges.Length; i++)
        {
            Collider2D attackCollider = attackRanges[i].gameObject.GetComponent<Collider2D>();
            attackCollider.enabled = _enabled;
        }
    }
    /// <summary>
    /// Used when the unit changes side. It returns the unit to Active, drops all targets and
    /// switches colliders off for 0.5 s. When they are re-enabled, triggers that still overlap are
    /// entered afresh.
    /// </summary>
    void ResetTargetNStoppedByList()
    {
        status = UnitStatus.Active;
        targetList.Clear();
        targetObj = null;
        EnableColliders(false);
        StartCoroutine(ReEnableCollidersWithDelay());
    }
    IEnumerator ReEnableCollidersWithDelay()
    {
        yield return new WaitForSeconds(0.5f);
        EnableColliders(true);
    }

    /// <summary>
    /// Activates the vision ranges of the given type and deactivates the rest, keeping the last
    /// match as visionRangeController; null switches all of them off. It returns early when the
    /// type is already current, or when nothing is active and null is requested (&amp;&amp; binds
    /// tighter than ||). If no range of the type exists, visionRangeController ends up null.
    /// </summary>
    void EnableVisionType(VisionRangeType? visionType)
    {
        if (visionRangeController && visionRangeController.type == visionType || visionRangeController == null && visionType == null)
        {
            return;
        }

        if (visionType == null)
        {
            for (int i = 0; i < visionRangeControllers.Length; i++)
            {
                visionRangeControllers[i].Activate(false);

                // Toggling a Range vision changes what the unit reveals, so the display is
                // refreshed each time one is switched.
                if (visionRangeControllers[i].type == VisionRangeType.Range && animationController)
                {
                    animationController.UpdateDisplayBasedOnVisibility();
                }

            }
            visionRangeController = null;
        }
        else
        {
            visionRangeController = null;
            for (int i = 0; i < visionRangeControllers.Length; i++)
            {
                if (visionRangeControllers[i].type == visionType)
                {
                    visionRangeController = visionRangeControllers[i];
                    
                    visionRangeController.Activate(true);

                    if (visionRangeControllers[i].type == VisionRangeType.Range && animationController)
                    {
                        animationController.UpdateDisplayBasedOnVisibility();
                    }
                }
                else
                {
                    visionRangeControllers[i].Activate(false);
                    if (visionRangeControllers[i].type == VisionRangeType.Range && animationController)
                    {
                        animationController.UpdateDisplayBasedOnVisibility();
                    }

                }
            }
        }
    }

    /// <summary>
    /// Delegates to the active vision range. With none active, a shared empty list is returned so
    /// callers can loop without null checks; that list has to stay empty.
    /// </summary>
    public List<UnitController> visibleToMeList
    {
        get
        {
            if (visionRangeController)
            {
                return visionRangeController.visibleToMeList;
            }
            else
                return _emptyVisibleToMeList;
        }
    }

    /// <summary>
    /// These visible-to-me helpers do nothing, or return false, while no vision range is active,
    /// for example during activation.
    /// </summary>
    public void AddToVisibleToMeList(UnitController _targetUnitController)
    {
        if (visionRangeController)
        {
            visionRangeController.AddToVisibleToMeList(_targetUnitController);
        }
    }

    public void RemoveFromVisibleToMeList(UnitController _targetUnitController)
    {
        if (visionRangeController)
        {
            visionRangeController.RemoveFromVisibleToMeList(_targetUnitController);
        }
    }

    public bool VisibleToMeListContains(UnitController _visibleUnitController)
    {
        if (visionRangeController)
        {
            return visionRangeController.VisibleToMeListContains(_visibleUnitController);
        }

        return false;
    }

    public void ClearVisibleToMeList()
    {
        if (visionRangeController)
        {
            visionRangeController.ClearVisibleToMeList();
        }
    }

    /// <summary>
    /// Called for a vision range that now sees this unit. It sets the stored visibility flag and
    /// cancels any pending fade by resetting visibleFadeTimer to -1.
    /// </summary>
    public void AddToVisibleToOthersList(VisionRangeController _targetVisionRangeController)
    {
        if (!visibleToOthersList.Contains(_targetVisionRangeController))
        {
            visibleToOthersList.Add(_targetVisionRangeController);
        }

        if (!isVisible)
        {
            isVisible = true;
            visibleFadeTimer = -1f;
        }
    }

    /// <summary>
    /// When a watching range loses sight of this unit, the range's owner is asked to leave hiding.
    /// This unit then starts fading if nothing else sees or lights it.
    /// </summary>
    public void RemoveFromVisibleToOthersList(VisionRangeController _targetVisionRangeController)
    {
        if (visibleToOthersList.Contains(_targetVisionRangeController))
        {
            visibleToOthersList.Remove(_targetVisionRangeController);
            _targetVisionRangeController.parentUnitController.ComeOutOfHiding();
            BecomeInvisible();
        }
    }

    public bool VisibleToOthersListContains(VisionRangeController _targetVisionRangeController)
    {
        return visibleToOthersList.Contains(_targetVisionRangeController);
    }

    /// <summary>
    /// Works like AddToVisibleToOthersList for lights: being lit sets the stored flag and cancels
    /// any pending fade.
    /// </summary>
    public void AddToLitByList(LightController lightController)
    {
        if (!litByList.Contains(lightController))
        {
            litByList.Add(lightController);
            Debug.Log(idString + " ADDING " + lightController.idString + " TO VISIBLE TO OTHERS LIST");
        }

        if (!isVisible)
        {
            isVisible = true;
            visibleFadeTimer = -1f;
        }
    }

    /// <summary>
    /// BecomeInvisible is called even when the light was not in the list; it acts only when nothing
    /// sees or lights the unit.
    /// </summary>
    public void RemoveFromLitByList(LightController lightController)
    {
        if (litByList.Contains(lightController))
        {
            litByList.Remove(lightController);
            Debug.Log(idString + " REMOVING " + lightController.idString + " FROM LitByList");
        }

        BecomeInvisible();
    }
    /// <summary>
    /// Acts only once no vision range and no light touches the unit and the stored flag is set.
    /// Guards, or builds with a zero fade duration, turn invisible at once. Other units get a
    /// VISIBILITY_FADE_DURATION countdown that FixedUpdate finishes, unless the getter already
    /// reads false (for example while cloaked), in which case the flag is cleared directly.
    /// </summary>
    void BecomeInvisible()
    {
        if (_isVisible && visibleToOthersList.Count == 0 && litByList.Count == 0)
        {

            // Always make guards and NON-fading units invisible
            if (unitData.category == UnitCategory.Guard || GameConstants.VISIBILITY_FADE_DURATION == 0)
            {
                isVisible = false;
            }
            else
            {
                if (isVisible)
                {
                    visibleFadeTimer = GameConstants.VISIBILITY_FADE_DURATION;
                }
                else
                {
                    isVisible = false;
                }

            }

        }
    }

    /// <summary>
    /// Repeated calls while hiding do nothing, so the decoy or icon is shown only once.
    /// </summary>
    public void GoIntoHiding()
    {
        if (status == UnitStatus.Hiding)
            return;

        Debug.Log(idString + " goes into hiding.");

        status = UnitStatus.Hiding;
        ShowHideIcon(true);
    }

    /// <summary>
    /// Leaves hiding only when no unit that this one sees stands in the same lane; a stunned unit
    /// always leaves. Entries for units Unity has destroyed compare equal to null and are skipped.
    /// </summary>
    public void ComeOutOfHiding()
    {
        if (status == UnitStatus.Hiding)
        {
            bool bComeOut = true;

            if (isStunned)
            {
                bComeOut = true;
            }
            else
            {
                for (int i = 0; i < visibleToMeList.Count; i++)
                {
                    if (visibleToMeList[i])
                    {
                        UnitController visibleUnitController = visibleToMeList[i];
                        if (visibleUnitController && visibleUnitController.laneController.id == laneController.id)
                        {
                            bComeOut = false;
                            break;
                        }
                    }
                }
            }
            if (bComeOut)
            {
                Debug.Log(idString + " comes out of hiding.");
                status = UnitStatus.Active;
                ShowHideIcon(false);
            }
        }
    }

    /// <summary>
    /// true shows the hidden state: a unit able to attack and backstab gets a Box decoy unit,
    /// created once (id 10000, this unit's side and lane, no random ints) and parented to it. Other
    /// units show a box icon, which a client build shows only for ship 0. false removes the icon
    /// and kills any decoy as a self-destruct, so no dead icon appears.
    /// </summary>
    public void ShowHideIcon(bool isHide)
    {
        if (isHide)
        {
            if (canAttack && canBackstab)
            {
                if (boxUnitController == null)
                {
                    boxObj = Instantiate(boxPrefab);
                    boxUnitController = boxObj.GetComponent<UnitController>();
                    int boxID = 10000;
                    boxUnitController.Initialize(shipController, boxID, shipID, laneController.id, new int[0], new Vector3(transform.position.x, transform.position.y, -10));
                    boxUnitController.transform.parent = transform;
                }

                boxObj.SetActive(true);
            }
            else
            {
                if (GameConstants.BUILD_MODE != BuildMode.Client ||
                    (GameConstants.BUILD_MODE == BuildMode.Client && shipID == 0))
                {
                    animationController.ShowBoxIcon();
                }
            }
        }
        else
        {
            animationController.RemoveBoxIcon();

            if (boxObj)
            {
                boxUnitController.Killed(true);
                boxObj = null;
                boxUnitController = null;
            }
        }
    }

    /// <summary>
    /// Contact bookkeeping for continuous damage. Adding ignores duplicates, and
    /// UpdateContinuousDamages moves units between the two lists.
    /// </summary>
    public void AddToNotContinuouslyAttackedByList(UnitController _unitController)
    {
        if (!notContinuouslyAttackedByList.Contains(_unitController))
        {
            notContinuouslyAttackedByList.Add(_unitController);
        }
    }

    public void RemoveFromNotContinuouslyAttackedByList(UnitController _unitController)
    {
        notContinuouslyAttackedByList.Remove(_unitController);
    }

    public void AddToContinuouslyAttackedByList(UnitController _unitController)
    {
        if (!continuouslyAttackedByList.Contains(_unitController))
        {
            continuouslyAttackedByList.Add(_unitController);
        }
    }

    public void RemoveFromContinuouslyAttackedByList(UnitController _unitController)
    {
        if (continuouslyAttackedByList.Contains(_unitController))
        {
            continuouslyAttackedByList.Remove(_unitController);
        }
    }

 

    /// <summary>
    /// First sorts the contacts again: destroyed units are dropped, and an attacker stays in the
    /// active list only while it can target this unit. Then it sums damage per second over the
    /// active attackers and ORs together their blind, obscure, cloak, slow and track flags.
    /// </summary>
    private void UpdateContinuousDamages()
    {
        for (int i = continuouslyAttackedByList.Count - 1; i >= 0; i--)
        {
            if (continuouslyAttackedByList[i] == null || continuouslyAttackedByList[i].gameObject == null)
            {
                continuouslyAttackedByList.RemoveAt(i);
            }
            else if (!continuouslyAttackedByList[i].canBeTargetedByMe(this))
            {
                notContinuouslyAttackedByList.Add(continuouslyAttackedByList[i]);
                continuouslyAttackedByList.RemoveAt(i);
            }

        }
        for (int i = notContinuouslyAttackedByList.Count - 1; i >= 0; i--)
        {
            if (notContinuouslyAttackedByList[i] == null || notContinuouslyAttackedByList[i].gameObject == null)
            {
                notContinuouslyAttackedByList.RemoveAt(i);
            }
            else if (notContinuouslyAttackedByList[i].canBeTargetedByMe(this))
            {
                continuouslyAttackedByList.Add(notContinuouslyAttackedByList[i]);
                notContinuouslyAttackedByList.RemoveAt(i);
            }
        }

        // Apply damage if there is any 
        if (continuouslyAttackedByList.Count > 0)
        {
            float continuousDamage = 0;
            bool makeBlind = false;
            bool makeObscure = false;
            bool makeCloak = false;
            bool makeSlow = false;
            bool makeTracked = false;

            // A guard or door rate replaces the general rate only when this unit is of that kind
            // and the rate exceeds 0.01. Example: a guard touched by one attacker with guard rate
            // 4 and another with guard rate 0 and general rate 3 takes 7 per second, or 0.14 over
            // a 0.02 s step.
            for (int i = continuouslyAttackedByList.Count - 1; i >= 0; i--)
            {
                ContinuousDamageData cd = continuouslyAttackedByList[i].unitData.continuousDamage;

                if (unitData.category == UnitCategory.Guard && cd.guardDamagePerSec > 0.01f)
                {
                    continuousDamage += cd.guardDamagePerSec;
                }
                else if (unitData.category == UnitCategory.Door && cd.doorDamagePerSec > 0.01f)
                {
                    continuousDamage += cd.doorDamagePerSec;
                }
                else
                    continuousDamage += cd.damagePerSec;
                makeBlind = (cd.canBlind ? true : makeBlind);
                makeObscure = (cd.canObscure ? true : makeObscure);
                makeCloak = (cd.canCloak ? true : makeCloak);
                makeSlow = (cd.canSlow ? true : makeSlow);
                makeTracked = (cd.canTrack ? true : makeTracked);
            }

            if (continuousDamage > 0.01f)
            {
                health = health - (continuousDamage * Time.deltaTime);
                animationController.ShowSurprisedIcon();
            }

            // The continuous flags are replaced, not merged, every step, so each effect ends on
            // the step its last source stops.
            isBlindContinuously = makeBlind;
            isCloakedContinuously = makeCloak;
            isObscuredContinuously = makeObscure;
            isSlowedContinuously = makeSlow;
            isTrackedContinuously = makeTracked;

            animationController.UpdateDisplayBasedOnVisibility();

            
            // Every peer applies the damage, but only the server asks the match to kill the unit.
            if (health <= 0)
            {

                if (status != UnitStatus.NotDeployed)
                {
                    if (matchStateController.isServer)
                    {
                        matchStateController.KillUnit(this, shipController, 0);
                    }
                }

            }

        }
        else
        {
            isBlindContinuously = false;
            isCloakedContinuously = false;
            isObscuredContinuously = false;
            isSlowedContinuously = false;
            isTrackedContinuously = false;
        }

    }

    public void AddToNotTargetList(UnitController _targetUnitController)
    {
        if (!notTargetList.Contains(_targetUnitController))
        {
            notTargetList.Add(_targetUnitController);
        }
    }
    public void RemoveFromNotTargetList(UnitController _targetUnitController)
    {
        notTargetList.Remove(_targetUnitController);
    }

    /// <summary>
    /// Null targets and duplicates are ignored.
    /// </summary>
    public void AddToTargetList(UnitController _targetUnitController)
    {
        if (!targetList.Contains(_targetUnitController))
        {
            if (_targetUnitController != null)
                targetList.Add(_targetUnitController);
        }
    }

    public void RemoveFromTargetList(UnitController _targetUnitController)
    {
        targetList.Remove(_targetUnitController);
    }

    /// <summary>
    /// Answers whether this unit may target the argument. Never while activating. Enemies always
    /// qualify; same-side units only with AttackRangeTargetsFriendly. Doors qualify only in this
    /// unit's lane. Because the check uses current shipIDs, confusion changes the answer.
    /// </summary>
    public bool canBeTargetedByMe(UnitController _targetUnitController)
    {
        bool canBeTargeted = (status != UnitStatus.Activating);
        if (canBeTargeted)
        {
            canBeTargeted = (shipID != _targetUnitController.shipID || (shipID == _targetUnitController.shipID && ContainsAttackModifier(AttackModifier.AttackRangeTargetsFriendly)));
        }
        if (canBeTargeted)
        {
            canBeTargeted = (_targetUnitController.unitData.category != UnitCategory.Door ||
                             _targetUnitController.laneController.id == laneController.id);
        }

        return canBeTargeted;
    }


    /// <summary>
    /// Sorts targetList and notTargetList again, in the same way as the continuous damage lists,
    /// and drops targetObj when needed. A new target is chosen only when none remains.
    /// </summary>
    void UpdateTargetList()
    {
        for (int i = targetList.Count - 1; i >= 0; i--)
        {
            if (targetList[i] == null || targetList[i].gameObject == null)
            {
                targetList.RemoveAt(i);
            }
            else if (!canBeTargetedByMe(targetList[i]))
            {
                notTargetList.Add(targetList[i]);
                targetList.RemoveAt(i);
            }

        }
        for (int i = notTargetList.Count - 1; i >= 0; i--)
        {
            if (notTargetList[i] == null || notTargetList[i].gameObject == null)
            {
                notTargetList.RemoveAt(i);
            }
            else if (canBeTargetedByMe(notTargetList[i]))
            {
                targetList.Add(notTargetList[i]);
                notTargetList.RemoveAt(i);       
            }
         
        }

        // A target that has left targetList, or that a non-area attacker can no longer see, is
        // dropped.
        if (!targetList.Contains(targetObj))
        {
            targetObj = null;
        }


        if (targetObj != null && !ContainsAttackModifier(AttackModifier.AreaOfEffectDamage) && !targetObj.isVisible)
            targetObj = null;


        if (targetList.Count == 0)
        {
            return;
        }

        // Melee units pick the lowest health. Ranged units prefer the nearest Air unit in their
        // lane when they can hit Air, then the nearest unit in their lane (ties go to lower
        // health), then the lowest health anywhere. Example: a ranged ground unit with A in its
        // lane at distance 1.2 and 50 health, and B in another lane at 0.4 and 10 health, picks A.
        if (targetObj == null)
        {
            bool canAttackAir = false;
            for (int i = 0; i < unitData.attackCategories.Length; i++)
            {
                if (unitData.attackCategories[i] == UnitCategory.Air) canAttackAir = true;
            }

            int minHealthIdx = -1;
            float minHealth = 0f;
            int minDistIdx = -1;
            float minDist = 0f;
            float minHealthFromMinDist = 0f;
            int minDistInMyLaneIdx = -1;
            float minDistInMyLane = 0f;
            float minHealthInMyLaneFromMinDist = 0f;
            int minDistAirIdx = -1;
            float minDistAir = 0f;

            for (int i = 0; i < targetList.Count; i++)
            {
                UnitController targetUnitController = targetList[i];

                // Read as (not hiding and visible) or area attacker, so area attackers consider
                // every listed unit.
                if (targetUnitController.status != UnitStatus.Hiding && targetUnitController.isVisible
                    || ContainsAttackModifier(AttackModifier.AreaOfEffectDamage))
                {

                    if (minHealthIdx < 0 || minHealth > targetUnitController.health)
                    {
                        minHealthIdx = i;
                        minHealth = targetUnitController.health;
                    }
                    if (hasRangeAttack)
                    {
                        float dist = Vector2.Distance(transform.position, targetUnitController.transform.position);

                        if (minDistIdx < 0 || minDist > dist || (minDist == dist && minHealthFromMinDist > targetUnitController.health))
                        {
                            minDistIdx = i;
                            minDist = dist;
                            minHealthFromMinDist = targetUnitController.health;
                        }

                        if (laneController.id == targetUnitController.laneController.id)
                        {
                            if (minDistInMyLaneIdx < 0 || minDistInMyLane > dist || (minDistInMyLane == dist && minHealthInMyLaneFromMinDist > targetUnitController.health))
                            {
                                minDistInMyLaneIdx = i;
                                minDistInMyLane = dist;
                                minHealthInMyLaneFromMinDist = targetUnitController.health;
                            }
                        }


                        if (canAttackAir && targetUnitController.unitData.category == UnitCategory.Air && laneController.id == targetUnitController.laneController.id)
                        {
                            if (minDistAirIdx < 0 || minDistAir > dist)
                            {
                                minDistAirIdx = i;
                                minDistAir = dist;
                            }
                        }
                    }

                }
            }

            if (!hasRangeAttack)
            {
                if (minHealthIdx >= 0)
                {
                    targetObj = targetList[minHealthIdx];
                }
            }
            else
            {
                if (canAttackAir && minDistAirIdx >= 0)
                {
                    targetObj = targetList[minDistAirIdx];
                }
                else if (minDistInMyLaneIdx >= 0)
                {
                    targetObj = targetList[minDistInMyLaneIdx];
                }
                else if (minHealthIdx >= 0)
                {
                    targetObj = targetList[minHealthIdx];
                }
            }
        }

    }

    /// <summary>
    /// Replaces targetList with the units whose ids are given. For each id it takes the first ship,
    /// in shipControllers order, that has such a unit. Ids found on no ship are skipped, and
    /// notTargetList is left as it is.
    /// </summary>
    public void ChangeTargetListTo(int[] targetIDs)
    {
        targetList.Clear();

        for (int i = 0; i < targetIDs.Length; i++)
        {
            for (int j = 0; j < matchSceneController.shipControllers.Length; j++)
            {
                ShipController ship = matchSceneController.shipControllers[j];
                UnitController targetUnitController = ship.GetUnitController(targetIDs[i]);

                if (targetUnitController != null && targetUnitController.gameObject != null)
                {
                    AddToTargetList(targetUnitController);
                    Debug.Log("** " + idString + " TargetList added:  " + targetUnitController.idString);
                    break;
                }
            }
        }

    }

    /// <summary>
    /// A negative id clears the target. Otherwise the target switches only to a matching unit
    /// already in targetList; an id not found there leaves the current target unchanged.
    /// </summary>
    public void ChangeTargetTo(int targetUnitID)
    {
        if (targetObj != null && targetObj.id == targetUnitID)
            return;
        if (targetUnitID < 0)
        {
            targetObj = null;
            return;
        }

        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i] != null && targetList[i].id == targetUnitID)
            {
                targetObj = targetList[i];
                Debug.Log(idString + " ChangeTargetTo:  " + targetList[i].idString);
            }
        }

    }

    /// <summary>
    /// Flashes the copied indicator sprites for 0.3 s.
    /// </summary>
    void ShowAttackIndicator()
    {
        foreach (SpriteRenderer indicator in attackIndicatorList)
        {
            indicator.enabled = true;
        }
        StartCoroutine(HideAttackIndicatorWithDelay());
    }

    IEnumerator HideAttackIndicatorWithDelay()
    {
        yield return new WaitForSeconds(0.3f);

        foreach (SpriteRenderer indicator in attackIndicatorList)
        {
            indicator.enabled = false;
        }
    }

    /// <summary>
    /// Spawns a new TrackingDot object on each call and fires it from the first point to the
    /// second.
    /// </summary>
    void FireTrackingDot(Vector2 _origPos2D, Vector2 _targetPos2D)
    {
        GameObject trackingDotPrefab = AssetManagerController.assetManager.GetAssetGameObject("TrackingDot");
        GameObject trackingDot = Instantiate(trackingDotPrefab);

        TrackingDotController trackingDotController = trackingDot.GetComponent<TrackingDotController>();
        trackingDotController.Fire(_origPos2D, _targetPos2D);
    }




    /// <summary>
    /// Server-side attack cycle driven by attackDelayTimer and status. Once the timer has run down,
    /// a Backstabbing unit strikes with backstab, an Attacking unit strikes its target (or no
    /// target when area or target-free), and any other status starts an attack, a backstab if
    /// hiding. While the timer is running it counts down, unless frozen or stunned. Example:
    /// attackSpeed 1.2 means initiate, strike 1.2 s later, then strike every 1.2 s.
    /// </summary>
    void SvrManageAttack()
    {


        if (!matchSceneController.isServer)
            return;

        if (attackDelayTimer <= halfDeltaTime && status == UnitStatus.Backstabbing)
        {
            if (targetObj != null)
            {
                Debug.Log("* " + idString + " is BACKSTABBING: " + targetObj.idString + " @matchTime: " + matchStateController.matchTime.ToString("N3"));

                matchStateController.AttackUnit(this, shipController, targetObj, targetList, true);
                PerformAttack(true);
            }
        }
        else if (attackDelayTimer <= halfDeltaTime && status == UnitStatus.Attacking)
        {
            if (targetObj != null || (targetObj == null && ContainsAttackModifier(AttackModifier.AreaOfEffectDamage)))
            {
                if (targetObj != null)
                {
                    Debug.Log("* " + idString + " is ATTACKING: " + targetObj.idString + " @matchTime: " + matchStateController.matchTime.ToString("N3"));
                }
                else
                {
                    Debug.Log("* " + idString + " is ATTACKING: [none] @matchTime: " + matchStateController.matchTime.ToString("N3"));
                }

                matchStateController.AttackUnit(this, shipController, targetObj, targetList, false);
                PerformAttack(false);
            }
            else if (unitData.canAttackWoTarget)
            {
                Debug.Log("* " + idString + " is ATTACKING w/o target @matchTime: " + matchStateController.matchTime.ToString("N3"));

                matchStateController.AttackUnit(this, shipController, targetObj, targetList, false);
                PerformAttack(false);
            }
        }
        else if (attackDelayTimer <= halfDeltaTime && (status != UnitStatus.Attacking && status != UnitStatus.Backstabbing))
        {
            if (status == UnitStatus.Hiding)
            {
                matchStateController.InitiateAttack(this, shipController, targetObj, targetList, true);
                ChangeIntoAttackStatus(true);
            }
            else
            {
                matchStateController.InitiateAttack(this, shipController, targetObj, targetList, false);
                ChangeIntoAttackStatus(false);
            }
        }
        else if (!isFrozen && !isStunned)
        {
            attackDelayTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Sets the wind-up. A backstab uses the fixed UNIT_BACKSTAB_DELAY, enters Backstabbing and
    /// removes the hide icon or decoy. A normal attack uses attackSpeed and enters Attacking.
    /// </summary>
    public void ChangeIntoAttackStatus(bool isBackStab)
    {
        if (isBackStab)
        {
            attackDelayTimer = GameConstants.UNIT_BACKSTAB_DELAY;
            status = UnitStatus.Backstabbing;
            ShowHideIcon(false);
        }
        else
        {
            attackDelayTimer = unitData.attackSpeed;
            status = UnitStatus.Attacking;
        }

        Debug.Log("* " + idString + " initiating " + status);
    }

    /// <summary>
    /// Linear search of the configured categories; an empty array gives false.
    /// </summary>
    public bool ContainsAttackCategory(UnitCategory targetCategory)
    {
        bool hasCategory = false;
        for (int i = 0; i < unitData.attackCategories.Length; i++)
        {
            if (unitData.attackCategories[i] == targetCategory)
            {
                hasCategory = true;
                break;
            }
        }

        return hasCategory;
    }

    /// <summary>
    /// Linear search of the configured modifiers; an empty array gives false, so such a unit never
    /// takes any modifier branch.
    /// </summary>
    public bool ContainsAttackModifier(AttackModifier _attackModifier)
    {
        bool hasModifier = false;
        for (int i = 0; i < unitData.attackModifiers.Length; i++)
        {
            if (unitData.attackModifiers[i] == _attackModifier)
            {
                hasModifier = true;
                break;
            }
        }

        return hasModifier;
    }


    /// <summary>
    /// Applies one attack to targetObj. Configured modifiers act in array order: knock the target
    /// into a neighbouring lane, damage the whole target list, also hurt this unit when the target
    /// shares its lane, or pull all targets into this lane. Unless area damage ran, the target
    /// takes the unit's damage and a tracking dot is fired.
    /// </summary>
    public void PerformAttack(bool isBackStab)
    {
        if (targetObj == null)
        {
            // An area attack, or a unit that can attack without a target, still completes its
            // cycle with no target, but spawns no projectiles because there is no target position.
            if (ContainsAttackModifier(AttackModifier.AreaOfEffectDamage) || unitData.canAttackWoTarget)
                CompletePerformAttack(isBackStab);

            return;
        }


        Debug.Log(idString + " PerformAttack" + isBackStab+ " " + targetObj.idString);

        
        bool didJumpLane = false;
        bool doPullAllOthers = false;

        if (unitData.attackModifiers.Length > 0)
        {
            bool didAreaDamage = false;
            for (int i = 0; i < unitData.attackModifiers.Length; i++)
            {
                switch (unitData.attackModifiers[i])
                {
                    case AttackModifier.ForceUp_OR_Down:
                        moveTargetUpOrDown(targetObj);
                        ShowAttackIndicator();
                        didJumpLane = true;
                        break;
                    case AttackModifier.AreaOfEffectDamage:
                        applyDamageToEveryone();
                        ShowAttackIndicator();
                        didAreaDamage = true;

                        break;
                    case AttackModifier.MeleeAttackDamagesSelf:
                        if (targetObj.laneController == laneController)
                        {
                            Damage(unitData.damage, this, isBackStab);
                        }
                        break;
                    case AttackModifier.PullTargetsToMe:
                        pullAllTargetsToMe();
                        ShowAttackIndicator();
                        doPullAllOthers = true;
                        break;
                    default:
                        break;
                }
            }
            if (!didAreaDamage)
            {
                targetObj.Damage(unitData.damage, this, isBackStab);
                FireTrackingDot(transform.position, targetObj.transform.position);
            }

            // A knocked target, and after a pull every target, clears its own target so it chooses
            // again in its new lane.
            if (didJumpLane)
            {
                targetObj.targetObj = null;
            }

            if(doPullAllOthers)
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    targetList[i].targetObj = null;
                }
            }
        }
        else
        {
            targetObj.Damage(unitData.damage, this, isBackStab);
            FireTrackingDot(transform.position, targetObj.transform.position);
        }



        if (matchStateController.isServer)
        {
            // Spawn any children units with this attack.
            List<UnitSpawnData> projectileSpawnDatas = GetUnitSpawnDatasOfType(UnitSpawnType.ProjectileUnit);
            for (int i = 0; i < projectileSpawnDatas.Count; i++)
            {
                // Projectile units spawn at the target's x and lane, read after any knock or pull
                // has already moved it.
                matchStateController.DeployUnit(projectileSpawnDatas[i].unitType, shipController, targetObj.transform.position.x, targetObj.laneController.id, null);
            }

        }



        CompletePerformAttack(isBackStab);
    }

    /// <summary>
    /// After a backstab, the unit switches to ordinary Attacking with an attackSpeed gap and drops
    /// its hide icon or decoy; otherwise only the gap is reset. A unit that dies after one attack
    /// is killed here as a self-destruct on every peer that runs this.
    /// </summary>
    void CompletePerformAttack(bool isBackStab)
    {
        if (isBackStab)
        {
            attackDelayTimer = unitData.attackSpeed + GameConstants.UNIT_DAMAGE_DELAY + 0.1f;
            status = UnitStatus.Attacking;
            ShowHideIcon(false);
            attackDelayTimer = unitData.attackSpeed;
            status = UnitStatus.Attacking;
        }
        else
        {
            attackDelayTimer = unitData.attackSpeed;
        }

        if (unitData.dieAfterFirstAttack)
        {
            Killed(true);
        }
    }


    /// <summary>
    /// Returns the next value and wraps back to the start, so with 3 values the indices go 0, 1, 2,
    /// 0 and so on.
    /// </summary>
    int nextRandomInt()
    {
        int randomNum = randomInts[randomIntsIdx];
        randomIntsIdx++;
        if (randomIntsIdx >= randomInts.Length)
        {
            randomIntsIdx = 0;
        }
        return randomNum;
    }


    /// <summary>
    /// Returns -1 for an empty sequence.
    /// </summary>
    public int GetFirstRandomInt()
    {
        if (randomInts.Length == 0)
            return -1;
        else
            return randomInts[0];
    }

    /// <summary>
    /// Buildings and bosses are never moved. A target in lane 0 goes to lane 1, and one in the last
    /// lane goes to the lane before it; otherwise the next random value decides, with values up to
    /// 499 giving the lower lane id. Example: with 3 lanes, a target in lane 1 and a value of 620
    /// goes to lane 2. The target keeps its x, side and facing.
    /// </summary>
    void moveTargetUpOrDown(UnitController _targetUnitController)
    {
        UnitCategory category = _targetUnitController.unitData.category;
        int newLaneID = _targetUnitController.laneController.id;
        if (category != UnitCategory.Building && category != UnitCategory.Boss)
        {
            if (_targetUnitController.laneController.id == 0)
            {
                newLaneID = 1;
            }
            else if (_targetUnitController.laneController.id == GameConstants.LANE_Y_OFFSETS.Length - 1)
            {
                newLaneID = GameConstants.LANE_Y_OFFSETS.Length - 2;
            }
            else if (nextRandomInt() <= 499)
            {
                newLaneID = _targetUnitController.laneController.id - 1;
            }
            else
            {
                newLaneID = _targetUnitController.laneController.id + 1;
            }

            _targetUnitController.MoveToPosition(newLaneID, _targetUnitController.transform.position.x, _targetUnitController.shipID, _targetUnitController.isFacingBase);
            Debug.Log("* " + unitType + " (" + shipID + ":" + id + ") is KNOCKING " + _targetUnitController.unitType + " (" + _targetUnitController.shipID + ":" + _targetUnitController.id + ") into NEW LANE = " + newLaneID);
        }
    }



    /// <summary>
    /// Moves every unit in targetList into this unit's lane, keeping each unit's own x and facing.
    /// </summary>
    void pullAllTargetsToMe()
    {
        foreach (UnitController targetUnitController in targetList)
        {
            Debug.Log("PULL " + targetUnitController.gameObject.name + " TO ME");
            targetUnitController.MoveToPosition(laneController.id, targetUnitController.transform.position.x, targetUnitController.shipID, targetUnitController.isFacingBase);
        }
    }
    /// <summary>
    /// Hits every unit in targetList with this unit's damage as a normal, non-backstab hit.
    /// </summary>
    void applyDamageToEveryone()
    {
        foreach (UnitController targetUnitController in targetList)
        {
            Debug.Log("APPLY DAMAGE TO: " + targetUnitController.gameObject.name);
            targetUnitController.Damage(unitData.damage, this);
        }
    }

    /// <summary>
    /// Lets an Active or Moving unit with JumpLaneToAttack follow what it sees. On the server it
    /// takes the first visible unit that is not a Guard and, if that unit is in another lane,
    /// announces the move and moves there at its current x. It stops after the first non-guard even
    /// if that unit is already in its lane.
    /// </summary>
    public void JumpLaneToAttack()
    {
        if (visibleToMeList.Count == 0 ||
            !ContainsAttackModifier(AttackModifier.JumpLaneToAttack) ||
            (status != UnitStatus.Active && status != UnitStatus.Moving))
        {
            return;
        }

        if (matchStateController.isServer)
        {
            for (int i = 0; i < visibleToMeList.Count; i++)
            {
                UnitController newTargetUnitController = visibleToMeList[i];
                if (newTargetUnitController.unitData.category == UnitCategory.Guard)
                    continue;

                if (newTargetUnitController.laneController.id != laneController.id)
                {
                    matchStateController.MoveUnitTo(this, shipController, transform.position.x, newTargetUnitController.laneController.id);
                    MoveToPosition(newTargetUnitController.laneController.id, transform.position.x, shipID, isFacingBase);
                }

                break;
            }
        }


    }

    /// <summary>
    /// Entry point for a hit from a unit. A ranged defender retargets its attacker, but only if the
    /// attacker is in its targetList. A confusing hit removes this unit from the attacker's target
    /// list at once, before the delayed damage flips its side.
    /// </summary>
    public void Damage(DamageData damageData, UnitController attackingUnitController, bool isBackStab = false)
    {
        if (damageData == null)
            return;
        
        if (hasRangeAttack)
        {
            ChangeTargetTo(attackingUnitController.id);
        }

        Damage(damageData, attackingUnitController.shipID, isBackStab);

        if (damageData.confusedDuration > 0.01f)
            attackingUnitController.RemoveFromTargetList(this);
    }


    /// <summary>
    /// Queues the hit to land after UNIT_DAMAGE_DELAY; nothing is queued once the match has Ended.
    /// A unit destroyed in the meantime never receives the hit, because Unity stops the coroutines
    /// of destroyed objects.
    /// </summary>
    public void Damage(DamageData damageData, int attackingShipID, bool isBackstab)
    {
        if (this != null && gameObject != null && matchStateController.status != MatchStatus.Ended)
        {
            StartCoroutine(PerformDamageWithDelay(damageData, attackingShipID, isBackstab));
        }
    }
    IEnumerator PerformDamageWithDelay(DamageData damageData, int attackingShipID, bool isBackstab)
    {
        yield return new WaitForSeconds(GameConstants.UNIT_DAMAGE_DELAY);
        PerformDamage(damageData, attackingShipID, isBackstab);
    }
    /// <summary>
    /// Health loss follows the first rule that applies. Building, guard or door damage is used when
    /// this unit is of that kind and the amount is positive; otherwise the general damage is used,
    /// multiplied by BACKSTAB_MULTIPLIER on a backstab. Example: a guard with guardDamage 0 hit by
    /// damage 10 on a backstab loses 10 times the multiplier.
    /// </summary>
    void PerformDamage(DamageData damageData, int attackingShipID, bool isBackstab)
    {
        if (damageData == null)
            return;

        if (unitData.category == UnitCategory.Building && damageData.buildingDamage > 0)
        {
            health = health - damageData.buildingDamage;
        }
        else if (unitData.category == UnitCategory.Guard && damageData.guardDamage > 0)
        {
            health = health - damageData.guardDamage;
            animationController.ShowSurprisedIcon();
        }
        else if (unitData.category == UnitCategory.Door && damageData.doorDamage > 0)
        {
            health = health - damageData.doorDamage;
        }
        else if (damageData.damage > 0 && isBackstab)
        {
            health = health - damageData.damage * GameConstants.BACKSTAB_MULTIPLIER;
            animationController.ShowBackStabbedIcon();
        }
        else if (damageData.damage > 0)
        {
            health = health - damageData.damage;
            animationController.ShowSurprisedIcon();
        }

        // Freeze and stun overwrite their timers. If an attack is pending, its wind-up restarts
        // from full, so the hit delays the coming attack.
        if (damageData.freezeDuration > 0.01f)
        {
            freezeTimer = damageData.freezeDuration;
            if (attackDelayTimer > 0)
                attackDelayTimer = (status == UnitStatus.Backstabbing)
                    ? GameConstants.UNIT_BACKSTAB_DELAY
                    : unitData.attackSpeed;
            animationController.ShowFreezeIcon();
        }

        if (damageData.stunnedDuration > 0.01f)
        {
            stunnedTimer = damageData.stunnedDuration;
            if (attackDelayTimer > 0)
                attackDelayTimer = (status == UnitStatus.Backstabbing)
                    ? GameConstants.UNIT_BACKSTAB_DELAY
                    : unitData.attackSpeed;
            animationController.ShowStunnedIcon();
        }

        // A unit that is not confused flips to the other side. If it is already confused and the
        // hit comes from its original side, it flips back at once; for example, a ship 0 unit
        // confused into ship 1 returns when ship 0 confuses it. Any other repeated hit keeps the
        // longer of the two durations.
        if (damageData.confusedDuration > 0.01f)
        {
            if (!isConfused)
            {
                shipID = 1 - shipID;
                animationController.ShowConfusedIcon();
                ResetTargetNStoppedByList();

                if (unitData.category != UnitCategory.Building && unitData.category != UnitCategory.Boss)
                    transform.Rotate(new Vector3(0, 180, 0));
                confusedTimer = damageData.confusedDuration;
            }
            else if (isConfused && attackingShipID == origShipID)
            {
                shipID = 1 - shipID;
                animationController.ShowConfusedIcon();
                ResetTargetNStoppedByList();

                if(unitData.category != UnitCategory.Building && unitData.category != UnitCategory.Boss)
                    transform.Rotate(new Vector3(0, 180, 0));
                confusedTimer = 0f;
            }
            else
            {
                confusedTimer = Mathf.Max(confusedTimer, damageData.confusedDuration);
            }
        }

        // Cloak, obscure and blind durations replace the current timers instead of keeping the
        // longer one.
        if (damageData.cloakDuration > 0.01f)
        {
            cloakedTimer = damageData.cloakDuration;
        }

        if (damageData.obscuredDuration > 0.01f)
        {
            obscuredTimer = damageData.obscuredDuration;
        }

        if (damageData.blindDuration > 0.01f)
        {
            blindTimer = damageData.blindDuration;
        }

        if (damageData.trackedDuration > 0.01f)
        {
            trackedTimer = damageData.trackedDuration;
            animationController.ShowTrackedIcon();
        }

        if (unitData.category == UnitCategory.Door)
        {
            unitDoorController.DamageDoor();
        }

        // Only the server asks for the kill. Doors pass true as the last KillUnit argument, as
        // lifetime and deployer deaths do; other units pass false.
        if (health <= 0)
        {
            
            if (status != UnitStatus.NotDeployed)
            {
                if (matchStateController.isServer)
                {
                    matchStateController.KillUnit(this, shipController, 0, unitData.category == UnitCategory.Door ? true : false);
                }
            }

        }
    }





    /// <summary>
    /// Setting status to Killed first stops any further FixedUpdate work. Death spawns run on the
    /// server only, at this unit's position and lane. The method then opens the door, kills the
    /// children, breaks vision links in both directions, shows a dead icon unless self-destructed
    /// or a spell or door, kills any decoy, and removes and destroys the unit.
    /// </summary>
    public void Killed(bool isSelfDestruct)
    {
        status = UnitStatus.Killed;

        Debug.Log(idString + " is Killed() ");


        if (matchStateController.isServer)
        {
            // Deploy any units spawned on this unit's death.
            List<UnitSpawnData> deathRattleSpawnDatas = GetUnitSpawnDatasOfType(UnitSpawnType.DeathRattle);
            for (int i = 0; i < deathRattleSpawnDatas.Count; i++)
            {
                matchStateController.DeployUnit(deathRattleSpawnDatas[i].unitType, shipController, transform.position.x, laneController.id, null);
            }

        }


        if (unitData.category == UnitCategory.Door)
        {
            unitDoorController.OpenDoor();
        }

        // The loop runs backwards because each child is removed from the list as it is killed.
        for (int i = childUnitControllerList.Count - 1; i >= 0; i--)
        {
            childUnitControllerList[i].transform.parent = null;
            childUnitControllerList[i].Killed(true);
            childUnitControllerList.RemoveAt(i);
        }



        ClearVisibleToMeList();

        // Each watcher forgets this unit and this unit drops the watcher; dropping it also lets
        // the watcher's owner leave hiding.
        for (int i = visibleToOthersList.Count - 1; i >= 0; i--)
        {
            if (visibleToOthersList[i] != null)
            {
                visibleToOthersList[i].RemoveFromVisibleToMeList(this);
                RemoveFromVisibleToOthersList(visibleToOthersList[i]);
            }
        }

        if (!isSelfDestruct
            && deadIconPrefab != null
            && unitData.category != UnitCategory.Spell
            && unitData.category != UnitCategory.Door
            )
        {
            GameObject deadIconObj = Instantiate(deadIconPrefab);
            DeadIconController deadIconController = deadIconObj.GetComponent<DeadIconController>();

            // The dead icon is placed 0.3 world units below the unit and tinted with its current
            // side's colour.
            deadIconObj.transform.position = transform.position + Vector3.up * -0.3f;
            deadIconController.Initialize(GameConstants.SHIP_COLORS[shipID]);
            deadIconController.Deploy();
        }

        if (boxObj)
        {
            boxUnitController.Killed(true);
            boxObj = null;
            boxUnitController = null;
        }

        shipController.RemoveUnitController(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Records a deck; repeated calls add duplicates.
    /// </summary>
    public void AlertVulnerableLane(ShipDeckController shipDeck)
    {
        vulnerableLanes.Add(shipDeck);
    }

    /// <summary>
    /// Returns a new list of the configured spawns of one kind, in config order, and an empty list
    /// when there are none.
    /// </summary>
    public List<UnitSpawnData> GetUnitSpawnDatasOfType(UnitSpawnType unitSpawnType)
    {
        List<UnitSpawnData> unitSpawnDatas = new List<UnitSpawnData>();

        if (unitData.spawnUnits == null || unitData.spawnUnits.Length == 0)
        {
            return unitSpawnDatas;
        }

        for (int i = 0; i < unitData.spawnUnits.Length; i++)
        {
            if (unitData.spawnUnits[i].unitSpawnType == unitSpawnType)
            {
                unitSpawnDatas.Add(unitData.spawnUnits[i]);
            }
        }

        return unitSpawnDatas;
    }

    /// <summary>
    /// Records touching enemy units, other than objects and spells. For an Active unit with
    /// BodyTriggersRangeAttack, contact switches its range attack colliders on; an activating unit
    /// does this in ActivateUnit instead.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        UnitController otherUnit = other.gameObject.GetComponent<UnitController>();

        if (otherUnit && shipID != otherUnit.shipID && otherUnit.unitData.category != UnitCategory.Object && otherUnit.unitData.category != UnitCategory.Spell)
        {
            if (!touchedList.Contains(otherUnit))
            {
                touchedList.Add(otherUnit);
            }

            if (status == UnitStatus.Active && touchedList.Count > 0 && ContainsAttackModifier(AttackModifier.BodyTriggersRangeAttack))
            {
                for (int i = 0; i < attackRangeControllers.Length; i++)
                {
                    if (attackRangeControllers[i].type == AttackRangeType.Range)
                        attackRangeControllers[i].gameObject.SetActive(true);
                }
            }
        }

    }


    /// <summary>
    /// Forgets the unit that stopped touching. Range colliders switched on by contact stay on.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {

        UnitController otherUnit = other.gameObject.GetComponent<UnitController>();
        if (touchedList.Contains(otherUnit))
        {
            touchedList.Remove(otherUnit);
        }

    }




}
