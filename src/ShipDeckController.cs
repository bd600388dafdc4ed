/*
 * Marks one lane's deck area of a ship and reports a boarding to the match state when an enemy
 * unit enters it.
 */
using UnityEngine;


public class ShipDeckController : MonoBehaviour {
    private TextMesh meshText;
    private MatchSceneController matchSceneController;

    public int laneID;

    public int shipID { get; protected set; }

    // Use this for initialization
    void Start () {
        meshText = this.gameObject.GetComponentInChildren<TextMesh>();
    }

    public void Initialize (ShipController _shipController, MatchSceneController _matchSceneController, int lane) {
        shipID = _shipController.shipID;
        matchSceneController = _matchSceneController;
        laneID = lane;
    }

    // Boarding a ship happens when an opponent unit enters the ShipDeck
    void OnTriggerEnter2D (Collider2D other) {
        UnitController targetUnitController = other.gameObject.GetComponent<UnitController>();
        if (IsOpponentUnit(targetUnitController)) {
            // The player ID comes from the entering unit's own ship, so BoardedShip receives the
            // boarding player.
            int playerID = matchSceneController.shipControllers[targetUnitController.shipID].playerID;
            matchSceneController.matchStateController.BoardedShip(playerID);
        }
    }

    // Check is targetUnitController may be attacked
    bool IsOpponentUnit (UnitController targetUnitController) {
        // True only for a unit from the other ship that is not an Object, Spell or Building; a
        // collider without a UnitController gives false.
        return (targetUnitController != null
            && targetUnitController.shipID != this.shipID
            && targetUnitController.unitData.category != UnitCategory.Object
            && targetUnitController.unitData.category != UnitCategory.Spell
            && !(targetUnitController.unitData.category == UnitCategory.Building));
    }

}
