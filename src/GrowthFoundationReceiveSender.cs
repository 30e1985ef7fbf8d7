/// <summary>
/// Request body for claiming a growth foundation reward, naming the grade to claim.
/// </summary>
public class GrowthFoundationReceiveSender
{
	// 受け取る基盤ID
	public int grade;
}
