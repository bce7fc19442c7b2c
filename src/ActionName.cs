/// <summary>
/// Menu and ad actions sent to the statistics address as their number.
/// </summary>
public enum ActionName
{
	MoreGamesButton,
	Fasche,
	AdImage
}
