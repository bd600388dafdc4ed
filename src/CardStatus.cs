/// <summary>
/// Card state values, with Available as the enum's default.
/// </summary>
public enum CardStatus
{
	Available,
	Shown,
	Cooldown,
	Moved,
	Deploying,
	NotAvailable
}
