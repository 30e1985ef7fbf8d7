/*
 * Minimap cursor for an assigned character: it draws only while the character is active, shown on
 * the minimap and not hidden, and it follows the character's posture.
 */
using UnityEngine;

public class CharaPosCursor : MiniMapCursorBase {
	Character parentCharacter;

	public Character ParentCharacter
	{
		get
		{
			return parentCharacter;
		}
		set
		{
			parentCharacter = value;
		}
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
		// 不正な場合は処理しない
		if (null == parentCharacter)
			return;

		// オブジェクトのアクティブ状態変更
		spr.enabled = (parentCharacter.gameObject.activeInHierarchy && parentCharacter.IsDisplayMinimap() && !isHide);
		if (!parentCharacter.gameObject.activeInHierarchy || isHide)
			return;

		// 位置更新
		UpdatePosture( parentCharacter.gameObject );
		// User-controlled characters get a full-size cursor; all others are drawn at 0.75 scale.
		if (parentCharacter.controller != null && parentCharacter.controller.IsUser()) {
			spr.scale = Vector2.one;
		} else {
			spr.scale = Vector2.one * 0.75f;
		}

	}
}
