/*
 * Coop lobby search. RequestSearch and RequestSearchNear each name their endpoint in path and send
 * a quest id, and the near search adds an option string. The reply lists the matching lobbies.
 */
using System.Collections.Generic;

public class RoomListModel : BaseModel {
	public RoomListModel.Param result = new RoomListModel.Param();
	
	public class Param {
		public List<RoomModel.UserLobby> lobbies = new List<RoomModel.UserLobby>();
    }

	public class RequestSearchNear {
		public static string path = "ajax/coop/searchnear";
		public int questId;
		public string option;
	}
	public class RequestSearch {
		public static string path = "ajax/coop/search";
		public int questId;
	}
}
