/*
 * Master data response listing target groups, each holding race ids with a ratio; Param.path names
 * the endpoint it is fetched from.
 */
using System.Collections.Generic;
public class RaceKillerMasterModel : BaseModel {
	public RaceKillerMasterModel.Param result = new RaceKillerMasterModel.Param();

	public class Param
	{
		public static string path = "ajax/racekiller/master";
		public List<RaceKillerMasterModel.TargetGroup> groups = new List<RaceKillerMasterModel.TargetGroup>();
	}
	public class TargetGroup
	{
		public int groupId;
		public List<RaceKillerMasterModel.RaceParam> raceParams = new List<RaceKillerMasterModel.RaceParam>();
	}
	public class RaceParam
	{
		public int race;
		public int ratio;
	}
}
