/// <summary>
/// Attack behaviour flags that a unit's stats can list in attackModifiers.
/// </summary>
public enum AttackModifier
{
	AttackRangeTargetsFriendly,
	ForceUp_OR_Down,
	AreaOfEffectDamage,
	MeleeAttackDamagesSelf,
	AttackRangeCanNotDamageShip,
    PullTargetsToMe,
	JumpLaneToAttack,
	BodyTriggersRangeAttack
}
