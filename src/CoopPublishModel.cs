/*
 * Holds the co-op publish request values and the response, which gives the publish info and the
 * slot count after publishing.
 */
using System;

public class CoopPublishModel : BaseModel
{
	public class CoopPublish
	{
		public Int32 gameType
		{
			// gameType reads and writes gt, so both names reach one value.
			set { gt = value; }
			get { return gt; }
		}

		public String lobbyId;
		public Boolean isMutualFollow;
		public int gt;
	}
	
	public class Param
	{
		public RoomModel.PublishInfo publishInfo;
		public int afterSlotNum;
	}
	
	// リクエストURL
	public static new String URL = "ajax/coop/publish";
	
	public Param result = new Param();
}
