/// <summary>
/// キャラガチャ結果(複数回): the same result screen with a panel for each of the draws.
/// </summary>
public class UI_GachaCharaResultMulti : UI_GachaCharaResult
{
}
