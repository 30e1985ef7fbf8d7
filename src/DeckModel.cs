using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A deck: its units, of which those with an order (order != -1) stand in the hand, in that order.
/// </summary>
public class DeckModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<UnitModel.Param> units = new List<UnitModel.Param>();

		/// <summary>
		/// The units in the hand, by order; order -1 means the unit is not in the hand.
		/// </summary>
		public List<UnitModel.Param> HandUnits
		{
			get
			{
				return units.Where(u => u != null && u.order != -1).OrderBy(u => u.order).ToList();
			}
		}

		/// <summary>
		/// The first unit of the hand, null when the hand is empty.
		/// </summary>
		public UnitModel.Param HandLeaderUnit
		{
			get
			{
				return HandUnits.FirstOrDefault();
			}
		}
	}
}
