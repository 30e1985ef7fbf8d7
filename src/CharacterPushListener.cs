/*
 * Turns overlaps of push colliders into push velocity. On entering or staying, the character's own
 * motion toward the other character is projected and added to that character's PushVelocity. On
 * leaving, a player's IsIgnoreMove is cleared. Both paths ignore colliders without a listener or
 * parent, the character itself, and pairs on the user's team.
 */
using UnityEngine;

/// <summary>
/// キャラクターの押し出し用 当たり判定リスナー
/// </summary>
public class CharacterPushListener :  MonoBehaviour
{
	public Character parentChara;

	// 当たり判定リスナー
	private void OnTriggerEnter( Collider colli )
	{
		Push(colli);
	}

	// 当たり判定リスナー
	public void OnTriggerStay( Collider colli )
	{
		Push(colli);
	}

	// 当たり判定リスナー
	public void OnTriggerExit( Collider colli )
	{
		CharacterPushListener listener = colli.GetComponent<CharacterPushListener>();
		if ( listener == null )
		{
			return;
		}

		// コライダーの親キャラを取得
		Character	opponent = listener.parentChara;
		if ( opponent == null )
		{
			return;
		}

		// 味方チームだったら押し出しない
		{
			// Both characters must share the team and it must be the user team; same-team pairs on
			// any other team still push.
			if ( Singleton<InGameManager>.IsValid()
			  && opponent.TeamID == parentChara.TeamID
			  && opponent.TeamID == Singleton<InGameManager>.I.UserTeamId )
			{
				return;
			}
		}

		// 自分自身なら何もしない
		if ( opponent == parentChara )
		{
			return;
		}

		Player	player = parentChara as Player;
		if ( null != player )
		{
			player.IsIgnoreMove = false;
		}
	}

	/// <summary>
	/// 衝突時処理
	/// </summary>
	public void Push( Collider colli )
	{
		CharacterPushListener listener = colli.GetComponent<CharacterPushListener>();
		if ( listener == null )
		{
			return;
		}

		// コライダーの親キャラを取得
		Character	opponent = listener.parentChara;
		if ( opponent == null )
		{
			return;
		}

		// 味方チームだったら押し出しない
		{
			if ( Singleton<InGameManager>.IsValid()
			  && opponent.TeamID == parentChara.TeamID
			  && opponent.TeamID == Singleton<InGameManager>.I.UserTeamId )
			{
				return;
			}
		}
		// 自分自身なら押し出しなし
		if ( opponent == parentChara )
		{
			return;
		}

		// 押し出し利用フラグがオフ
		if ( ! opponent.IsEnablePush() )
		{
			return;
		}

		// 押し出し力を算出
		Vector3	velocity	= parentChara.MoveDirection * parentChara.MoveSpeed;
		Vector3	direction	= opponent.myTransform.position
							- parentChara.myTransform.position;
				// Flattening keeps the push horizontal. Example: moving along +x at speed 4 with
				// the opponent 2 units ahead gives dot 8, adding (4,0,0).
				direction.y	= 0.0f;

		// 点積を計算し、押し出しの力を計算する
		float dot = Vector3.Dot( velocity, direction );
		if ( dot > 0.0f )
		{
			opponent.PushVelocity += direction.normalized * dot * 0.5f;
		}

		// 無限大加速対策
		Vector3 v = opponent.PushVelocity;
		// A squared length above 100 means a speed above 10, which is cut back to exactly 10 along
		// the same direction.
		if ( v.sqrMagnitude > 100.0f )
		{
			opponent.PushVelocity = opponent.PushVelocity.normalized;
			opponent.PushVelocity *= 10.0f;
		}
	}
}
