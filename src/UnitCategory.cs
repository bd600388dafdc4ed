/// <summary>
/// Unit categories, also used as the filter for what a unit attacks.
/// </summary>
public enum UnitCategory
{
    Ground,
    Underground,
    Air,
    Building,
    Boss,
    Spell,
    Door,
    Guard,
    Object
}
