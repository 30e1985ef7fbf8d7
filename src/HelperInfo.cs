using System;

/// <summary>
/// A helper offered for a quest (the quest list's friends, a quest's NPCs). A co-op row at the top
/// of the helper list carries only coopType: 1 co-op offered, 2 shown but refused.
/// </summary>
[Serializable]
public class HelperInfo : FriendInfo
{
	public int coopType;

	public bool IsCoop
	{
		get { return 0 < coopType; }
	}
}
