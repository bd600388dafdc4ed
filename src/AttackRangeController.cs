using UnityEngine;

/// <summary>
/// One of a unit's attack areas, on its child AttackRange with a BoxCollider2D. Unit bodies that
/// enter and belong to a category the unit attacks are handed to the unit's target lists, or, for a
/// unit that damages continuously, to the entering unit's continuously-attacked-by lists. Which list
/// of the pair is decided by canBeTargetedByMe and is re-sorted every step by the owner of the
/// lists (UpdateTargetList, UpdateContinuousDamages); leaving removes the unit from both.
/// </summary>
public class AttackRangeController : MonoBehaviour
{
    public AttackRangeType type;

    /// <summary>
    /// World width of the collider, measured on waking: UnitController.Initialize reads it after it
    /// may have switched the object off, when a collider reports no size.
    /// </summary>
    public float attackRangeWidth { get; private set; }

    UnitController parentUnitController;

    void Awake()
    {
        parentUnitController = GetComponentInParent<UnitController>();
        attackRangeWidth = GetComponent<Collider2D>().bounds.size.x;
    }

    /// <summary>
    /// Attack categories never change, so a unit of another category is not tracked at all. The
    /// owners' re-sorting tests only canBeTargetedByMe, and would otherwise promote it.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        UnitController targetUnitController = GetOtherUnit(other);
        if (targetUnitController == null || !parentUnitController.ContainsAttackCategory(targetUnitController.unitData.category))
        {
            return;
        }

        bool canBeTargeted = parentUnitController.canBeTargetedByMe(targetUnitController);

        if (parentUnitController.unitData.continuousDamage != null)
        {
            if (canBeTargeted)
                targetUnitController.AddToContinuouslyAttackedByList(parentUnitController);
            else
                targetUnitController.AddToNotContinuouslyAttackedByList(parentUnitController);
        }
        else
        {
            if (canBeTargeted)
                parentUnitController.AddToTargetList(targetUnitController);
            else
                parentUnitController.AddToNotTargetList(targetUnitController);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        UnitController targetUnitController = GetOtherUnit(other);
        if (targetUnitController == null)
        {
            return;
        }

        if (parentUnitController.unitData.continuousDamage != null)
        {
            targetUnitController.RemoveFromContinuouslyAttackedByList(parentUnitController);
            targetUnitController.RemoveFromNotContinuouslyAttackedByList(parentUnitController);
        }
        else
        {
            parentUnitController.RemoveFromTargetList(targetUnitController);
            parentUnitController.RemoveFromNotTargetList(targetUnitController);
        }
    }

    /// <summary>
    /// The unit whose body the collider is, or null. Other children's colliders (sights, attack
    /// ranges) carry no UnitController. This unit's own body, its box and its child units share
    /// its root and are skipped.
    /// </summary>
    UnitController GetOtherUnit(Collider2D other)
    {
        UnitController targetUnitController = other.gameObject.GetComponent<UnitController>();
        if (targetUnitController == null || targetUnitController.transform.root == parentUnitController.transform.root)
        {
            return null;
        }

        return targetUnitController;
    }
}
