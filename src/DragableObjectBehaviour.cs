/*
 * Makes a grid card draggable and tappable. A drag shows the shared floating copy, loads it with
 * this card's data and moves it with the mouse, and a hand slot's OnDrop then takes the card. A
 * press released in under 0.3 seconds opens a card info panel instead. Disable and Enable switch
 * this component and darken or restore the card's look.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragableObjectBehaviour : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    private const float SHOW_INFO_TIME_THRESHOLD = 0.3f; // in seconds
    public Canvas infoPanel;
	BeingDraggedObjectBehaviour draggingObject;
    float pointerDownStartTime;

    void Start()
    {
		draggingObject = FindObjectOfType<BeingDraggedObjectBehaviour>();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        draggingObject.MakeInvisible();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        var data = GetComponent<UICardDataHolder>().data;
		draggingObject.MakeVisible();

		draggingObject.GetComponent<UICardDataHolder>().Initialize
		(data.unitType, data.level, data.energyCost, data.image, false);
		draggingObject.GetComponent<RectTransform>().position = Input.mousePosition + new Vector3(-20, 0, 0);
    }

    public void OnDrag(PointerEventData eventData)
    {
        draggingObject.GetComponent<RectTransform>().position = Input.mousePosition;
    }

    public void Disable(bool animate)
    {
        // Unity's event system skips disabled handlers, so the card gets no more drag or pointer
        // callbacks.
        enabled = false;
        GetComponent<UICardDataHolder>().ChangeColorToDark(animate);
	}

    public void Enable(bool animate)
    {
        enabled = true;
        GetComponent<UICardDataHolder>().ChangeColorToNormal(animate);
    }

	public void OnPointerDown(PointerEventData eventData)
	{
        pointerDownStartTime = Time.time;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        // For example, a press at 2.0 s released at 2.2 s gives 0.2 < 0.3, so the info panel
        // opens.
        if (Time.time - pointerDownStartTime < SHOW_INFO_TIME_THRESHOLD) {
            var panel = Instantiate(infoPanel);
            panel.GetComponent<CardInfoUIManager>().Initialize(GetComponent<UICardDataHolder>().data.unitType);
        }
	}
}
