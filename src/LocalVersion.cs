/// <summary>The version of the data kept on this device (GAME_GLOBAL.localVersion).</summary>
public class LocalVersion
{
}
