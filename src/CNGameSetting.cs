/// <summary>
/// Pairs one setting key with its string value, both defaulting to empty.
/// </summary>
public class CNGameSetting
{
    public string skey = string.Empty;
    public string svalue = string.Empty;
}
