using UnityEngine;

/// <summary>
/// スキルツリー一覧取得パラメータ.
/// </summary>
public class SkillTreeListSendParam
{
	/// <summary>
	/// Defaults to empty rather than null so the request always carries a string.
	/// </summary>
	public string ucId = string.Empty;
}
