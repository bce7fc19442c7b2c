/// <summary>
/// The two mission themes, in IO.Car's theme order: Track is the car park, Country the channel.
/// </summary>
public enum Theme
{
	Track = 0,
	Country = 1
}
