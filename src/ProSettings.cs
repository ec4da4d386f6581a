namespace DbToCode
{
	// PLACEHOLDER: written for real by the issue "The other tools".
	public class ProSettings
	{
	}
}
