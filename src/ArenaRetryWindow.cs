/// <summary>
/// What a request that fails offers before its answer reaches the caller.
/// </summary>
public class ArenaRetryWindow
{
	public enum Type
	{
		/// <summary>No new attempt: the failure goes straight to the caller.</summary>
		Close,
	}
}
