using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PlayerDataLoader {
    
    // Hardcoded player jsons
    public static PlayerData LoadPlayerData(string playerUUID) {
        PlayerData playerData = CreateHardCodedPlayerData (playerUUID);
        return playerData;
    }

    /// <summary>
    /// Sets up the player data to start, they are still hard-coded here, won't be in u ltimate build
    /// </summary>
    /// <returns>The hard coded player data.</returns>
    /// <param name="playerUUID">Player UUI.</param>
    private static PlayerData CreateHardCodedPlayerData(string playerUUID) {
        PlayerData playerData = new PlayerData();
        UnitType[] ownedUnits, cardList;

        // Determine which card list depending upon player
        switch (playerUUID) {
        case "player0":
            playerData.uuid = "player0";
            playerData.playerName = "Player 0";
            ownedUnits = new UnitType[0];
            cardList = new UnitType[] {
                UnitType.Lemmings,
                UnitType.LemmingSwarm, 
                UnitType.SniperMice, 
                UnitType.Bomber,
                UnitType.MoleUnderground,
                UnitType.Kittens,
                UnitType.Magnet,
                UnitType.Engineer,
                UnitType.Artillery
            };
            break;

        case "player1":
            playerData.uuid = "player1";
            playerData.playerName = "Player 1";
            ownedUnits = new UnitType[0];
            cardList = new UnitType[] {
                UnitType.SpyCat,
                UnitType.Berserker,
                UnitType.FireBomb,
                UnitType.HeavyFog,
                UnitType.SpotFog,
                UnitType.Freeze,
                UnitType.Flare,
                UnitType.Radar
            };
            break;

        default:
                Debug.LogError("PlayerDataLoader.LoadPlayerData() can't load playr: " + playerUUID + " the hardcoded player datas don't support this id");
                ownedUnits = new UnitType[0];
                cardList = new UnitType[0];
                break;
        }

        //CARD HANDLING
        //SETS UP THE SHIP
        ShipData shipData = new ShipData();
        shipData.shipName = "Basic Ship " + playerUUID;
        //Logic to make sure there are enough cards

        if (cardList.Length < GameConstants.CARDS_PER_DECK) {
            UnitType[] resized = new UnitType[GameConstants.CARDS_PER_DECK];
            for (int i = 0; i < resized.Length; i++) {
                if (i < cardList.Length) {
                    resized[i] = cardList[i];
                } else {
                    resized[i] = cardList[0];
                }
            }
            cardList = resized;
        }
       

        shipData = AddCardsToShip(cardList, shipData);

        // The sum covers the whole list but is divided by CARDS_PER_DECK, so it is the deck
        // average only when the two lengths match.
        float sum = cardList.Sum(cardData => DataLoader.LoadUnitData(cardData).energyCost);
        Debug.Log("Deck Average Cost: " + sum / GameConstants.CARDS_PER_DECK);
        
        

        //Pushes the current set of cards to the player
        playerData.shipDatas = new ShipData[1];//Adds 1 ship to the cardData
        playerData.shipDatas[0] = shipData;

        return playerData;
    }

    /// <summary>
    /// Take the unit type lists of cards that you need to add to ship, add it
    /// </summary>
    /// <param name="cardList">Card list.</param>
    /// <param name="shipData">Ship data.</param>
    private static ShipData AddCardsToShip(UnitType[] cardList, ShipData shipData) {
        //Adds all of the cards that were passed in, assumed that it's a full deck for now
        shipData.cardDatas = new CardData[GameConstants.CARDS_PER_DECK];
        // Card ids are the slot indexes 0 to CARDS_PER_DECK-1. Cards past that are dropped, and a
        // shorter list throws.
        for (int i = 0; i < GameConstants.CARDS_PER_DECK; i++) {
            CardData card = new CardData();
            card.id = i;
            card.unitType = cardList[i];
            shipData.cardDatas[i] = card;
        }
        return shipData;
    }

    /// <summary>
    /// uuid is left unset, and the given cards array goes into the ship without a copy. JsonUtility
    /// writes only serializable fields.
    /// </summary>
    public static string CreatePlayerDataForPlayfabStorage(CardData[] cards,string playFabId ,string name)
    {
        PlayerData playerData = new PlayerData ();
        playerData.shipDatas = new ShipData[1];
        playerData.playerName = name;
        playerData.shipDatas[0] = new ShipData (){ cardDatas = cards };
        playerData.shipDatas[0].shipName = "Ship-" + playFabId;
        string json = JsonUtility.ToJson (playerData);
        Debug.Log (json);
        return json;  
    }
}
