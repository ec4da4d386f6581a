namespace LTP.ConvertCS2VB
{
	// PLACEHOLDER: written for real by the issue "The other tools".
	public class Placeholder
	{
	}
}
