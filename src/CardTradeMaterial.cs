/// <summary>
/// カード交換の素材: one character (a deck unit) or one item given for the prize.
/// </summary>
public class CardTradeMaterial
{
	public enum TypeIndex
	{
		Card,
		Item,
	}

	public TypeIndex type;
	public UnitModel.Param Unit;
	public ItemModel.Param Item;

	public CardTradeMaterial(UnitModel.Param unit)
	{
		type = TypeIndex.Card;
		Unit = unit;
	}

	public CardTradeMaterial(ItemModel.Param item)
	{
		type = TypeIndex.Item;
		Item = item;
	}

	public string Name
	{
		get { return (type == TypeIndex.Card) ? Unit.Card.name : Item.name; }
	}
}
