/// <summary>
/// Match phases from Ready through Regulation and Overtime to Ended.
/// </summary>
public enum MatchStatus
{
	Ready,
	Regulation,
	Overtime,
	Ended
}
