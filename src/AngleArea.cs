using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fan on the ground around its owner: degree wide about the owner's facing, radius long. It
/// tells which characters and placed objects stand inside it; a growing circle widens its radius to
/// endValue, and it fades away when erased.
/// </summary>
public class AngleArea : MonoBehaviour
{
	[System.NonSerialized]
	public Character owner;
	public Color color = Color.white;
	public float degree = 360.0f;
	public float radius;
	public float endValue;

	/// <summary>Everyone but the owner itself.</summary>
	public System.Func<Character, Character, bool> FilterOwner
	{
		get { return (areaOwner, chara) => areaOwner != chara; }
	}

	bool IsInside(Vector3 position, float extraRadius)
	{
		Vector3 diff = position - transform.position;
		diff.y = 0.0f;
		if (diff.magnitude > radius + extraRadius)
		{
			return false;
		}
		if (degree >= 360.0f || diff.sqrMagnitude <= 0.0001f)
		{
			return true;
		}
		Vector3 forward = transform.forward;
		forward.y = 0.0f;
		return Vector3.Angle(forward, diff) <= degree * 0.5f;
	}

	public bool IsInside(Character.ExtWeakPointInfo ext)
	{
		return ext.transform != null && IsInside(ext.transform.position, ext.radius);
	}

	public void GetCharactersInside(ref List<Character> result, System.Func<Character, Character, bool> filter)
	{
		if (!Singleton<CharacterManager>.IsValid())
		{
			return;
		}
		foreach (Character chara in Singleton<CharacterManager>.I.characters)
		{
			if (chara == null || chara.IsDead() || (filter != null && !filter(owner, chara)))
			{
				continue;
			}
			if (IsInside(chara.myTransform.position, chara.GetRadius()))
			{
				result.Add(chara);
			}
		}
	}

	public List<Character> GetCharactersInside(System.Func<Character, Character, bool> filter)
	{
		List<Character> result = new List<Character>();
		GetCharactersInside(ref result, filter);
		return result;
	}

	public void GetPlacementObjectsInside(ref List<PlacementObject> result, System.Func<Character, PlacementObject, bool> filter)
	{
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}
		foreach (StageObject so in Singleton<StageManager>.I.stageObjects)
		{
			PlacementObject po = so as PlacementObject;
			if (po == null || po.IsDead() || (filter != null && !filter(owner, po)))
			{
				continue;
			}
			if (IsInside(po.transform.position, po.GetRadius()))
			{
				result.Add(po);
			}
		}
	}

	void OnUpdateCreateRadius(float value)
	{
		radius = endValue * value;
		transform.localScale = Vector3.one * radius;
	}

	void OnUpdateErase(float value)
	{
		color.a = 1.0f - value;
	}

	void OnCompleteErase()
	{
		Destroy(gameObject);
	}
}
