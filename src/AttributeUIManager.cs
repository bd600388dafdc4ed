/*
 * Shows one attribute row: Awake picks the child Texts whose names contain Name and Value, and
 * Initialize writes the pair into them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AttributeUIManager : MonoBehaviour
{
    Text nameText;
	Text valueText;

	void Awake()
	{
        var txts = GetComponentsInChildren<Text>();
		nameText = txts.First(x => x.name.Contains("Name"));
		valueText = txts.First(x => x.name.Contains("Value"));
	}

	public void Initialize(string name, string value)
	{
		nameText.text = name;
		valueText.text = value;
	}
}
