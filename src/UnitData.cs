public enum UnitSpawnType
{
    DeathRattle,
    Deployment,
    ChildUnit,
    ProjectileUnit
}

/// <summary>
/// NotDeployed is zero, so it is the default value of a UnitStatus.
/// </summary>
public enum UnitStatus
{
    NotDeployed,
    Activating,
    Active,
    Moving,
    Attacking,
    Backstabbing,
    Hiding,
    LockPicking,
    Killed,
    Distracted
}
