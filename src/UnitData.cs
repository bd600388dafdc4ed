/*
 * Declares the spawn and status enums and UnitData, whose fields hold one unit type's stats.
 * GetDisplayableAttributes reads those fields and returns label and text pairs for a card panel,
 * skipping any stat whose value shows it does not apply to the unit.
 */
using System.Collections.Generic;

public enum UnitSpawnType
{
    DeathRattle,
    Deployment,
    ChildUnit,
    ProjectileUnit
}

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

/// <summary>
/// One unit type's stats, filled in by DataLoader.LoadUnitData.
/// </summary>
public class UnitData
{
    public string name;
    public string description;
    public int availableLevel;
    public int energyCost;
    public string touchRestriction;
    public int coolDownTier;
    public int numUnits;
    public UnitCategory category;
    public float hitPoint;
    public float range;
    public float damageArea;
    public int sizeTier;
    public int speedTier;
    public int visionTier;
    public int unlockSpeedTier;
    public bool isAlwaysVisible;
    public bool isntStoppedByOpponent;
    public bool isDeployer;
    public bool isActiveAtDestination;
    public float activationDuration;
    public float lifeTimeDuration;
    public float doorDamage;
    public bool canTriggerAlarm;
    public UnitCategory[] attackCategories;
    public AttackModifier[] attackModifiers;
    public float attackSpeed;
    /// <summary>
    /// Can be null, and the display code checks for that before reading damage.
    /// </summary>
    public DamageData damage;
    /// <summary>
    /// Can be null, and it is checked the same way as damage.
    /// </summary>
    public ContinuousDamageData continuousDamage;
    public bool canAttackWoTarget;
    public bool dieAfterFirstAttack;
    public bool hasRandomness;
    public UnitSpawnData[] spawnUnits;

    /// <summary>
    /// Name and value pairs for the card info panel, in display order. Stats that do not apply to
    /// the unit are left out.
    /// </summary>
    public List<KeyValuePair<string, string>> GetDisplayableAttributes()
    {
        // Energy and Type are always added first, so the list is never empty and the order of the
        // Add calls is the display order.
        var attrs = new List<KeyValuePair<string, string>>();
        attrs.Add(new KeyValuePair<string, string>("Energy", energyCost.ToString()));
        attrs.Add(new KeyValuePair<string, string>("Type", category.ToString()));
        // "0.#" keeps at most one decimal and rounds: 120.55 becomes "120.6" and 120 becomes
        // "120", using the current culture's decimal separator.
        if (hitPoint > 0)
            attrs.Add(new KeyValuePair<string, string>("Hit Points", hitPoint.ToString("0.#")));
        // A single unit shows no Units row, so the row appears only from 2 upward.
        if (numUnits > 1)
            attrs.Add(new KeyValuePair<string, string>("Units", numUnits.ToString()));
        if (damage != null && damage.damage > 0)
            attrs.Add(new KeyValuePair<string, string>("Damage", damage.damage.ToString("0.#")));
        if (continuousDamage != null && continuousDamage.damagePerSec > 0)
            attrs.Add(new KeyValuePair<string, string>("Damage/Sec", continuousDamage.damagePerSec.ToString("0.#")));
        // "0.0#" always shows one decimal and at most two, so 1 becomes "1.0s" and 1.234 becomes
        // "1.23s".
        if (attackSpeed > 0)
            attrs.Add(new KeyValuePair<string, string>("Attack Speed", attackSpeed.ToString("0.0#") + "s"));
        if (speedTier > 0)
            attrs.Add(new KeyValuePair<string, string>("Speed", speedTier.ToString()));
        if (range > 0)
            attrs.Add(new KeyValuePair<string, string>("Range", range.ToString("0.#")));
        if (damageArea > 0)
            attrs.Add(new KeyValuePair<string, string>("Area", damageArea.ToString("0.#")));
        if (lifeTimeDuration > 0)
            attrs.Add(new KeyValuePair<string, string>("Lifetime", lifeTimeDuration.ToString("0.#") + "s"));
        return attrs;
    }
}
