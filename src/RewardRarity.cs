/// <summary>
/// The rarity of a reward the server hands back; None (0) means there is no reward.
/// </summary>
public static class RewardRarity
{
	public const int None = 0;
}
