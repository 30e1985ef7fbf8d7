/// <summary>
/// The guided steps of the tutorial: each tag names a step whose guide, once shown, the save data
/// keeps as read (CommonSaveData.read.IsTutorial / SetTutorial).
/// </summary>
public class TutorialManager
{
	public enum TutorialTag
	{
		quest_location,
		quest_helper,
		quest_deck,
		goto_gacha_chara,
		goto_gacha_weapon,
		goto_soul_board,
		join_airis,
	}
}
