/// <summary>How a buff's condition compares the current value with its threshold (ConditionBuff).</summary>
public enum ComparisonType
{
	SMALLER = 0,
	LARGER = 1,
	SMALLER_EQUAL = 2,
	LARGER_EQUAL = 3,
}
