/*
 * Controls the one floating card copy shown during a drag. Awake caches every child Image and the
 * first child Text, and MakeVisible and MakeInvisible switch them together while the object itself
 * stays active.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeingDraggedObjectBehaviour : MonoBehaviour
{
    Image image;
    Image [] allImages;
    Text text;

    void Awake()
	{
        image = GetComponent<Image>();
        text = GetComponentInChildren<Text>();
        allImages = GetComponentsInChildren<Image>();
	}

	public void MakeVisible()
	{
        foreach(var img in allImages) {
            img.enabled = true;
        }
        text.enabled = true;
	}

    public void MakeInvisible()
    {
        foreach (var img in allImages) {
            img.enabled = false;
        }
        text.enabled = false;
    }
}
