using System.Collections.Generic;
using UnityEngine;

/// <summary>The kinds of the packets the characters of a co-op game send each other.</summary>
public enum PACKET_TYPE
{
	ACK = 0,
	POSITION,
	TARGET,
	HATE,
	DAMAGE,
	HEAL,
	SP,
	SP_HEAL,
	SP_DAMAGE,
	SP_DISTRIBUTE,
	STATUS,
	STATUS_END,
	SHIELD,
	CHARGE,
	SKILL_TOUCH,
	COLLIDE,
	REMOVE_CARRYING,
	ACTION_SKILL_MOVE,
	PUMPKINBOM_CRUSH,
	SHADOW_CLONE_CRUSH,
	SHADOW_CLONE_FUNNEL_CRUSH,
	SHADOW_CLONE_ROUND_CRUSH,
	SHADOW_CLONE_STAND_CRUSH,
	FAIL_QUEST,
	CLIENT_STATUS,
	CLIENT_ACTION,
	ROOM_LEAVE,
}

/// <summary>The socket of the co-op game's lobby; connected only while a co-op room is open.</summary>
public class KtbWebSocket : Singleton<KtbWebSocket>
{
	bool isConnected;

	public bool IsConnected()
	{
		return isConnected;
	}
}

/// <summary>The socket of a co-op game in progress; connected only while one is.</summary>
public class ValnetixWebSocket : Singleton<ValnetixWebSocket>
{
	bool isConnected;

	public bool IsConnected()
	{
		return isConnected;
	}
}
