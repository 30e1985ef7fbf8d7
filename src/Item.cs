/// <summary>Something a stage object drops: what kind, which one (id), how many, and for whom.</summary>
public class Item
{
	public Refer.ItemType type = Refer.ItemType.None;
	public int id;
	public int num;
	public int target;
	public string extra;
}
