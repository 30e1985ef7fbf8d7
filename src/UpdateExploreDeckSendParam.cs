/// <summary>
/// 隊列更新プロパティ。
/// </summary>
public class UpdateExploreDeckSendParam
{
	/// <summary>
	/// ユーザ探索隊列。
	/// </summary>
	public int dn;

	/// <summary>
	/// ユニッットID0。
	/// </summary>
	public string ueid0 = (-1).ToString();
	
	/// <summary>
	/// ユニッットID1。
	/// </summary>
	public string ueid1 = (-1).ToString();
	
	/// <summary>
	/// ユニッットID2。
	/// </summary>
	public string ueid2 = (-1).ToString();
	
	/// <summary>
	/// ユニッットID3。
	/// </summary>
	public string ueid3 = (-1).ToString();

	/// <summary>
	/// Slots beyond the array length, or null entries, keep their earlier value, which is "-1"
	/// unless a previous call set them; only the first four units are sent.
	/// </summary>
	public void SetUeids(UnitModel.Param[] handUnits)
	{
		int handUnitsNum = handUnits.Length;

		if (handUnitsNum > 0 && handUnits[0] != null) ueid0 = handUnits[0].ueId;
		if (handUnitsNum > 1 && handUnits[1] != null) ueid1 = handUnits[1].ueId;
		if (handUnitsNum > 2 && handUnits[2] != null) ueid2 = handUnits[2].ueId;
		if (handUnitsNum > 3 && handUnits[3] != null) ueid3 = handUnits[3].ueId;
	}
}
