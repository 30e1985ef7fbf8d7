/*
 * A trigger volume on the stage that reports characters entering it to StageManager, chosen by its
 * event ID. With an ID other than -1 it registers in Start, and OnTriggerEnter uses the ID to pick
 * which colliders count: the three reserved IDs select target, boss enemy or any-of-three checks,
 * and every other ID uses the player check plus an attack-layer hook. A match goes through
 * TouchCharacter, which notifies StageManager and sets IsTouchTrigger and TouchCharacterTypeValue.
 * It may also broadcast the local character's position once in a coop room. LateUpdate clears
 * IsTouchTrigger, so the flag only lasts until the end of the frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageEvent : StageObject
{
	/// <summary>
	/// Reserved IDs that select the touch rule in OnTriggerEnter; any other ID except -1 falls
	/// through to the player rule.
	/// </summary>
	public const int TargetTouchEventId = 9996;
	public const int CharacterTouchEventId = 9997;
	public const int EnemyTouchEventId = 9998;
	public const int PlayerTouchEventId = 9999;

	/// <summary>
	/// Kind of collider behind the latest touch; None means nothing matched and TouchCharacter
	/// ignores it.
	/// </summary>
	public enum TouchCharacterType{
		None,
		Player,
		Enemy,
		Target,
		Max
	};
	
	[System.Serializable]
	public class SaveData
	{
		public string name = string.Empty;
		public int eventID = -1;
		public Vector3	position = Vector3.zero;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 scale = Vector3.one;
		
		/// <summary>
		/// Copies the name, the ID, the world position and rotation, and the local scale, so scale
		/// is relative to the parent while position is not.
		/// </summary>
		public void SetParam(StageEvent ev)
		{
			name = ev.name;
			eventID = ev.EventID;
			position = ev.myTransform.position;
			rotation = ev.myTransform.rotation;
			scale = ev.myTransform.localScale;
		}
	}

	[SerializeField]
	int	eventID = -1;
	int generalPropertys = 0;
	public int EventID {
		get {
			return eventID;
		}
		set {
			eventID = value;
		}
	}

	public bool IsTouchTrigger
	{
		get;
		protected set;
	}
	
	public TouchCharacterType TouchCharacterTypeValue
	{
		get;
		protected set;
	}

	/// <summary>
	/// Set only after a broadcast returns without throwing, so each instance sends at most one
	/// successful packet.
	/// </summary>
	bool alreadySendPacket = false;

	// Use this for initialization
	protected	override void	Start ()
	{
		base.Start();
		
		if (eventID != -1)
		{
			Singleton<StageManager>.I.OnStartEvent( this );
		}
		
		// Reset here because the auto-property starts as the enum's first value anyway, but a
		// later touch overwrites it.
		TouchCharacterTypeValue = TouchCharacterType.None;
	}
	
	// Update is called once per frame
	protected	override void	Update ()
	{
		base.Update();
	}
	
	protected	override void	LateUpdate ()
	{
		// Cleared before base.LateUpdate, so the flag raised by a touch only stays visible until
		// this point in the frame.
		IsTouchTrigger = false;
		
		base.LateUpdate();
	}
	
	protected virtual void OnTriggerEnter( Collider collider )
	{
		if (eventID != -1)
		{
			//キャラクター操作イベント
			if( eventID == CharacterTouchEventId )
			{
				TouchCharacterType characterType = TouchCharacterType.None;

				// Checks run in priority order: a collider with a positive TargetId counts as
				// Target even if it would also pass the player or boss check.
				if (IsTouchTarget(collider))
				{
					characterType = TouchCharacterType.Target;
				}
				else if (IsTouchPlayer(collider))
				{
					characterType = TouchCharacterType.Player;
				}
				else if (IsTouchEnemy(collider))
				{
					characterType = TouchCharacterType.Enemy;
				}

				TouchCharacter(collider, characterType);
			}
			//自分に最も近いターゲット操作イベント
			else if( eventID == TargetTouchEventId )
			{
				if (IsTouchTarget(collider))
				{
					TouchCharacter(collider, TouchCharacterType.Target);
				}
			}
			//ボス操作イベント
			else if( eventID == EnemyTouchEventId )
			{
				if (IsTouchEnemy(collider))
				{
					TouchCharacter(collider, TouchCharacterType.Enemy);
				}
			}
			//プレイヤー操作イベント
			else
			{
				if (IsTouchPlayer(collider))
				{
					TouchCharacter(collider, TouchCharacterType.Player);
				}
				
				//攻撃ならイベント拡張
				if (LayerMask.NameToLayer("PlayerAction") == collider.gameObject.layer)
				{
					Singleton<StageManager>.I.OnAttackEvent( this );
				}
			}
		}
	}
	
	/// <summary>
	/// プレイヤーキャラクターか
	/// </summary>
	protected virtual bool IsTouchPlayer( Collider collider )
	{
		// Needs one of three layers and a Player component that is not an enemy; a matching layer
		// without a Player component fails.
		if ((LayerMask.NameToLayer("Player") == collider.gameObject.layer) ||
		    (LayerMask.NameToLayer("CharacterIgnore") == collider.gameObject.layer) ||
		    (LayerMask.NameToLayer("Telepo") == collider.gameObject.layer))
		{
			Player chara = collider.gameObject.GetComponent<Player>();
			if ((null != chara) && (false == chara.IsEnemy()))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// ターゲットになり得るキャラクターか
	/// </summary>
	protected virtual bool IsTouchTarget( Collider collider )
	{
		if ((LayerMask.NameToLayer("Monster") == collider.gameObject.layer) ||
		    (LayerMask.NameToLayer("Player") == collider.gameObject.layer))
		{
			Monster monster = collider.gameObject.GetComponent<Monster>();
			// A Monster counts only when it is an enemy with TargetId above 0; otherwise any
			// Player with TargetId above 0 counts.
			if ((null != monster) && monster.IsEnemy() && (0 < monster.TargetId))
			{
				return true;
			}
			Player player = collider.gameObject.GetComponent<Player>();
			if ((null != player) && (0 < player.TargetId))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// 敵キャラクターか
	/// </summary>
	protected virtual bool IsTouchEnemy( Collider collider )
	{
		if (LayerMask.NameToLayer("Monster") == collider.gameObject.layer)
		{
			Monster monster = collider.gameObject.GetComponent<Monster>();
			if ((null != monster) && (monster.IsEnemy()))
			{
				// Only enemy monsters whose data reports a boss qualify; ordinary enemies return
				// false.
				if (monster.stageEnemyData.data.IsBoss())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// キャラクターに触れた
	/// </summary>
	protected virtual void TouchCharacter( Collider collider, TouchCharacterType type )
	{
		// None is dropped here, so StageManager sees no touch and the flag and type stay
		// unchanged.
		if (type == TouchCharacterType.None)
		{
			return;
		}
		
		Singleton<StageManager>.I.OnTouchEvent( this );
		
		IsTouchTrigger = true;
		TouchCharacterTypeValue = type;
		
		SendOnTouchEventPacket(collider);
	}

	/// <summary>
	/// Sends only from a connected coop client that is not the room owner, and only when the
	/// collider belongs to the local player character.
	/// </summary>
	void SendOnTouchEventPacket(Collider collider)
	{
		if (alreadySendPacket)
			return;

		if (!Singleton<CoopManager>.I.IsCoop)
			return;

		if (Singleton<CoopManager>.I.IsRoomOwner())
			return;

		if (!Singleton<KtbWebSocket>.I.IsConnected())
			return;


		StageObject stageobj = collider.gameObject.GetComponent<StageObject>();
		if (stageobj == null)
			return;


		if (Singleton<CharacterManager>.I.myChara != stageobj)
		{
			return;
		}

		Coop_Model_Position position = new Coop_Model_Position();
		position.position = stageobj.myTransform.position;
		// Only the yaw angle is sent as the direction.
		position.direction = stageobj.myTransform.rotation.eulerAngles.y;
		position.dest_object_id= Singleton<StageManager>.I.GetStageObjectId(stageobj);

		// A thrown exception is swallowed and leaves alreadySendPacket false, so a later touch
		// tries again.
		try{
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(position, position.GetType(), true, null);
			alreadySendPacket = true;
		}catch(System.Exception)
		{
		}
	}
	
	/// <summary>
	/// オブジェクトの破棄
	/// </summary>
	void DestroyObject( int eventeId )
	{
		// Destroys every object StageManager lists under the given event ID.
		List<StageObject> objs = Singleton<StageManager>.I.GetObjects( eventeId );
		foreach( StageObject obj in objs )
		{		
			GameObject.Destroy( obj.gameObject );
		}
	}
	
	/// <summary>
	/// 自分自身の破棄
	/// </summary>
	void DestroyMyself()
	{
		GameObject.Destroy( this.gameObject );
	}
}
