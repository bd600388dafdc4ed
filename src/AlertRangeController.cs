/*
 * Gives a unit a trigger area in which enemy units are sorted into a visible list or a hidden list
 * when they enter. Each frame, Update moves units between the two lists as IsInvisibleToMe
 * changes. For every listed unit whose isVisible is set and that the owner does not yet see, it
 * registers sight both ways and shows a surprised icon. Initialize must run before the first
 * Update, because a missing or destroyed owner makes the object destroy itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlertRangeController : MonoBehaviour {
    
    /// <summary>
    /// The unit this range belongs to; Unity's overloaded bool test treats a destroyed owner as
    /// missing.
    /// </summary>
    private UnitController alertedUnitController;
    private List<UnitController> visibleToMeList = new List<UnitController>();
    private List<UnitController> invisibleToMeList = new List<UnitController>();

	/// <summary>
	/// Runs in three passes: visible to hidden, hidden to visible, then reporting sightings to the
	/// owner. Each pass loops backwards so that RemoveAt and Remove do not skip the next element.
	/// </summary>
	private void Update () {
	    if(alertedUnitController)
	    {
            //Move invisible units from visible list to invisible list
	        for (var i = visibleToMeList.Count-1; i >= 0; i--)
	        {
	            if (IsInvisibleToMe(visibleToMeList[i]))
	            {
	                invisibleToMeList.Add(visibleToMeList[i]);
	                RemoveFromVisibleToMeList(visibleToMeList[i]);
	            }
	        }
            //Move visible units from invisible list to visible list
	        for (var i = invisibleToMeList.Count-1; i >= 0; i--)
	        {
	            // Destroyed units fail Unity's null comparison and are dropped here, so they are
	            // never checked again.
	            if (invisibleToMeList[i] == null || invisibleToMeList[i].gameObject == null)
	            {
	                invisibleToMeList.RemoveAt(i);
	            }
	            else if (!IsInvisibleToMe(invisibleToMeList[i]))
	            {
	                AddToVisibleToMeList(invisibleToMeList[i]);
	                invisibleToMeList.RemoveAt(i);
	            }
	        }
            // A unit stays in visibleToMeList after being reported; the VisibleToMeListContains
            // check means the owner gets it and shows the icon only once while it stays seen.
            for (var i = visibleToMeList.Count-1; i >= 0; i--)
            {
                var unitController = visibleToMeList[i];
                if (unitController)
                {
                    if(unitController.isVisible && !alertedUnitController.VisibleToMeListContains(unitController))
                    {
                        alertedUnitController.AddToVisibleToMeList(unitController);
                        unitController.AddToVisibleToOthersList(alertedUnitController.visionRangeController);
                        alertedUnitController.animationController.ShowSurprisedIcon();
                    }
                }
                else
                {
                    RemoveFromVisibleToMeList(unitController);
                }
            }
        }
        else
	    {
            //AlertedUnit Was destroyed
	        Destroy(this.gameObject);
	    }
	}

    /// <summary>
    /// Places and scales the range beside the owner's side of the lane. For example, shipID 0 gives
    /// dir -1, and numColumns 2 gives posX = -5.263 + (0.554 - 0.277) = -4.986; numRows 1 leaves
    /// posY at the lane offset.
    /// </summary>
    public void Initialize(UnitController unitController, int laneID, float numColumns, float numRows)
    {
        alertedUnitController = unitController;
        //Position
        var dir = (alertedUnitController.shipID == 0 ? -1 : 1);
        var posX = 0f + dir * 5.263f - dir * (0.554f * numColumns * 0.5f - 0.277f);
        var posY = GameConstants.LANE_Y_OFFSETS[laneID] - (1.59f * numRows * 0.5f - 0.795f);
        
        // Multiplies the current scale, so calling this again compounds the scaling.
        transform.localScale = new Vector3(transform.localScale.x * numColumns, transform.localScale.y * numRows, transform.localScale.z);
        transform.position = new Vector3(posX, posY, 0);
    }

    public void AddToVisibleToMeList(UnitController _targetUnitController)
    {
        if (!visibleToMeList.Contains(_targetUnitController) && _targetUnitController != null)
        {
            // Duplicates and nulls are skipped, so each unit appears in the list at most once.
            visibleToMeList.Insert(0, _targetUnitController);
            Debug.Log(alertedUnitController.idString + "ALERT RANGE ADDING " + _targetUnitController.idString + " TO VISIBLE TO ME LIST");
        }
    }

    public void RemoveFromVisibleToMeList(UnitController _targetUnitController)
    {
        if (visibleToMeList.Contains(_targetUnitController))
        {
            visibleToMeList.Remove(_targetUnitController);
            if (_targetUnitController)
            {
                Debug.Log("ALERT RANGE REMOVING " + _targetUnitController.idString + " FROM VISIBLE TO ME LIST");
            }
        }
    }

    private bool IsInvisibleToMe(UnitController targetUnitController)
    {
        // A unit counts as hidden if it belongs to the owner's ship or is hiding, obscured or
        // cloaked.
        return (targetUnitController.shipID == alertedUnitController.shipID || targetUnitController.status == UnitStatus.Hiding || targetUnitController.isObscured || targetUnitController.isCloaked);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        UnitController targetUnitController = other.gameObject.GetComponent<UnitController>();

        // Only units from the other ship that are not in the Object category are tracked; other
        // colliders are ignored.
        if (targetUnitController != null &&
            alertedUnitController.shipID != targetUnitController.shipID &&
           targetUnitController.unitData.category != UnitCategory.Object)
        {
            if (IsInvisibleToMe(targetUnitController))
            {
                invisibleToMeList.Add(targetUnitController);
            }
            else
            {
                AddToVisibleToMeList(targetUnitController);
            }
        }
    }
}
