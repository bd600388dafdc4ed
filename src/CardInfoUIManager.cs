/*
 * Fills a card info panel for one unit type. Initialize loads the unit's data and sprite and shows
 * them in the child card holder, title and description. It then adds one attribute row for each
 * displayable attribute, under the child transform whose name contains Attributes. Awake must run
 * first because it caches the holder and text fields.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CardInfoUIManager : MonoBehaviour
{
    public GameObject attributeItemPrefab;

	UICardDataHolder dataHolder;
	GameObject attributesRoot;
	Text title;
	Text description;

	void Awake()
	{
		dataHolder = GetComponentInChildren<UICardDataHolder>();
		attributesRoot = GameObject.Find("Attributes");
		var txts = GetComponentsInChildren<Text>();
		title = txts.First(x => x.gameObject.name.Contains("Title"));
		description = txts.First(x => x.gameObject.name.Contains("Description"));
	}

	public void Initialize(UnitType type)
	{
		var unitData = DataLoader.LoadUnitData(type);
		var cardSprite = AssetManagerController.assetManager.GetAssetGameObject(type.ToString()).GetComponent<SpriteRenderer>().sprite;
		dataHolder.Initialize(type, 1, unitData.energyCost, cardSprite, false);
		title.text = unitData.name;
		description.text = unitData.description;
		var attrParent = GetComponentsInChildren<Transform>().First(x => x.name.Contains ("Attributes"));

        var attrs = unitData.GetDisplayableAttributes();
        foreach (var pair in attrs){
			AddAttributeToPanel(pair.Key, pair.Value, attrParent);
		}
	}

	void AddAttributeToPanel(string name, string value, Transform attributesRoot)
	{
		var item = Instantiate(attributeItemPrefab);
		// Passing false keeps the prefab's local position and scale under the new parent instead
		// of preserving its world placement.
		item.transform.SetParent(attributesRoot, false);
		item.GetComponent<AttributeUIManager>().Initialize(name, value);
	}
}
