/*
 * Runs the deck selection screen: a paged grid of every playable card, sorted by level, and a hand
 * of CARDS_PER_DECK slots that is loaded from PlayFab or filled with defaults. Dropping a grid
 * card on a hand slot calls PutCardInHand. Unless MULTIPLE_SIMILAR_CARDS_IN_DECK is set, grid
 * cards already in the hand are greyed out and can't be dragged. The Play button saves the hand,
 * then matchmakes and loads the match scene. Start must build hand and loadedCards before paging
 * or hand loading runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using System;

public class DeckSelectionManager : MonoBehaviour {

    public enum State:byte {
        MainSelection,
        CardInfo
    }

	public State state;
    /// <summary>
    /// Static reference used by the hand slots; a second manager destroys itself in Start.
    /// </summary>
    public static DeckSelectionManager Instance;
	public GameObject handCardPrefab;
	Button prevPageButton;
    Button nextPageButton;
	/// <summary>
	/// Grid slots found under Grid; paging assumes there are at least ten, one for each card on a
	/// page.
	/// </summary>
	List<UICardDataHolder> cardObjects;
    List<UICardDataHolder> hand;
    /// <summary>
    /// Every playable card in ascending level order; page indices and default hand indices refer to
    /// this list.
    /// </summary>
    List<UICardData> loadedCards;
    int currentPage;
    
    void Start()
    {
        
        // The loading message stays up until LoadDefaultHand or LoadHandFromData hides it.
        FindObjectOfType<DeckSelectionMessageManager>().Show("Loading...");
        if(Instance != null) {
            Destroy(gameObject);
            Debug.LogError("Only one instance of the DeckSelectionManager should exist");
            return;
        }

        Instance = this;

        cardObjects = GameObject.Find("Grid").GetComponentsInChildren<UICardDataHolder>().ToList();
        var handTransform = GameObject.Find("Hand").transform;
        for (int i = 0; i < GameConstants.CARDS_PER_DECK; i++){
			var holder = Instantiate(handCardPrefab);
            holder.transform.SetParent(handTransform, false);
        }
        hand = handTransform.GetComponentsInChildren<UICardDataHolder>().ToList();
        loadedCards = LoadAllPossibleCards();
        LoadCardPage(currentPage, false);
        // The first page is drawn before the hand exists, so IsInHand is false there; the hand
        // loaders then grey out the matching grid cards.
        StartCoroutine(LoadCardDataFromPlayFab(0));
        prevPageButton = GameObject.Find("PrevPage").GetComponent<Button>();
        nextPageButton = GameObject.Find("NextPage").GetComponent<Button>();
        prevPageButton.onClick.AddListener(()=> {
            GoToPrevPage();
        });
         nextPageButton.onClick.AddListener(() => {
             GoToNextPage();
         });
        GameObject.Find("Play").GetComponent<Button>().onClick.AddListener
            (SaveCardDataToPlayFab);        
    }

    void Update() {

        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            GoToNextPage();
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            GoToPrevPage();
        }
    }

    void GoToPrevPage()
    {
        if (currentPage > 0 ) {
            currentPage--;
            LoadCardPage(currentPage, false);
        }
        
    }

    void GoToNextPage()
    {
        // A page holds 10 cards. For 25 cards, (Count - 1) / 10 = 2, so pages 0 to 2 are reachable;
        // for 20 cards, pages 0 and 1.
        if (currentPage < (loadedCards.Count - 1) / 10 ) {
            currentPage++;
            LoadCardPage(currentPage, true);
        }
    }
    
    public bool IsInHand(UnitType type) {
         // If the first slot has no data, the hand isn't filled yet; this also keeps the Any
         // lambda from reading null data.
         if(hand == null || hand[0].data == null) {
            return false;
        }

        return hand.Any(x => x.data.unitType == type);
    }

	/// <summary>
	/// Fills the hand with the first CARDS_PER_DECK loaded cards, which are the lowest-level ones,
	/// so at least that many playable units must exist.
	/// </summary>
	void LoadDefaultHand()
	{
		for (int i = 0; i < GameConstants.CARDS_PER_DECK; i++){
			hand[i].Initialize(loadedCards[i].unitType, loadedCards[i].level, loadedCards[i].energyCost, loadedCards[i].image, false);
            if(!GameConstants.MULTIPLE_SIMILAR_CARDS_IN_DECK) {
             // FindCard searches only the visible grid slots, so cards on other pages are greyed
             // later by LoadCardPage.
             var card = FindCard(loadedCards[i].unitType);
             if(card != null) {
              card.GetComponent<DragableObjectBehaviour>().Disable(false);
             }
            }
		}
		FindObjectOfType<DeckSelectionMessageManager>().Hide();
	}

	void LoadHandFromData(PlayerData data)
	{
        // Only the first ship's cards are used; each saved unit type must be in loadedCards,
        // because First needs a match.
        var cardsInHand = data.shipDatas[0].cardDatas
            .Select(x => loadedCards.First(y => x.unitType == y.unitType)).ToList();
        
		for (int i = 0; i < GameConstants.CARDS_PER_DECK; i++){
            if(i < cardsInHand.Count) {
                hand[i].Initialize(cardsInHand[i].unitType, cardsInHand[i].level, cardsInHand[i].energyCost,
                                 cardsInHand[i].image, false); 
            }
            else {
                // if a player has too few cards, the hand may not be filled with valid
                // data. This is a failsafe. Fills the rest with the last card in 
                // the player card list
                hand[i].Initialize(cardsInHand[cardsInHand.Count-1].unitType, cardsInHand[cardsInHand.Count-1].level, 
                    cardsInHand[cardsInHand.Count-1].energyCost, cardsInHand[cardsInHand.Count-1].image , false);
            }

			// Padded slots repeat the last real card, which was already handled, so only real
			// entries are greyed.
			if(!GameConstants.MULTIPLE_SIMILAR_CARDS_IN_DECK && i < cardsInHand.Count) {
				var card = FindCard(cardsInHand[i].unitType);
                if(card != null) {
					card.GetComponent<DragableObjectBehaviour>().Disable(false);
                }
			}
		}
		FindObjectOfType<DeckSelectionMessageManager>().Hide();
    }

    void LoadCardPage(int pageNumber, bool shouldTransitionToLeft)
    {
        // Page 2 covers loadedCards indices 20 to 29 and fills slots 0 to 9; with 25 cards, slots
        // 5 to 9 are hidden.
        int startIndex = pageNumber * 10;
        int upBound = startIndex + 10;
        for (int i = startIndex, j = 0; i < upBound; i++, j++) {
            if (loadedCards.Count > i) {
                cardObjects[j].Initialize(loadedCards[i].unitType, loadedCards[i].level, loadedCards[i].energyCost, loadedCards[i].image, true, shouldTransitionToLeft);
                if(!GameConstants.MULTIPLE_SIMILAR_CARDS_IN_DECK && IsInHand(loadedCards[i].unitType)) {
                     cardObjects[j].GetComponent<DragableObjectBehaviour>().Disable(false);                                
                }
                else {
					cardObjects[j].GetComponent<DragableObjectBehaviour>().Enable(false);
                }
            }
            else {
                cardObjects[j].ShowNothing();
            }
        }
    }

    public List<UICardData> LoadAllPossibleCards()
    {
        var cards = new List<UICardData>();
        var playerCards = DataLoader.GetUserPlayableUnits();
        foreach (var playerCard in playerCards) {
            cards.Add(CreateDefaultUnit(playerCard));
        }
		// OrderBy is stable, so cards of equal level keep the order GetUserPlayableUnits returned.
		cards = cards.OrderBy(x => x.level).ToList();
        return cards;
    }

    UICardData CreateDefaultUnit(UnitType type) {
        var unitData = DataLoader.LoadUnitData(type);
        return new UICardData() {
            unitType = type,
            level = unitData.availableLevel,
            image = AssetManagerController.assetManager.GetAssetGameObject(type.ToString()).GetComponent<SpriteRenderer>().sprite,
            energyCost = unitData.energyCost,
        };
    }

    public UICardDataHolder FindCard(UnitType type)
    {
        // Hidden slots have null data, so only cards on the current page can match; null means the
        // card isn't shown.
        return cardObjects.FirstOrDefault(x=>x.data != null && x.data.unitType ==  type);
    }

    public void PutCardInHand(UICardDataHolder card, UICardDataHolder handPosition)
    {
		if(!GameConstants.MULTIPLE_SIMILAR_CARDS_IN_DECK)
		{
			var dragObj = card.GetComponent<DragableObjectBehaviour>();
			dragObj.Disable(true);
			// The card being replaced becomes draggable again if it is visible on this page; the
			// slot must already hold data, which the hand loaders supply.
			var previousCard = FindCard(handPosition.data.unitType);
			if(previousCard != null){
			previousCard.GetComponent<DragableObjectBehaviour>().Enable(true);
			}
		}

        var data = card.data;
        handPosition.Initialize(data.unitType, data.level, data.energyCost, data.image, false);
    }

    /// <summary>
    /// On success the save continues into MatchMake; on failure the message is hidden so Play can
    /// be pressed again.
    /// </summary>
    public void SaveCardDataToPlayFab() {
        var msgManager = FindObjectOfType<DeckSelectionMessageManager>();
        msgManager.Show("Saving Hand...");
        var cardData = GetCardData();

		PlayFabClientManager.Instance.SaveHand(cardData, () => {
            print("saved hand to playfab");
            MatchMake();
        }, (err) => {
            Debug.LogError(err);
            msgManager.Hide();
        });
    }

    void MatchMake() {
        var msgManager = FindObjectOfType<DeckSelectionMessageManager>();
        msgManager.Show("Finding Match...");
        // The host, port, ticket and lobby values are not used here; success just loads
        // MatchScene.
        PlayFabClientManager.Instance.MatchMake((host, port, ticket, lobbyId)=> {
            msgManager.Hide();
            SceneManager.LoadScene("MatchScene");
        }, (err) => {
            msgManager.Hide();
            Debug.LogError(err);
        });
    }

    /// <summary>
    /// After errors it retries with growing delays: tries 1 to 5 wait 2, 4, 6, 8 and 10 seconds,
    /// and a sixth retry stops at once. Saved data goes to LoadHandFromData, and no saved hand goes
    /// to LoadDefaultHand.
    /// </summary>
    public IEnumerator LoadCardDataFromPlayFab (int tryCount) {

        if (tryCount > 5)
            yield break;

        if (tryCount > 0) 
            yield return new WaitForSeconds(tryCount * 2);

        PlayFabClientManager.Instance.LoadHand((resp) => {
            LoadHandFromData(resp);                
        }, () => {
            LoadDefaultHand();                
        } , (err) => {
            StartCoroutine(LoadCardDataFromPlayFab(++tryCount));
            Debug.LogError( err);    
        });
        
    }

    CardData [] GetCardData() {
        int i= 0;
        // Ids run 0, 1, 2 and so on in hand order because ToArray enumerates the Select once;
        // every slot needs data.
        var cardData = hand.Select(x => {
            var c = new CardData();
            c.unitLevel = x.data.level;
            c.unitType = x.data.unitType;
            c.id = i++;
            return c;
        }).ToArray();

        return cardData;
    }
}
