/// <summary>
/// Request body for the growth foundation purchase, carrying the current crystal count.
/// </summary>
public class GrowthFoundationBuySender
{
	// 現在のクリスタル
	public int nowCrystal;
}
