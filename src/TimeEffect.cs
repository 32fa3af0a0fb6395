namespace ObroVik
{
	/// <summary>
	/// Type of GameSpeedManager's unused timeEffect field; it has no members.
	/// </summary>
	public class TimeEffect
	{
	}
}
