/// <summary>
/// Hand-handling modes, with RandomHand as the enum's default value.
/// </summary>
public enum HandType
{
    RandomHand,
    Cooldown,
    Incremental,
    IncrementalEnergy,
    IncrementalEnergyCard,
    IncrementalEnergyMax
}
