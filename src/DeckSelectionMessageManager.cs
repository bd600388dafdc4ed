/*
 * Toggles a message overlay: Show enables this object's Image and its child Text and sets the
 * message, and Hide disables both.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeckSelectionMessageManager : MonoBehaviour
{
    Text text;
    public Image backGround;

    void Awake()
	{
        text = GetComponentInChildren<Text>();
        backGround = GetComponent<Image>();
	}

    public void Show(string message)
    {
        backGround.enabled = true;
        text.enabled = true;
        text.text = message;
    }

    public void Hide()
    {
        text.enabled = false;
		backGround.enabled = false;
    }
}
