/// <summary>
/// A unit's sight: Range is its normal vision, Melee the short one it falls back to while blind.
/// </summary>
public enum VisionRangeType
{
    Range,
    Melee
}
