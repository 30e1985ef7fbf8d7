/*
 * Describes one purchasable gift package; image is a base file name that pImagePath and pModelPath
 * expand into a .png and a .prefab path in the same folder.
 */
using System;
using System.Collections.Generic;

public class PackageModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int giftBoxId;
		public int type;
		public int currency;
		public int cost;
		public int boxNum;
		public int openForPurchase;		
		public string image; // prefab & texture filename
		public string name;
		public string description;
		public List<VipRewardTemplate> rewards = new List<VipRewardTemplate>();
		
		public string pImagePath
		{
			// For image "box" this gives TexturesDL/Activity/Package/box.png; a null image leaves
			// only the folder and the extension.
			get { return "TexturesDL/Activity/Package/" + image + ".png"; }
		}
		public string pModelPath
		{
			get { return "TexturesDL/Activity/Package/" + image + ".prefab"; }
		}
	}
	
	public Param result;
}
