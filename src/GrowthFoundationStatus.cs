/// <summary>
/// The state of one growth foundation reward (FoundationReward.status): the server sends 0 for a
/// reward that can be received, 1 once received and 2 while its level is not reached.
/// </summary>
public enum GrowthFoundationStatus
{
	GROWTH_FOUNDATION_STATUS_UNRECEIVED = 0,
	GROWTH_FOUNDATION_STATUS_RECEIVED = 1,
	GROWTH_FOUNDATION_STATUS_UNREACHED = 2,
	GROWTH_FOUNDATION_STATUS_UNABLED = 3,
	GROWTH_FOUNDATION_STATUS_REACHED = 4
}
