/*
 * Keeps regen-related effects in step. SyncEffect reacts only to Regen, PartyRegen or
 * PartySPRegen. SyncRegenEffect then gathers the live effect controllers of those statuses on the
 * character, adds the passive regen effect when it is enabled, and replays all of them together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// キャラのエフェクト処理担当クラス
/// </summary>
public class CharacterEffect : MonoBehaviour
{
	private static readonly Refer.Status[] REGEN_STATUS_LIST =new Refer.Status[]
	{
		Refer.Status.Regen,
		Refer.Status.PartyRegen,
		Refer.Status.PartySPRegen,
	};

	public static void SyncEffect(Character character, Refer.Status status)
	{
		// リジェネ関係
		if (Array.Exists(REGEN_STATUS_LIST, s => s == status))
		{
			SyncRegenEffect(character);
		}
	}

	/// <summary>
	/// リジェネ関係エフェクトの同期
	/// </summary>
	public static void SyncRegenEffect(Character character)
	{
		List<EffectController> effectControllerList = new List<EffectController>();

		CharacterStatus[] characterStatusList = character.GetStatusList();
		foreach (CharacterStatus status in characterStatusList)
		{
			// Empty slots in the status list are skipped.
			if (status == null)
				continue;
			Refer.Status statusId = (Refer.Status)status.statusId;
			if (Array.Exists(REGEN_STATUS_LIST, s => s == statusId)
				&& status != null
				&& status.effect != null
				&& !status.effect.IsDestroyed)
			{
				effectControllerList.Add(status.effect);
			}
		}

		PassiveSkillConditionRegen passive = character.GetComponent<PassiveSkillConditionRegen>();
		if (passive != null && passive.isEffectEnabled)
		{
			effectControllerList.Add(passive.effectController);
		}

		// With zero or one effect there is nothing to align, so nothing is replayed; from two
		// upward each is restarted with PlayDefault.
		if (1 < effectControllerList.Count)
		{
			for (int i = 0; i < effectControllerList.Count; ++i)
			{
				effectControllerList[i].PlayDefault();
			}
		}
	}
}
