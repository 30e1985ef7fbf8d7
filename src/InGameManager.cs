using System.Collections.Generic;
using UnityEngine;

public class InGameManager : Singleton<InGameManager>
{
	public class Data
	{
	}

	public class Enemy
	{
	}

	public class TreasureBox
	{
	}

	public class Result
	{
	}

	public class Stage
	{
	}

	public class AppearPlayerInfo
	{
	}

	public class Door
	{
	}

	public class SaveData
	{
	}

	public enum LogoType
	{
	}

}
