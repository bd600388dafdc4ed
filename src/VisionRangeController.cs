using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One of a unit's sights, on its child VisionRange (or VisionRangeMelee) with a BoxCollider2D and a
/// SpriteRenderer. Each unit body in the trigger area sits in exactly one of visibleToMeList or
/// invisibleToMeList, as in LightController; UpdateVisionRange re-sorts both every physics step,
/// because a unit can start or stop hiding, cloaking or being obscured, or change sides, while it
/// stays inside. A visible unit has this range in its visibleToOthersList.
/// </summary>
public class VisionRangeController : MonoBehaviour
{
    public VisionRangeType type;

    public UnitController parentUnitController { get; private set; }

    public List<UnitController> visibleToMeList { get; private set; }
    List<UnitController> invisibleToMeList;

    Collider2D myCollider;
    SpriteRenderer mySpriteRenderer;

    string idString { get { return parentUnitController.idString + " " + type; } }

    void Awake()
    {
        parentUnitController = GetComponentInParent<UnitController>();
        myCollider = GetComponent<Collider2D>();
        mySpriteRenderer = GetComponent<SpriteRenderer>();

        visibleToMeList = new List<UnitController>();
        invisibleToMeList = new List<UnitController>();

        // A sight starts switched off. The unit switches one on with Activate when it becomes
        // active (UnitController.EnableVisionType).
        myCollider.enabled = false;
        mySpriteRenderer.enabled = false;
    }

    /// <summary>
    /// Switching off forgets everything in the area and undoes the visible-to links, and hides the
    /// sprite. Units still inside when the range is switched on again are reported by
    /// OnTriggerEnter2D.
    /// </summary>
    public void Activate(bool _isActive)
    {
        Debug.Log("VisionRangeController.Activate() " + idString + " " + _isActive);

        if (!_isActive)
        {
            ClearVisibleToMeList();
            invisibleToMeList.Clear();
            Show(false);
        }

        myCollider.enabled = _isActive;
    }

    public void Show(bool _isShow)
    {
        mySpriteRenderer.enabled = _isShow;
    }

    /// <summary>
    /// Called by the unit every physics step while this is its current sight. Destroyed units are
    /// pruned, units are moved between the two lists as their visibility changes, then the unit
    /// acts on what it sees: a unit that is not always visible hides from an enemy in its own lane
    /// that it can fight, and a lane jumper jumps.
    /// </summary>
    public void UpdateVisionRange()
    {
        // Both loops run backwards so RemoveAt keeps the indices valid.
        for (int i = visibleToMeList.Count - 1; i >= 0; i--)
        {
            UnitController targetUnitController = visibleToMeList[i];
            if (targetUnitController == null)
            {
                visibleToMeList.RemoveAt(i);
            }
            else if (!IsVisibleToMe(targetUnitController))
            {
                // Removed before the link is undone: RemoveFromVisibleToOthersList lets this unit
                // try to come out of hiding, which reads this list.
                visibleToMeList.RemoveAt(i);
                invisibleToMeList.Add(targetUnitController);
                Debug.Log(idString + " REMOVING " + targetUnitController.idString + " FROM VISIBLE TO ME LIST");
                targetUnitController.RemoveFromVisibleToOthersList(this);
            }
        }

        for (int i = invisibleToMeList.Count - 1; i >= 0; i--)
        {
            UnitController targetUnitController = invisibleToMeList[i];
            if (targetUnitController == null)
            {
                invisibleToMeList.RemoveAt(i);
            }
            else if (IsVisibleToMe(targetUnitController))
            {
                AddToVisibleToMeList(targetUnitController);
                targetUnitController.AddToVisibleToOthersList(this);
                invisibleToMeList.RemoveAt(i);
            }
        }

        // ComeOutOfHiding keeps a hiding unit hidden while anything it sees is in its lane, so the
        // same test, lane and all, sends it into hiding. Only enemies it can fight count: they are
        // what an ambush waits for. One it cannot fight would walk up, be stopped by the hider's
        // body and, while it hides, never target it: both would wait for good (for example a
        // Chameleon, which attacks doors and buildings only, and a Grunt).
        if (!parentUnitController.unitData.isAlwaysVisible
            && (parentUnitController.status == UnitStatus.Active || parentUnitController.status == UnitStatus.Moving))
        {
            for (int i = 0; i < visibleToMeList.Count; i++)
            {
                UnitController visibleUnitController = visibleToMeList[i];
                if (visibleUnitController
                    && visibleUnitController.laneController.id == parentUnitController.laneController.id
                    && parentUnitController.ContainsAttackCategory(visibleUnitController.unitData.category))
                {
                    Debug.Log(idString + " sees " + visibleUnitController.idString + " in its lane.");
                    parentUnitController.GoIntoHiding();
                    break;
                }
            }
        }

        if (parentUnitController.ContainsAttackModifier(AttackModifier.JumpLaneToAttack))
        {
            parentUnitController.JumpLaneToAttack();
        }
    }

    /// <summary>
    /// Nulls and duplicates are ignored.
    /// </summary>
    public void AddToVisibleToMeList(UnitController _targetUnitController)
    {
        if (_targetUnitController != null && !visibleToMeList.Contains(_targetUnitController))
        {
            visibleToMeList.Add(_targetUnitController);
            Debug.Log(idString + " ADDING " + _targetUnitController.idString + " TO VISIBLE TO ME LIST");
        }
    }

    /// <summary>
    /// Only this list changes; the caller undoes the unit's visible-to link (UnitController.Killed).
    /// </summary>
    public void RemoveFromVisibleToMeList(UnitController _targetUnitController)
    {
        if (visibleToMeList.Contains(_targetUnitController))
        {
            visibleToMeList.Remove(_targetUnitController);
            if (_targetUnitController)
            {
                Debug.Log(idString + " REMOVING " + _targetUnitController.idString + " FROM VISIBLE TO ME LIST");
            }
        }
    }

    public bool VisibleToMeListContains(UnitController _targetUnitController)
    {
        return visibleToMeList.Contains(_targetUnitController);
    }

    /// <summary>
    /// Empties the list first, then undoes each unit's visible-to link, so the units can fade and
    /// this unit, if hiding, re-checks with nothing in sight.
    /// </summary>
    public void ClearVisibleToMeList()
    {
        List<UnitController> clearedList = new List<UnitController>(visibleToMeList);
        visibleToMeList.Clear();

        for (int i = 0; i < clearedList.Count; i++)
        {
            if (clearedList[i])
            {
                clearedList[i].RemoveFromVisibleToOthersList(this);
            }
        }
    }

    /// <summary>
    /// The other side's units (by current shipID) show when they are not hiding, cloaked or
    /// obscured, and not already killed.
    /// </summary>
    bool IsVisibleToMe(UnitController targetUnitController)
    {
        return (targetUnitController.shipID != parentUnitController.shipID
            && targetUnitController.status != UnitStatus.Hiding
            && targetUnitController.status != UnitStatus.Killed
            && !targetUnitController.isCloaked
            && !targetUnitController.isObscured);
    }

    /// <summary>
    /// Objects are never seen, as in AlertRangeController, nor spells, which no unit can attack.
    /// Nor is anything that cannot move (speed tier 0): doors, buildings and the GuardMice posted
    /// at an open door. What never comes closer would keep a hiding unit waiting for good, since
    /// ComeOutOfHiding waits for everything seen in its lane to go. All of these but the Skunk's
    /// poison fog are always visible, so leaving them out hides nothing that sight would reveal.
    /// </summary>
    bool CanBeSeen(UnitController targetUnitController)
    {
        return (targetUnitController.unitData.category != UnitCategory.Object
            && targetUnitController.unitData.category != UnitCategory.Spell
            && GameConstants.UNIT_SPEEDS[targetUnitController.unitData.speedTier] > 0);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        UnitController targetUnitController = other.gameObject.GetComponent<UnitController>();

        // Only unit bodies count, and never this unit's own (its box or child units share its
        // root).
        if (targetUnitController == null
            || targetUnitController.transform.root == parentUnitController.transform.root
            || !CanBeSeen(targetUnitController))
        {
            return;
        }

        if (IsVisibleToMe(targetUnitController))
        {
            AddToVisibleToMeList(targetUnitController);
            targetUnitController.AddToVisibleToOthersList(this);
        }
        else if (!invisibleToMeList.Contains(targetUnitController))
        {
            invisibleToMeList.Add(targetUnitController);
        }
    }

    /// <summary>
    /// The unit is cleared from both lists and loses its visible-to link, whichever list it was in.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        UnitController targetUnitController = other.gameObject.GetComponent<UnitController>();
        if (targetUnitController)
        {
            RemoveFromVisibleToMeList(targetUnitController);
            invisibleToMeList.Remove(targetUnitController);
            targetUnitController.RemoveFromVisibleToOthersList(this);
        }
    }
}
