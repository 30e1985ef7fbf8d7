using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The areas of a world (the answer of WorldModel.URL holds them in result.areas): each area's
/// state, place on the world map and quest list.
/// </summary>
public class AreaModel : BaseModel
{
	public static string GetImageIconPath(int areaId, string iconName)
	{
		// areaId 12 with icon "a" gives "Area/00000012/a.png".
		return string.Format("Area/{0:D8}/{1}.png", areaId, iconName);
	}

	public static string GetEventImageAssetPath(string imageName)
	{
		return string.Format("Event/{0}.png", imageName);
	}

	[Serializable]
	public class Param
	{
		public enum Status
		{
			Undefined = 0,
			Closed,
			UpdateRequired,
			Lock,
			New,
			Opened,
			Cleared,
			MAX,
			/// <summary>
			/// NEW is the same value as New (4): Undefined is 0, and each following member counts
			/// up to MAX at 7.
			/// </summary>
			NEW = New,
		}

		public enum Difficulty
		{
			Normal = 0,
			Hard,
			Nightmare,
			/// <summary>
			/// Local is the same value as Normal (0).
			/// </summary>
			Local = Normal,
		}

		[Serializable]
		public class CameraSetting
		{
			public Vector3 pos;
			public Vector3 rot;
		}

		[Serializable]
		public class CameraAngle
		{
			public CameraSetting nearCamera = new CameraSetting();
			public CameraSetting distantCamera = new CameraSetting();
		}

		public int areaId;
		public string name = string.Empty;
		public int status;
		public int isEvent;
		public float posX;
		public float posY;
		public bool hasAreaCleard;
		public CameraAngle cameraAngle;
		public QuestListModel.Param questList = new QuestListModel.Param();

		public Status AreaStatus
		{
			// Casts without a check, so an out-of-range number matches no named member.
			get { return (Status)status; }
		}

		public bool IsEvent
		{
			get { return 0 != isEvent; }
		}

		public Vector2 Pos
		{
			get { return new Vector2(posX, posY); }
		}
	}
}
