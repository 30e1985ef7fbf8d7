/// <summary>
/// Response model whose result starts null and holds three float ratios plus begin and end date
/// strings.
/// </summary>
public class QuestEffectModel : BaseModel
{
	public class Param
	{
		public float required_stamina_ratio;

		public float won_gold_ratio;

		public float drop_item_ratio;

		public string begin_date;

		public string end_date;
	}

	public QuestEffectModel.Param result;
}
