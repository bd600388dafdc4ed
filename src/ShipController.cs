/*
 * Runs one side of a lane-based match: its energy, its deck and hand of cards, the units it owns,
 * and the door placeholders and deck triggers for each lane. Awake creates the lists. Start builds
 * the energy bar. Initialize, given the player's data, cards and controller, creates the per-lane
 * objects and the cards and sets the starting hand size. On the server, StartMatch picks the card
 * order and deploys a Door in every lane. A local drop goes through InitiateDeployCard, which
 * builds a DeployData and hands it to the player controller. Incoming UnitStateMsg entries are
 * queued in time order and applied by FixedUpdate once match time reaches them. Applying them
 * spawns units, consumes cards, reorders the hand or drives existing units, all sharing
 * cardSortOrder, numCardsInHand and energyVal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ShipController : MonoBehaviour {
    const float cardTopMargin = 0.0f;
    /// <summary>
    /// Horizontal gap between hand cards; it is also subtracted from the row height to lower the
    /// preview row below the hand.
    /// </summary>
    const float cardGutter = 0.2f;
    /// <summary>
    /// Added to the ship's own y to give the height of the hand row in UpdateCardControllers.
    /// </summary>
    const float cardYOffset = 0.15f;
    /// <summary>
    /// Z depth given to the deploy icon when ShowDeployIcon first creates it.
    /// </summary>
    const float deployIconZ = -20f;
    const float shownCardXOffset = -2f / 10f;
    const float shownCardYOffset = -3f;


    [SerializeField] private GameObject hpBarPrefab;
    [SerializeField] private GameObject cardPrefab;
    [SerializeField] private GameObject ShipDeckPrefab;
    [SerializeField] private GameObject guardMicePrefab;
    [SerializeField] private GameObject floodLightPrefab;
    [SerializeField] private GameObject doorLightPrefab;
    [SerializeField] private GameObject deployIconPrefab;
    [SerializeField] private GameObject doorPlaceholderPrefab; // is shown behind the Doors
    /// <summary>
    /// In the Incremental hand types, counts down by one per local deploy. Once it falls to the
    /// hand-plus-preview size, the hidden tail is reshuffled and it goes back to CARDS_PER_DECK.
    /// </summary>
    private int discardStartIdx;

    public int shipID = 0;
    public int playerID { get; protected set; }

    /// <summary>
    /// One entry per lane, indexed by lane ID. DeployUnit hides the entry for a lane when a Door is
    /// deployed there.
    /// </summary>
    private List<GameObject> doorPlaceholderObjs; // placeholders behind Doors to show that the lanes are empty

    // Energy
    private GameObject energyBarObj;
    private HPBarController energyBarController;

    private UnitController[] openDoorDefenseControllers;
    private int prevEnergy;
    /// <summary>
    /// How many leading entries of cardSortOrder form the playable hand; the next NEXT_CARDS_SHOWN
    /// entries are previews.
    /// </summary>
    private int numCardsInHand;
    private float handIncrementTimer;
    /// <summary>
    /// Pending state messages sorted by matchTime with the latest first, so FixedUpdate reads the
    /// earliest from the end.
    /// </summary>
    private List<UnitStateMsg> unitStateQueue;
    /// <summary>
    /// Energy regained per second; IncrementHand multiplies it in the Incremental hand types.
    /// </summary>
    private float energyPerSecond;
    /// <summary>
    /// Half of the frame delta, refreshed every FixedUpdate and used as timing tolerance by
    /// IsArrivedAtExecutionTime.
    /// </summary>
    private float halfDeltaTime;
    /// <summary>
    /// Created on first use by ShowDeployIcon and then reused.
    /// </summary>
    private GameObject deployIconObj;
    
    /// <summary>
    /// Filled in the order of the CardData passed to Initialize; the values in cardSortOrder are
    /// positions in this list.
    /// </summary>
    private List<CardController> cardControllers = new List<CardController>();
    /// <summary>
    /// Order of card indices: the first numCardsInHand form the hand, the next NEXT_CARDS_SHOWN are
    /// previewed, and the rest are hidden.
    /// </summary>
    public List<int> cardSortOrder { get; protected set; }
    private List<ShipDeckController> shipDeckControllers = new List<ShipDeckController>();
    private Dictionary <string, int> deployedUnitCounts = new Dictionary<string, int>(); // maintain a list of how many of each unit was used during the match
    private List<UnitController> unitControllers = new List<UnitController>();
    public LightController[] doorLightControllers { get; protected set; }
    public PlayerController playerController { get; protected set; }
    public PlayerData playerData { get; protected set; }
    private List <AlertRangeController> guardAlertRangeControllers = new List<AlertRangeController>();
     /// <summary>
     /// Reports each unit name with the number of times this ship deployed it, as counted in
     /// InitiateDeployCard.
     /// </summary>
     public void SaveDeploymentAnalytics() {
         foreach(KeyValuePair<string, int> entry in deployedUnitCounts) {            
            AnalyticsManager.instance.UseUnitInMatch(entry.Key, entry.Value);
         }
    }

    /// <summary>
    /// Linear search that returns the first unit with this id, or null if there is none. Unlike
    /// FindUnitOfID, it does not skip units whose GameObject is gone.
    /// </summary>
    public UnitController GetUnitController(int unitID) {
        for (int i = 0; i < unitControllers.Count; i++) {
            if (unitControllers[i].id == unitID) {
                return unitControllers[i];
            }
        }
        return null;
    }
    /// <summary>
    /// A null or destroyed component converts to false, so such an argument is not added.
    /// </summary>
    public void AddToUnitControllers (UnitController addition) {
        if (addition) {
            unitControllers.Add(addition);
        }
    }
    public void RemoveUnitController(UnitController unitController) {
        unitControllers.Remove (unitController);
    }

    /// <summary>
    /// Whole units of energy, floored, so an energyVal of 4.9 reads as 4.
    /// </summary>
    public int energy { get { return (int)Mathf.Floor(energyVal); } }
    public float energyVal { get; private set; }
    
    private MatchStateController _matchStateController;
    /// <summary>
    /// Looked up lazily and cached. Unity's overloaded null check triggers a new scene search if
    /// the cached object has been destroyed.
    /// </summary>
    private MatchStateController matchStateController {
        get {
            if (_matchStateController == null) {
                _matchStateController = FindObjectOfType<MatchStateController>();
            }
            return _matchStateController;
        }
    }

    public MatchSceneController matchSceneController { get; protected set; }
    private UIController uiController;

    /// <summary>
    /// The queue and placeholder list are created here so they exist before Initialize or OnDestroy
    /// use them.
    /// </summary>
    private void Awake() {
        unitStateQueue = new List<UnitStateMsg>();
        doorPlaceholderObjs = new List<GameObject>();
        playerController = null;
    }

	/// <summary>
	/// Creates the energy bar under the scene's Canvas with a fixed width, a label, a yellow fill
	/// and the initial energy. It also caches the UI and scene controllers.
	/// </summary>
	private void Start () {
        uiController = FindObjectOfType<UIController>();
        GameObject canvasObj = GameObject.Find("Canvas");

        // Instantiate energy bar
        energyBarObj = Instantiate(hpBarPrefab);
        energyBarObj.transform.SetParent(canvasObj.transform);
        energyBarController = energyBarObj.GetComponent<HPBarController>();
        energyBarController.isAdjustWidthWithMaxBarValue = false;
        energyBarController.isShowBarLabel = true;
        energyBarController.maxBarValue = GameConstants.ENERGY_MAX_AMOUNT;
        energyBarController.shipID = this.shipID;
        energyBarController.setBarColor(Color.yellow);
        energyVal = GameConstants.ENERGY_INITIAL_AMOUNT;
        energyBarController.barValue = energyVal;
        prevEnergy = energy;

        // Places the bar 2.2 units left of the ship's position and 0.65 units below it.
        energyBarController.transform.position = new Vector2(this.gameObject.transform.position.x - 2.2f,
                                                             this.gameObject.transform.position.y - .65f);

        // Initialize passes this reference to each ship deck, so the decks get whatever value this
        // field holds when Initialize runs.
        matchSceneController = Object.FindObjectOfType<MatchSceneController>();
    }

    private void OnGUI() {
    }
    /// <summary>
    /// Sets up the ship for a match. It creates a door placeholder and a ship deck in every lane
    /// and one card per CardData, resets energy, and chooses the starting hand size from HAND_TYPE.
    /// </summary>
    public void Initialize (PlayerData _playerData, CardData[] _cardData, PlayerController _playerController) {
        playerData = _playerData;
        CardData[] cardData = _cardData;
        playerController = _playerController;
        playerID = _playerController.id;

        // Instantiate doorPlaceholders - show where to look if you can't see the Door because it's destroyed
        int direction = ( shipID == 0 ? -1 : 1 );
        float playerRotation = (shipID == 1 ? 180f : 0);
        for (int i = 0; i < GameConstants.LANE_Y_OFFSETS.Length; i++) {
            float placeholderX = direction * GameConstants.DOOR_X_OFFSET;
            GameObject placeholderObj 		= Instantiate (doorPlaceholderPrefab);
                placeholderObj.transform.Rotate (new Vector3(0, playerRotation, 0));
				placeholderObj.transform.position = new Vector3(placeholderX, GameConstants.LANE_Y_OFFSETS[i], -1f);
            doorPlaceholderObjs.Add (placeholderObj);
        }

        // Create cards
        for (int i=0; i < cardData.Length; i++) {
            GameObject cardObj = Instantiate(cardPrefab);
            CardController cardController = cardObj.GetComponent<CardController>();
            cardController.Initialize(this, cardData[i]);
            cardControllers.Add(cardController);
        }

        // Create shipDecks
        shipDeckControllers = new List<ShipDeckController>();
        for (int lane = 0; lane < GameConstants.LANE_Y_OFFSETS.Length; lane++) {
            GameObject shipDeckObj = Instantiate(ShipDeckPrefab);
                direction = (shipID == 0 ? -1 : 1);
                // The deck is centred half its width beyond 5.84 units from the middle, so its
                // inner edge is always 5.84 units out. For example, a width of 2 gives 5.54 + 1 +
                // 0.3 = 6.84, and ship 0 gets x = -6.84.
                float offsetX = direction * (5.54f + 0.5f * shipDeckObj.GetComponent<Renderer>().bounds.size.x + .3f);
            shipDeckObj.transform.position = new Vector3(offsetX, GameConstants.LANE_Y_OFFSETS[lane], 0.0f);
            ShipDeckController shipDeckController = shipDeckObj.GetComponent<ShipDeckController>();
            shipDeckController.Initialize(this, matchSceneController, lane);
            shipDeckControllers.Add(shipDeckController);
        }

        // Energy is reset here as well as in Start; the null check covers a call made before Start
        // has created the bar.
        energyVal = GameConstants.ENERGY_INITIAL_AMOUNT;
        prevEnergy = energy;

        if (energyBarController != null) {
            energyBarController.barValue = energyVal;
        }

        energyPerSecond = GameConstants.ENERGY_PER_SECOND; // 1 energy every 3 seconds

        // RandomHand and Cooldown start with a full hand. The four Incremental types start smaller
        // and begin the discard counter at the deck size. Any other type only logs, leaving
        // numCardsInHand at 0.
        if (GameConstants.HAND_TYPE == HandType.RandomHand) {
            numCardsInHand = GameConstants.CARDS_PER_HAND;
        }
        else if (GameConstants.HAND_TYPE == HandType.Cooldown) {
            numCardsInHand = GameConstants.CARDS_PER_HAND;
        }
        else if 
        (
        	 GameConstants.HAND_TYPE == HandType.Incremental ||
        	 GameConstants.HAND_TYPE == HandType.IncrementalEnergy ||
        	 GameConstants.HAND_TYPE == HandType.IncrementalEnergyCard ||
        	 GameConstants.HAND_TYPE == HandType.IncrementalEnergyMax
        )
        {
            numCardsInHand = GameConstants.CARDS_IN_INITIAL_HAND;
            discardStartIdx = GameConstants.CARDS_PER_DECK;
        }
        else {
            Debug.LogWarning("Invalide HAND_TYPE: " + GameConstants.HAND_TYPE);
        }
    }

    /// <summary>
    /// Only the server acts here. It builds the order 0..CARDS_PER_DECK-1 and shuffles it unless
    /// the hand is Cooldown. It then sends the order through the match state controller, lays out
    /// the cards, and deploys a Door in each lane.
    /// </summary>
    public void StartMatch() {
        if (matchStateController.isServer) {
            // Decide card order and hands
            cardSortOrder = new List<int>();
            // UpdateCardControllers indexes cardControllers with these values, so Initialize must
            // have created at least CARDS_PER_DECK cards.
            for (int i=0; i<GameConstants.CARDS_PER_DECK; i++) {
                cardSortOrder.Add(i);
            }

            if (GameConstants.HAND_TYPE != HandType.Cooldown) {
                ShuffleCardOrder(0, GameConstants.CARDS_PER_DECK, cardSortOrder);
            }

            matchStateController.UpdateCardSortOrder (this, cardSortOrder.ToArray(), 0f);
            UpdateCardControllers();

            // DEPLOY DOORS before the match starts
            int direction = ( shipID == 0 ? -1 : 1 );
            for (int lane = 0; lane < GameConstants.LANE_Y_OFFSETS.Length; lane++) {
                    float x = direction * GameConstants.DOOR_X_OFFSET;
                matchStateController.DeployUnit (UnitType.Door, this, x, lane, null, 0f);
            }
        }
    }

    /// <summary>
    /// Clears the field for overtime. Non-Boss units are destroyed, and any card still being moved
    /// or deployed has its move cancelled.
    /// </summary>
    public void ResetForOvertime() {
        // remove any non-Boss units
        for(int i = unitControllers.Count - 1; i >= 0; i--) {
            // Entries whose GameObject is already gone are left in the list.
            if (unitControllers[i].unitData.category != UnitCategory.Boss
                && unitControllers[i].gameObject != null) {
                Destroy(unitControllers[i].gameObject);
                unitControllers.RemoveAt(i);
            }
        }

        // Eliminate "Moved" and "Deploying" card since no deployments can happen in Overtime.
        // Return them to inventory. Everything else resets.
        for (int i = 0; i < cardControllers.Count; i++) {
            if (cardControllers[i].status == CardStatus.Moved || cardControllers[i].status == CardStatus.Deploying) { 
                Debug.Log ("ShipController.ResetForOvertime() cancelling move on card: " + cardControllers[i].unitType + " of status: " + cardControllers[i].status + " shipID: " + this.shipID);
                cardControllers[i].CancelMove();
            }
        }
    }

    /// <summary>
    /// With no player controller, InitiateDeployCard cancels every later drop.
    /// </summary>
    public void RemovePlayer() {
        playerController = null;
    }

    /// <summary>
    /// Destroys everything this ship created (energy bar, cards, units, placeholders, decks and
    /// alert ranges) and drops its lists.
    /// </summary>
    private void OnDestroy() {
        RemovePlayer();

        // Remove unit state changes
        if (cardSortOrder != null) cardSortOrder.Clear();
        cardSortOrder = null;
        unitStateQueue.Clear();
        unitStateQueue = null;

        // Destroy energy bar
        if (energyBarController != null && energyBarController.gameObject != null) {
            Destroy (energyBarController.gameObject);
        }

        for (int i=cardControllers.Count-1; i >= 0; i--) {
            if (cardControllers[i] != null && cardControllers[i].gameObject != null) {
                Destroy(cardControllers[i].gameObject);
            }
        }
        cardControllers.Clear();
        cardControllers = null;

        for (int i=unitControllers.Count-1; i >= 0; i--) {
            if (unitControllers[i] != null && unitControllers[i].gameObject != null) {
                Destroy(unitControllers[i].gameObject);            
            }
        }
        unitControllers.Clear();
        unitControllers = null;

        // Destroy placeholders and room lights
        for (int i = doorPlaceholderObjs.Count - 1; i >= 0; i--) {
            Destroy (doorPlaceholderObjs[i]);
        }
        doorPlaceholderObjs.Clear();
        doorPlaceholderObjs = null;

        for (int i = shipDeckControllers.Count - 1; i >= 0; i--) {
            if (shipDeckControllers[i] != null && shipDeckControllers[i].gameObject != null) {
                Destroy(shipDeckControllers[i].gameObject);
            }
        }
        shipDeckControllers.Clear();
        shipDeckControllers = null;

        for (int i = guardAlertRangeControllers.Count-1; i >= 0; i--) {
            if (guardAlertRangeControllers[i] != null && guardAlertRangeControllers[i].gameObject != null) {
                Destroy (guardAlertRangeControllers[i].gameObject);
            }
        }
        guardAlertRangeControllers.Clear();
        guardAlertRangeControllers = null;
    }

    
    /// <summary>
    /// Each physics tick adds deltaTime times the regen rate, multiplied further in Overtime, and
    /// caps energy at the bar's maximum. For example, a rate of 0.5 and a tick of 0.02 s add 0.01
    /// energy. Energy does not change while paused or outside Regulation and Overtime.
    /// </summary>
    private void FixedUpdate() {
        halfDeltaTime = Time.deltaTime * 0.5f;
        
        // Update energy display
        if (matchStateController != null && !matchStateController.isPaused) {
            if (matchStateController.status == MatchStatus.Regulation
                || matchStateController.status == MatchStatus.Overtime) {
                if (matchStateController.status == MatchStatus.Overtime) {
                    energyVal = Mathf.Min(energyBarController.maxBarValue, energyVal + (Time.deltaTime * energyPerSecond * GameConstants.ENERGY_OVERTIME_MULTIPLE));
                }
                else {
                    energyVal = Mathf.Min(energyBarController.maxBarValue, energyVal + (Time.deltaTime * energyPerSecond));
                }
                energyBarController.barValue = energyVal;
            }
        }
        
        // Process first element in sortedOrder if arrived at execution time
        if (unitStateQueue.Count > 0) {
            for (int i = unitStateQueue.Count - 1; i >= 0; i--) {
                if (IsArrivedAtExecutionTime(i)) {
                    UnitStateMsg unitStateMsg = unitStateQueue[i];
                    unitStateQueue.RemoveAt(i);
                    ProcessUnitStateChange(unitStateMsg);
                }
            }
        }
    }

    /// <summary>
    /// A message is due when its time is at most matchTime plus half a tick. For example, with
    /// matchTime 10.00 and a 0.02 s tick, anything stamped 10.01 or earlier runs now.
    /// </summary>
    private bool IsArrivedAtExecutionTime(int queueIndex) {
        // matchStateController.matchTime has advanced at least halfDeltaTime since updating unitState,
        // so "curTime" is estimated as matchStateController.matchTime + halfDeltaTime
        return (unitStateQueue[queueIndex].matchTime <= matchStateController.matchTime + halfDeltaTime);
    }

    /// <summary>
    /// Only the four Incremental types respond; they always raise the regen rate. Incremental and
    /// IncrementalEnergyCard also add a hand slot. Incremental and IncrementalEnergyMax also raise
    /// the energy cap.
    /// </summary>
    public void IncrementHand() {
        if 
        (
        	 GameConstants.HAND_TYPE == HandType.Incremental ||
        	 GameConstants.HAND_TYPE == HandType.IncrementalEnergy ||
        	 GameConstants.HAND_TYPE == HandType.IncrementalEnergyCard ||
        	 GameConstants.HAND_TYPE == HandType.IncrementalEnergyMax
        ) {
            energyPerSecond *= GameConstants.ENERGY_INCREMENT_MULTIPLE;
            if (GameConstants.HAND_TYPE == HandType.Incremental || GameConstants.HAND_TYPE == HandType.IncrementalEnergyCard) {
                numCardsInHand++;
                // Relaying out with one more slot reads one more entry of cardSortOrder, so hand
                // plus previews must stay within the deck.
                UpdateCardControllers();
            }
            if (GameConstants.HAND_TYPE == HandType.Incremental || GameConstants.HAND_TYPE == HandType.IncrementalEnergyMax) {
                energyBarController.maxBarValue = energyBarController.maxBarValue + GameConstants.ENERGY_MAX_INCREMENT;
                var rectTransform = energyBarObj.GetComponent<RectTransform>();
                // The bar widens in proportion to the new maximum. If the base cap were 10 and it
                // rose to 12, the x scale would become 1.2.
                rectTransform.localScale = new Vector3(energyBarController.maxBarValue / GameConstants.ENERGY_MAX_AMOUNT, 1f, 1f);
            }
        }
        else {
            return;
        }
	}

    /// <summary>
    /// Swaps each slot in [startIdx, startIdx + numCards) with a random slot at or after it in the
    /// same range. Indices outside the range are not touched.
    /// </summary>
    private void ShuffleCardOrder(int startIdx, int numCards, List<int> _cardSortOrder) {
        // Shuffle the card order
        int endIdx = startIdx + numCards - 1;

        for (int i = startIdx; i <= endIdx; i++) {
            int cardIdx = _cardSortOrder[i];

            // Random.Range with int arguments excludes the upper bound, so the pick lies in [i,
            // endIdx]. For example, with startIdx 5 and numCards 3, the first slot draws from
            // 5..7.
            int randIdx = Random.Range(i, endIdx+1);
            _cardSortOrder[i] 	 = _cardSortOrder[randIdx];
            _cardSortOrder[randIdx] = cardIdx;
        }
    }

    /// <summary>
    /// Lays the cards out in three bands taken from cardSortOrder: the hand row at full scale, the
    /// smaller preview row, and the rest marked NotAvailable.
    /// </summary>
    private void UpdateCardControllers() {
        // Update card display scale and position
        float cardAreaWidth = 9f;
        // With the 9-unit area, the row starts at -(4.5 + 1.4) = -5.9. With a card 1 unit wide,
        // slot i sits at -5.9 + (i + 0.5) * 1.2, so slot 0 is at -5.3.
        float cardStartX = -(cardAreaWidth*0.5f + 1.4f);
        float cardY = cardYOffset + this.transform.position.y;

        for (int i=0; i < numCardsInHand; i++) {
            CardController cardController = cardControllers[cardSortOrder[i]];
            cardController.transform.localScale = new Vector3(1f, 1f, 1f);
            float x = cardStartX + (i + 0.5f) * (cardController.bounds.size.x + cardGutter);

            // If the card is currently being moved, do not move it's position.
            // It is still in the previous position until we can confirm the move with the server.
            if (cardController.status == CardStatus.Moved) {
                // A moved card only has its home position updated, so it goes to the new slot if
                // the move is cancelled.
                cardController.startPos3D = new Vector3(x, cardY, -10f);
                continue;
            }
            // Same as above, do not move the position because it isn't time to refresh it yet.
            if (cardController.status == CardStatus.Deploying) {
                continue;
            }
            
            // If the card is cooling down, do not reset until cooldown is complete
            if (cardController.status == CardStatus.Cooldown) {
                cardController.transform.position = new Vector3(x, cardY, -10f);
                continue;
            }
            
            // Reset the positions of the cards
            cardController.status = CardStatus.Available;
            cardController.transform.position = new Vector3(x, cardY, -10f);
            cardController.EnableCardDisplay(true);
        }
        
        float cardShownY = cardYOffset + this.transform.position.y - cardGutter;
        for (int i=numCardsInHand; i < numCardsInHand + GameConstants.NEXT_CARDS_SHOWN; i++) {
            CardController cardController = cardControllers[cardSortOrder[i]];
            cardController.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            
            // Preview slots keep counting from the hand index i, so they continue to the right of
            // the last hand slot.
            float shownX = cardStartX + (i + 0.5f) * (cardController.bounds.size.x + 0.3f);
            cardController.transform.position = new Vector3(shownX,
                                                            cardShownY,
                                                            -5f);
            cardController.status = CardStatus.Shown;
            cardController.EnableCardDisplay(true);
        }

        for(int i=numCardsInHand + GameConstants.NEXT_CARDS_SHOWN; i < GameConstants.CARDS_PER_DECK; i++ ) {
            CardController cardController = cardControllers[cardSortOrder[i]];
            cardController.status = CardStatus.NotAvailable;
        }
    }

    /// <summary>
    /// Handles a card dropped at pos2D by the local player. It counts the unit for analytics and,
    /// in async play, pays the energy at once. It then picks the lane nearest the drop, works out
    /// the card order after the play, and sends everything to the player controller.
    /// </summary>
    public void InitiateDeployCard (CardController cardController, Vector2 pos2D, UnityEngine.GameObject laneObject) {
        if (playerController == null) {
            cardController.CancelMove();
            return;
        }

        // Save deployment analytics
        string unitName = DataLoader.LoadUnitData(cardController.unitType).name;
        if (deployedUnitCounts.ContainsKey(unitName)) {
            deployedUnitCounts[unitName]++;
        } else {
            deployedUnitCounts[unitName] = 1;
        }

        // Deduct unit's cost from energy in Async
        if (GameConstants.IS_ASYNC_PLAY) {
            // In async play the cost is paid here; otherwise DeployCard pays it when the server's
            // message comes back.
            energyVal -= cardController.unitData.energyCost;
            if (energyVal < 0) {
                Debug.LogWarning ("ShipController (" + shipID + ") has energy < 0!");
                energyVal = 0;
            }
            prevEnergy = energy;
            energyBarController.barValue = energyVal;
        }

        // The lane is whichever lane centre is closest in Y to the drop point. minDistY starts at
        // -1, which marks that no lane has been checked yet.
        int closestLane = 0;
        // For example, with lanes at y 2, 0 and -2 and a drop at 0.7, the distances are 1.3, 0.7
        // and 2.7, so lane 1 is chosen. On a tie, the strict < keeps the earlier lane.
        float minDistY = -1;
        for (int i = 0; i < GameConstants.LANE_Y_OFFSETS.Length; i++) {
            float distY = Mathf.Abs(GameConstants.LANE_Y_OFFSETS[i] - pos2D.y);

            if (minDistY < 0 || distY < minDistY) {
                minDistY = distY;
                closestLane = i;
            }
        }

        DeployData deployData = new DeployData();
        deployData.cardID 			= cardController.cardData.id;
        deployData.unitType 		= cardController.unitType;
        deployData.shipID 			= shipID;
        deployData.playerID 		= playerID;
        deployData.origMatchTime 	= matchStateController.matchTime;
        deployData.laneID 			= closestLane;
        deployData.newCardSortOrder = null;
        
        deployData.pos2D = pos2D;

        if (GameConstants.HAND_TYPE != HandType.Cooldown) {
            // Reposition the card order in the hand
            List<int> tempCardSortOrder = new List<int>();
            for (int i = 0; i < cardSortOrder.Count; i++) {
                tempCardSortOrder.Add(cardSortOrder[i]);
            }
            // The entries are compared against cardData.id, so the played card is found only where
            // its id equals its position in cardControllers. With a hand of 4, 1 preview and order
            // [a,b,c,d,e,f,g,h], playing b gives [a,e,c,d,f,g,h,b]. The preview fills the vacated
            // slot, the hidden cards shift left, and the played card goes last.
            for (int i = 0; i < tempCardSortOrder.Count-1; i++) {
                if (tempCardSortOrder[i] == deployData.cardID) {
                    tempCardSortOrder[i] = tempCardSortOrder[numCardsInHand + GameConstants.NEXT_CARDS_SHOWN - 1];
                }
                else if (i >= (numCardsInHand + GameConstants.NEXT_CARDS_SHOWN - 1)) {
                    tempCardSortOrder[i] = tempCardSortOrder[i+1];
                }
            }

            tempCardSortOrder[tempCardSortOrder.Count-1] = deployData.cardID;
            if (GameConstants.HAND_TYPE == HandType.RandomHand) {
                // In a RandomHand hand, only the cards behind the hand and preview are reshuffled. The
                // visible cards keep their places.
                int shuffleStartIdx = numCardsInHand + GameConstants.NEXT_CARDS_SHOWN;
                // The shuffle covers only the hidden tail, which now includes the card just
                // played.
                ShuffleCardOrder(shuffleStartIdx, (GameConstants.CARDS_PER_DECK-shuffleStartIdx), tempCardSortOrder);
                deployData.newCardSortOrder = tempCardSortOrder.ToArray();
            }
            else {
                // Played cards collect at the end, and this counter marks where that pile starts.
                // With a deck of 8 and 5 cards visible, it goes 8→7 and 7→6 without a shuffle,
                // then 6→5 triggers a reshuffle and a reset to 8, so the tail is reshuffled every
                // third play.
                discardStartIdx--;
                
                if ((discardStartIdx) > (numCardsInHand + GameConstants.NEXT_CARDS_SHOWN)) {
                    deployData.newCardSortOrder = tempCardSortOrder.ToArray();
                }
                else {
                    // Shuffle and reset Discard pile
                    int shuffleStartIdx = numCardsInHand + GameConstants.NEXT_CARDS_SHOWN;
                    ShuffleCardOrder(shuffleStartIdx, (GameConstants.CARDS_PER_DECK-shuffleStartIdx), tempCardSortOrder);
                    deployData.newCardSortOrder = tempCardSortOrder.ToArray();
                    discardStartIdx = GameConstants.CARDS_PER_DECK;
                }
            }

        }

        // Deploying cards are left where they are by UpdateCardControllers until the confirming
        // message arrives.
        cardController.status = CardStatus.Deploying;
        playerController.DeployCard(deployData);
    }

    /// <summary>
    /// Returns the first unit with this id whose GameObject still exists, or null.
    /// </summary>
    private UnitController FindUnitOfID(int unitID) {
        UnitController unitController = null;
        for (int i = 0; i < unitControllers.Count; i++) {
            if (unitControllers[i].id == unitID && unitControllers[i].gameObject != null) {
                unitController = unitControllers[i];
                break;
            }
        }
        return unitController;
    }

    /// <summary>
    /// Messages for another player are ignored. The rest are inserted before the first entry whose
    /// time is not later. For example, a new 3 into [5,3,1] gives [5,3(new),3,1], so equal times
    /// are still applied in arrival order.
    /// </summary>
    public void AddToUnitStateQueue(UnitStateMsg unitStateMsg) {
        if (unitStateMsg.playerID != playerID) {
            return;
        }
        
        Debug.Log("AddToUnitStateQueue: " + unitStateMsg.type + " (" + shipID + ":" + unitStateMsg.unitID + ") @ " + unitStateMsg.matchTime.ToString("N3") + " currentMatchTime: " + matchStateController.matchTime.ToString("N3"));
        
        // Sort unitStateQueue by matchTime, latest first. A message earlier than every entry is
        // appended at the end.
        int addIdx = unitStateQueue.Count;
        for (int i=0; i < unitStateQueue.Count; i++) {
            if (unitStateMsg.matchTime >= unitStateQueue[i].matchTime) {
                addIdx = i;
                break;
            }
        }
            unitStateQueue.Insert(addIdx, unitStateMsg);
            
        // A late message is still queued and is applied on the next FixedUpdate. The lag is also
        // shown to the player.
        if (unitStateMsg.matchTime < matchStateController.matchTime) {
            Debug.LogWarning ("ShipController.AddToUnitStateQueue() health data arrived too late. matchTime: " + matchStateController.matchTime + " data.matchTime: " + unitStateMsg.matchTime + " shipID: " + shipID + " playerID: " + playerID);
            uiController.ShowBadNetworkInfo (matchStateController.matchTime - unitStateMsg.matchTime);
        }
    }
    
    /// <summary>
    /// Applies one queued message. Deploy types spawn the unit, consume the card, or both.
    /// UpdateCardSortOrder relays out the hand. Every other type is forwarded to the live unit with
    /// the message's unitID.
    /// </summary>
    public void ProcessUnitStateChange(UnitStateMsg unitStateMsg) {
        Debug.Log ("ProcessUnitStateChange: " + unitStateMsg.type + " (" + shipID + ":" + unitStateMsg.unitID + ") @ " + unitStateMsg.matchTime.ToString("N3")  + " currentMatchTime: " + matchStateController.matchTime.ToString("N3"));
        
        if (unitStateMsg.type == UnitStateMsg.MsgType.DeployCardUnit) {
            DeployUnit (unitStateMsg.unitID, unitStateMsg.unitType, unitStateMsg.shipID, unitStateMsg.x, unitStateMsg.laneID, unitStateMsg.randomInts );
            DeployCard(unitStateMsg.cardID, unitStateMsg.newCardSortOrder);
        }
        else if (unitStateMsg.type == UnitStateMsg.MsgType.DeployCard) {
            DeployCard(unitStateMsg.cardID, unitStateMsg.newCardSortOrder);
        }
        else if (unitStateMsg.type == UnitStateMsg.MsgType.UpdateCardSortOrder) {
            UpdateCardSortOrder(unitStateMsg.newCardSortOrder);
        }
        else if (unitStateMsg.type == UnitStateMsg.MsgType.DeployUnit) {
            UnitController unitController = DeployUnit (unitStateMsg.unitID, unitStateMsg.unitType, unitStateMsg.shipID, unitStateMsg.x, unitStateMsg.laneID, unitStateMsg.randomInts );

            // Add unit to parent if there is one
            if (unitStateMsg.parentUnitID > 0) {
                UnitController parentUnit = FindUnitOfID(unitStateMsg.parentUnitID);
                if (parentUnit != null) {
                    parentUnit.AddChildUnit(unitController);
                }
            }
        }
        else
        {
            // The command goes to every live unit with this id. Messages for ids not present are
            // dropped.
            for (int i=0; i < unitControllers.Count; i++) {
                if (unitControllers[i].id == unitStateMsg.unitID && unitControllers[i].gameObject != null) {
                    UnitController unitController = unitControllers[i];
                    
                    Debug.Log ("ProcessUnitStateChange() " + unitController.idString + " type: " + unitStateMsg.type);
                    
                    if (unitStateMsg.type == UnitStateMsg.MsgType.Location) {
                        // A Location carrying health of zero or less is treated as a death instead of
                        // a move.
                        if (unitStateMsg.health <= 0) {
                            unitController.Killed (false);
                        }
                        else {
                            unitController.MoveToPosition (unitStateMsg.laneID, unitStateMsg.x, unitStateMsg.shipID, unitStateMsg.isFacingBase);
                            unitController.UpdateHealth (unitStateMsg.health);
                        }
                    }
                    else if (unitStateMsg.type == UnitStateMsg.MsgType.SelfDestruct) {
                        unitController.Killed (true);
                    }
                    else if (unitStateMsg.type == UnitStateMsg.MsgType.Attack) {
                        unitController.MoveToPosition(unitStateMsg.laneID, unitStateMsg.x, unitStateMsg.shipID, unitStateMsg.isFacingBase);
                        unitController.ChangeTargetListTo (unitStateMsg.targetIDs);
                        unitController.ChangeTargetTo (unitStateMsg.targetID);
                        unitController.PerformAttack (false);
                    }
                    else if (unitStateMsg.type == UnitStateMsg.MsgType.BackStab) {
                        unitController.MoveToPosition(unitStateMsg.laneID, unitStateMsg.x, unitStateMsg.shipID, unitStateMsg.isFacingBase);
                        unitController.ChangeTargetListTo (unitStateMsg.targetIDs);
                        unitController.ChangeTargetTo (unitStateMsg.targetID);
                        unitController.PerformAttack (true);
                    }
                    else if (unitStateMsg.type == UnitStateMsg.MsgType.InitiateAttack) {
                        unitController.ChangeTargetListTo (unitStateMsg.targetIDs);
                        unitController.ChangeTargetTo (unitStateMsg.targetID);
                        unitController.ChangeIntoAttackStatus (false);
                    }
                    else if (unitStateMsg.type == UnitStateMsg.MsgType.InitiateBackStab) {
                        unitController.ChangeTargetListTo (unitStateMsg.targetIDs);
                        unitController.ChangeTargetTo (unitStateMsg.targetID);
                        unitController.ChangeIntoAttackStatus (true);
                    }
                    else if (unitStateMsg.type == UnitStateMsg.MsgType.MoveUnit) {
                        unitController.MoveToPosition(unitStateMsg.laneID, unitStateMsg.x, unitStateMsg.shipID, unitStateMsg.isFacingBase);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the server's confirmation that a card was played. The card is found by its data id,
    /// and the energy is paid here when play is not async. The deploy icon is shown, the card is
    /// marked Cooldown or NotAvailable, and the new order is applied.
    /// </summary>
    private void DeployCard (int cardID, int[] newCardSortOrder) {
        // find the card in the deck
        CardController cardController = null;
        bool found = false;
        for (int i = 0; i < cardControllers.Count; i++) {
            if (cardControllers[i].cardData.id == cardID) {
                cardController = cardControllers[i];
                found = true;
                break;
            }
        }
        // An unknown id is logged and nothing else changes, including energy.
        if (!found || cardController == null) {
            Debug.LogError("Card not found in deck: " + cardID);
            return;
        }
        cardController.EnableAttackIndicators(false);
        
        // Update energy label
        if (!GameConstants.IS_ASYNC_PLAY) {
            energyVal -= cardController.unitData.energyCost;
            if (energyVal < 0) {
                Debug.LogWarning ("ShipController (" + shipID + ") has energy < 0!");
                energyVal = 0;
            }
            prevEnergy = energy;
            energyBarController.barValue = energyVal;
        }

        cardController.EnableCardDisplay(true);
        ShowDeployIcon();
        
        if (GameConstants.HAND_TYPE == HandType.Cooldown) {
            cardController.status = CardStatus.Cooldown;
        } else {
            cardController.status = CardStatus.NotAvailable;
        }

        // The relayout that follows can set a NotAvailable card that is still in the hand band
        // back to Available.
        UpdateCardSortOrder(newCardSortOrder);
    }
    /// <summary>
    /// Spawns the unit's prefab by its type name and registers it. It sets the spawn point and
    /// destination, mirroring them when the order came from the other ship, and initializes the
    /// unit.
    /// </summary>
    private UnitController DeployUnit (int unitID, UnitType unitType, int origShipID, float origDestX, int laneID, int[] randomInts) {
        GameObject templateGameObject = AssetManagerController.assetManager.GetAssetGameObject(unitType.ToString());
        GameObject unitGameObject = Instantiate(templateGameObject);
        UnitController unitController = unitGameObject.GetComponent<UnitController>();
        unitControllers.Add(unitController);
        
        // Compute spawn position
        float x; // This shipController's unit is always deployed from this shipController's base
        float y = matchSceneController.laneControllers[laneID].transform.position.y;
        float destX = 0;
        
        if (unitController.unitData.isDeployer) {
            // deployer units deploy at the boundary between 2 ships.
            int shipDirection = (shipID == 0 ? -1 : 1);      // Player 0 is on left
                x = shipDirection * 4.709f;
                
            // Deployers spawn at ±4.709 on this ship's side. An order placed on the other ship at
            // destination x 3 becomes x -3 here.
            if (origShipID != shipID) {
                // if unit was ordered to deploy on an opponents ship, its destination is the same on the mirrored side of this players ship
                destX = -origDestX;
            } else {
                // if unit was ordered to deploy on this players ship, its destination is the same.
                destX = origDestX;
            }
        } 
        else {
            // Non-deployer unit's deploy on the appropriate base
            if (origShipID != shipID) {
                // if unit was ordered to deploy on an opponents ship, it is deployed on this ship's base, and its destination is the same on the mirrored side of this players ship
                x = -origDestX;
            } else {
                x = origDestX;
            }
            // Non-deployers spawn at their destination, so they do not travel from a fixed point.
            destX = x;
        }
        Vector2 pos = new Vector2(x, y);

        unitController.Initialize(this, unitID, shipID, laneID, randomInts, pos, destX);

        // Remove doorPlaceholder if the deployed unit is a Door
        if (unitType == UnitType.Door) {
            // Placeholders exist one per lane from Initialize, so laneID must lie within the lane
            // count.
            doorPlaceholderObjs[laneID].SetActive (false);
        }

        return unitController;
    }

    /// <summary>
    /// Copies the array into a new list and relays out the cards. The array is read only when the
    /// order is replaced, so once a Cooldown hand has an order, the argument is never touched.
    /// </summary>
    private void UpdateCardSortOrder(int[] newCardSortOrder) {
        // A Cooldown hand keeps the first order it is given, the server's at the match start.
        if (GameConstants.HAND_TYPE != HandType.Cooldown || cardSortOrder == null) {
            List<int> tempCardSortOrder = new List<int>();
            for (int i = 0; i < newCardSortOrder.Length; i++) {
                tempCardSortOrder.Add(newCardSortOrder[i]);
            }
            
            this.cardSortOrder = tempCardSortOrder;
        }
        
        UpdateCardControllers();
    }

    /// <summary>
    /// Shows the icon at x ±3.5 on this ship's side and y 3.25, and starts a timer to hide it one
    /// second later.
    /// </summary>
    private void ShowDeployIcon() {
        // Create the first time it's called
        if (!deployIconObj) {
            deployIconObj = Instantiate(deployIconPrefab);
            
            float x = (this.shipID == 0 ? -1f : 1f) * 3.5f;
            float y = 3.25f;
            
            deployIconObj.transform.position = new Vector3(x, y, deployIconZ);
            deployIconObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }

        deployIconObj.SetActive(true);
        StartCoroutine(HideDeployIconWithDelay());
    }

    IEnumerator HideDeployIconWithDelay() {
        yield return new WaitForSeconds(1f);
        if (deployIconObj != null) {
            deployIconObj.SetActive(false);
        }
    }

    /// <summary>
    /// Server only: deploys GuardMice at x ±5.263 on this ship's side of the given lane.
    /// </summary>
    public void ActivateOpenDoorDefense(int laneID) {
        if (matchStateController.isServer) {
            int direction = ( shipID == 0 ? -1 : 1 );
            float x = direction * 5.263f;
            matchStateController.DeployUnit (UnitType.GuardMice, this, x , laneID, null, 0f);
        }
    }
}
