/// <summary>
/// The rarities of the gacha masters, one star each: C is one star, SSR five.
/// </summary>
public class GachaMasterModel : BaseModel
{
	public class Param
	{
		public enum Rarity
		{
			C = 1,
			N,
			R,
			SR,
			SSR,
		}
	}
}
