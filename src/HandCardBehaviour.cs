/*
 * Acts as a hand slot drop target: it hides the floating drag copy and, if the dragged object is a
 * draggable card, has DeckSelectionManager put that card into this slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HandCardBehaviour : MonoBehaviour,IDropHandler
{
    public int id;
    #region IDropHandler implementation

    public void OnDrop(PointerEventData eventData)
    {
		var draggingObj = FindObjectOfType<BeingDraggedObjectBehaviour>();
        draggingObj.MakeInvisible();
		var dragable = eventData.pointerDrag.GetComponent<DragableObjectBehaviour>();
        if(dragable != null) {
            OnObjectDropped(dragable);
        }

    }
    #endregion

    public virtual void OnObjectDropped(DragableObjectBehaviour obj)
	{
        DeckSelectionManager.Instance.PutCardInHand(obj.GetComponent<UICardDataHolder>(), GetComponent<UICardDataHolder>());

	}

}
