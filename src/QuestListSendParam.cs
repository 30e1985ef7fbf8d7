/*
 * Request body for the quest list. Equals and GetHashCode both use only wid, aid and hard, so two
 * requests that differ only in all or townMissionAccessToken count as the same key.
 */
using System;

public class QuestListSendParam {
	public int wid = 1;
	public int aid = 1;
	public int hard;
    public int all;
    public string townMissionAccessToken = string.Empty;


	public override bool Equals(Object obj)
	{
		var item = obj as QuestListSendParam;
		if (item == null)
		{
			return false;
		}
		return this.wid == item.wid && this.aid == item.aid && this.hard == item.hard;
	}

	public override int GetHashCode()
	{
		return UnityTools.Pair.Make(this.wid, this.aid, this.hard).GetHashCode();
	}
}
