using System;
using System.Collections.Generic;

/// <summary>
/// The end of an explore: the explore it closes and what it gave. A quest completed on an explore
/// hands the same rewards back in its result (retRewards.exploreRewards), which opens the explore
/// result screen instead of the quest's.
/// </summary>
public class ExploreCompleteModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public ExploreReward exploreRewards = new ExploreReward();
		public UserExploreModel.Param userExplore = new UserExploreModel.Param();
	}

	[Serializable]
	public class ExploreReward
	{
		public int exploreId;
		public int explorePoint;
		public List<PresentModel.Param> rewards = new List<PresentModel.Param>();
	}
}
