using UnityEngine;

/// <summary>
/// A card in a ship's hand. The ship places it and sets its status; the local player drags an
/// Available card onto a lane to deploy its unit. The card's own sprite is its face; the child
/// named Unit shows the unit's sprite, and a child TextMesh the energy cost.
/// </summary>
public class CardController : MonoBehaviour, ITouchHandler {

    public CardData cardData { get; protected set; }

    public UnitType unitType { get; protected set; }

    public UnitData unitData { get; protected set; }

    // The card's place in the hand. A dragged card goes back here when the move is cancelled.
    public Vector3 startPos3D { get; set; }

    public Bounds bounds { get { return cardRenderer.bounds; } }

    CardStatus _status;
    /// <summary>
    /// Only Available and Moved cards keep their collider on, so a preview, cooling or hidden card
    /// lying under a touch cannot take the touch from the card that is dragged. A NotAvailable
    /// card is hidden until the ship shows it again. A Cooldown card is darkened and counts down
    /// its cooldown in Update.
    /// </summary>
    public CardStatus status {
        get { return _status; }
        set {
            _status = value;

            cardCollider.enabled = (_status == CardStatus.Available || _status == CardStatus.Moved);

            if (_status == CardStatus.Cooldown) {
                cooldownTimer = GameConstants.UNIT_COOLDOWNS[unitData.coolDownTier];
                cardRenderer.color = Color.gray;
                unitSpriteRenderer.color = Color.gray;
            }
            else {
                cardRenderer.color = Color.white;
                unitSpriteRenderer.color = Color.white;
            }

            if (_status == CardStatus.NotAvailable) {
                EnableCardDisplay(false);
            }
        }
    }

    ShipController shipController;
    InputManager inputManager;
    SpriteRenderer cardRenderer;
    SpriteRenderer unitSpriteRenderer;
    Collider2D cardCollider;
    TextMesh energyCostText;
    GameObject touchRestrictionObj;
    TouchRestrictionController touchRestrictionController;
    float cooldownTimer;

    MatchStateController _matchStateController;
    MatchStateController matchStateController {
        get {
            if (_matchStateController == null) {
                _matchStateController = FindObjectOfType<MatchStateController>();
            }
            return _matchStateController;
        }
    }

    /// <summary>
    /// Only the local player's cards respond, and only while the match is played and not paused.
    /// </summary>
    bool isTouchable {
        get {
            return shipController.playerController != null
                && shipController.playerController.isLocalPlayer
                && matchStateController != null
                && !matchStateController.isPaused
                && (matchStateController.status == MatchStatus.Regulation
                    || matchStateController.status == MatchStatus.Overtime);
        }
    }

    /// <summary>
    /// The card starts hidden and NotAvailable; the ship's card order puts it into the hand.
    /// </summary>
    public void Initialize(ShipController _shipController, CardData _cardData) {
        shipController = _shipController;
        cardData = _cardData;
        unitType = _cardData.unitType;
        unitData = DataLoader.LoadUnitData(unitType);

        cardRenderer = GetComponent<SpriteRenderer>();
        cardCollider = GetComponent<Collider2D>();

        // The card shows the unit's own sprite and its energy cost
        GameObject unitPrefab = AssetManagerController.assetManager.GetAssetGameObject(unitType.ToString());
        unitSpriteRenderer = transform.Find("Unit").GetComponent<SpriteRenderer>();
        unitSpriteRenderer.sprite = unitPrefab.GetComponent<SpriteRenderer>().sprite;
        energyCostText = GetComponentInChildren<TextMesh>();
        energyCostText.text = unitData.energyCost.ToString();

        status = CardStatus.NotAvailable;

        inputManager = FindObjectOfType<InputManager>();
        inputManager.AddTouchHandler(this);
    }

    public void HandleTouch(TouchEvent touchEvent) {
        if (touchEvent.phase == TouchPhase.Began) {
            if (status == CardStatus.Available && isTouchable) {
                startPos3D = transform.position;
                status = CardStatus.Moved;
                ShowTouchRestriction(touchEvent.currPos);
            }
        }
        // The InputManager keeps sending to the last touched card, so later phases only count
        // while this card is being moved.
        else if (status == CardStatus.Moved) {
            if (touchEvent.phase == TouchPhase.Moved) {
                transform.position = new Vector3(touchEvent.currPos.x, touchEvent.currPos.y, startPos3D.z);
                ShowTouchRestriction(touchEvent.currPos);
            }
            else if (touchEvent.phase == TouchPhase.Ended) {
                DropCard(touchEvent);
            }
        }
    }

    /// <summary>
    /// A card released over a lane with enough energy is deployed at the snapped point, in the lane
    /// of that point. Any other release sends the card back to its place.
    /// </summary>
    void DropCard(TouchEvent touchEvent) {
        Vector2 snappedPos2D = touchRestrictionController.SnapPos2D(touchEvent.currPos);
        GameObject laneObject = FindLaneObject(touchEvent.hits);
        EnableAttackIndicators(false);

        if (laneObject != null && isTouchable && shipController.energy >= unitData.energyCost) {
            GameObject snappedLaneObject = FindLaneObject(Physics2D.RaycastAll(snappedPos2D, Vector2.zero));
            if (snappedLaneObject != null) {
                laneObject = snappedLaneObject;
            }
            Debug.Log("CardController.DropCard() deploying card: " + unitType + " at " + snappedPos2D + " shipID: " + shipController.shipID);
            shipController.InitiateDeployCard(this, snappedPos2D, laneObject);
        }
        else {
            CancelMove();
        }
    }

    GameObject FindLaneObject(RaycastHit2D[] hits) {
        if (hits == null) {
            return null;
        }
        for (int i = 0; i < hits.Length; i++) {
            if (hits[i].collider != null && hits[i].collider.gameObject.GetComponent<LaneController>() != null) {
                return hits[i].collider.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The touch restriction is made from the unit's prefab on the first drag, and then reused.
    /// </summary>
    void ShowTouchRestriction(Vector2 pos2D) {
        if (touchRestrictionObj == null) {
            touchRestrictionObj = Instantiate(AssetManagerController.assetManager.GetAssetGameObject(unitData.touchRestriction));
            touchRestrictionController = touchRestrictionObj.GetComponent<TouchRestrictionController>();
        }
        Vector2 snappedPos2D = touchRestrictionController.SnapPos2D(pos2D);
        touchRestrictionObj.transform.position = new Vector3(snappedPos2D.x, snappedPos2D.y, touchRestrictionObj.transform.position.z);
        EnableAttackIndicators(true);
    }

    public void CancelMove() {
        transform.position = startPos3D;
        EnableAttackIndicators(false);
        status = CardStatus.Available;
    }

    // The energy cost's object is switched as a whole, so its text goes with its renderer.
    public void EnableCardDisplay(bool _isEnabled) {
        cardRenderer.enabled = _isEnabled;
        unitSpriteRenderer.enabled = _isEnabled;
        energyCostText.gameObject.SetActive(_isEnabled);
    }

    /// <summary>
    /// The indicator is the unit's touch restriction, which shows where the unit will be placed.
    /// </summary>
    public void EnableAttackIndicators(bool _isEnabled) {
        if (touchRestrictionObj != null) {
            touchRestrictionObj.SetActive(_isEnabled);
        }
    }

    // A Cooldown card becomes Available again once its cooldown has passed. Paused time does not
    // count.
    void Update() {
        if (status == CardStatus.Cooldown && matchStateController != null && !matchStateController.isPaused) {
            cooldownTimer -= Time.deltaTime;
            if (cooldownTimer <= 0) {
                status = CardStatus.Available;
            }
        }
    }

    void OnDestroy() {
        if (inputManager != null) {
            inputManager.RemoveTouchHandler(this);
        }
        if (touchRestrictionObj != null) {
            Destroy(touchRestrictionObj);
        }
    }
}
