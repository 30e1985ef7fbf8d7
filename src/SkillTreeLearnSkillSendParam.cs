using UnityEngine;

/// <summary>
/// スキルツリー スキル習得パラメータ.
/// </summary>
public class SkillTreeLearnSkillSendParam
{
	/// <summary>
	/// ucId starts empty, not null, so serializing before it is set still sends a string.
	/// </summary>
	public string ucId = string.Empty;
	public int no;
	/// <summary>
	/// useCrystalFlag is an int flag sent alongside nowCrystal, the crystal count the client holds.
	/// </summary>
	public int useCrystalFlag;
	public int nowCrystal;
}
