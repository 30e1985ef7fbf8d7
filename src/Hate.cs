/// <summary>
/// How much a character hates one stage object: Volatilization wears off over time (Character.UpdateHate),
/// Accumulation only grows while the entry stands.
/// </summary>
public class Hate
{
	public float Volatilization;
	public float Accumulation;
}
