/// <summary>Shared helpers of the UI; the platform the game is published on.</summary>
public static class NguiCommonUtil
{
	public enum PLATFORM
	{
		COCOS,
	}
}
