/*
 * Response model for retiring from a quest. URL picks the coop endpoint whenever CoopManager
 * reports coop at the moment it is read, and the reply carries the updated user status.
 */
using System;

public class QuestRetireModel : BaseModel {
    public static string URL
    {
        get {
            if (CoopManager.I.IsCoop)
            {
                return "ajax/coop/retire";
            }
            return "ajax/quest/retire"; 
        }
    }
    public QuestRetireModel.Param result = new QuestRetireModel.Param();

	[System.Serializable]
	public class Param {
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

}
