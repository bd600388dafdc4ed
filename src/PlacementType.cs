/// <summary>
/// Placement kinds, with Square as the enum's default zero value.
/// </summary>
public enum PlacementType
{
	Square,
	Lane,
	Center
}
