namespace ConvCode
{
	// PLACEHOLDER: written for real by the issue "The other tools".
	public class Placeholder
	{
	}
}
