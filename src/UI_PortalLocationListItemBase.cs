/*
 * Base for portal location list items: SetQuestStatus maps a quest status to one of three badge
 * overlays (new, partly cleared, cleared) or to none, and for New starts a repeating
 * squash-and-bounce animation on the new badge.
 */
using UnityEngine;
using System;

using Message = MessageBase;

public class UI_PortalLocationListItemBase : MonoBehaviour
{

	[SerializeField]
	UISprite m_SpriteNewBG;

	[SerializeField]
	UISpriteAnimation m_SpriteNewShine;

	[SerializeField]
	UISprite m_SpriteCleared;

	[SerializeField]
	UISprite m_SpriteClearedQuestion;

	public void SetQuestStatus(QuestModel.Param.Status questStatus)
	{
        // Each case sets all four overlays, so no badge from an earlier call stays visible; Normal
        // and any other status hide all of them.
        switch (questStatus)
		{
			//下の二つが当てはまるのは、
			//ひとつでもNEWのクエストがあり、全てのクエストをクリアしているとき。
			case QuestModel.Param.Status.New:
		    {
                m_SpriteNewBG.gameObject.SetActive(true);
                m_SpriteNewShine.gameObject.SetActive(true);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
				NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
				break;
			}
        //一つ以上(クリア or ホールウェイクリア)　かつ　全クエストクリア
            case QuestModel.Param.Status.ClearedHalfway:
            {
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(true);
                
                break;
            }
        //ALL : クエストクリア
            case QuestModel.Param.Status.ClearedComplete:
			{
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(true);
               
                break;
			}
		    default :
		    {
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
		        break;
		    }
            
		}
	}

	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		// Stopping the tween of the same name first keeps repeated calls from stacking animations.
		iTween.StopByName(obj, "NewAnimation");

		// Cycle: snap to scale (1.25, 0.5), spring to 1 over 0.75 s with an elastic ease, then
		// reset the shine animation, wait 1.75 s, snap back in 0.01 s and call NewAnimation again
		// to repeat.
		Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);
		Action animAction = delegate() {
			spriteAnimation.Reset();
			Action loopAction = ()=> {NewAnimation(obj, spriteAnimation);};
			iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", startScale, "islocal", true, "time", 0.01f, "delay", 1.75f, "oncomplete", loopAction));
		};

		obj.transform.localScale = startScale;
		iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", Vector3.one, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", animAction));
	}
}
