/// <summary>
/// Melee ranges touch the unit; Range marks a ranged attack (UnitController.hasRangeAttack).
/// </summary>
public enum AttackRangeType
{
    Melee,
    Range
}
