using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks a unit along its lane, on the unit's root object beside its UnitController and body
/// collider. UnitController.FixedUpdate calls UpdateMovement once per physics step, after the
/// attack task, so the status read here is the one for this step.
/// </summary>
public class UnitMovementController : MonoBehaviour, IMovementController
{
    UnitController unitController;

    /// <summary>
    /// Every unit body touching this one. Whether it stops this unit is decided each step, since
    /// confusion can change either unit's side while they touch.
    /// </summary>
    List<UnitController> touchingList = new List<UnitController>();

    void Awake()
    {
        unitController = GetComponent<UnitController>();
    }

    /// <summary>
    /// Moves the unit at its speed tier, halved while slowed, along its local right axis. Ship 1
    /// units are turned 180 degrees about Y, and MoveToPosition turns a unit round when it faces its
    /// base (confusion turns it round too), so the local right axis always points the way the unit
    /// is going. The status follows the movement: an Active unit that walks is Moving, a Moving unit
    /// that stops is Active.
    /// </summary>
    public void UpdateMovement()
    {
        // An attack whose target has gone is over, unless the unit attacks without a target (the
        // same test that keeps UnitController's attack cycle going). Without this the unit would
        // stay Attacking, standing still and, if it is a stealth unit, visible for good. The attack
        // delay timer was already reset to 0 by UnitController, so a new target starts a new
        // wind-up with InitiateAttack. Backstabbing is left alone: it waits for a target.
        if (unitController.status == UnitStatus.Attacking
            && unitController.targetObj == null
            && !unitController.unitData.canAttackWoTarget
            && !(unitController.unitData.dieAfterFirstAttack && unitController.ContainsAttackModifier(AttackModifier.AreaOfEffectDamage)))
        {
            Debug.Log(unitController.idString + " has nothing left to attack.");
            unitController.status = UnitStatus.Active;
        }

        float speed = GameConstants.UNIT_SPEEDS[unitController.unitData.speedTier];
        if (unitController.isSlowed)
        {
            speed *= GameConstants.UNIT_SLOWED_SPEED_FACTOR;
        }

        if (speed <= 0 || !CanMoveNow())
        {
            if (unitController.status == UnitStatus.Moving)
            {
                unitController.status = UnitStatus.Active;
            }
            return;
        }

        transform.Translate(Vector3.right * speed * Time.deltaTime);

        if (unitController.status == UnitStatus.Active)
        {
            unitController.status = UnitStatus.Moving;
        }
    }

    /// <summary>
    /// Activating units wait where they are, except those that activate on arriving at their
    /// destination and deployers, which travel while activating.
    /// </summary>
    bool CanMoveNow()
    {
        if (!unitController.canMove)
            return false;

        switch (unitController.status)
        {
            case UnitStatus.Attacking:
            case UnitStatus.Backstabbing:
            case UnitStatus.Hiding:
            case UnitStatus.LockPicking:
            case UnitStatus.Killed:
            case UnitStatus.NotDeployed:
                return false;
            case UnitStatus.Activating:
                if (!unitController.unitData.isActiveAtDestination && !unitController.unitData.isDeployer)
                    return false;
                break;
        }

        return (unitController.unitData.isntStoppedByOpponent || !IsTouchingOpponent());
    }

    /// <summary>
    /// An opponent body stops this unit: a unit of the other side that is not an object or a spell
    /// (as UnitController's touchedList and ShipDeckController count bodies). Underground units
    /// pass beneath the others, so they only stop units that are underground too. Destroyed units
    /// are pruned here.
    /// </summary>
    bool IsTouchingOpponent()
    {
        bool isTouching = false;
        for (int i = touchingList.Count - 1; i >= 0; i--)
        {
            UnitController otherUnit = touchingList[i];
            if (otherUnit == null)
            {
                touchingList.RemoveAt(i);
                continue;
            }

            UnitCategory otherCategory = otherUnit.unitData.category;
            if (otherUnit.shipID != unitController.shipID
                && otherCategory != UnitCategory.Object
                && otherCategory != UnitCategory.Spell
                && (otherCategory != UnitCategory.Underground || unitController.unitData.category == UnitCategory.Underground))
            {
                isTouching = true;
            }
        }

        return isTouching;
    }

    /// <summary>
    /// Only unit bodies carry a UnitController; this unit's box and child units share its root and
    /// are skipped.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        UnitController otherUnit = other.gameObject.GetComponent<UnitController>();
        if (otherUnit && otherUnit.transform.root != transform.root && !touchingList.Contains(otherUnit))
        {
            touchingList.Add(otherUnit);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        UnitController otherUnit = other.gameObject.GetComponent<UnitController>();
        touchingList.Remove(otherUnit);
    }
}
