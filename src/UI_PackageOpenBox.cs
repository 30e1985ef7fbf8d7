using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the gift boxes received from the present box one after the other: each box shows its
/// title and reward icons, a tap opens the next, and after the last the caller goes on.
/// </summary>
public class UI_PackageOpenBox : FeatureBase
{
	/// <summary>One box to open: its title and what it holds.</summary>
	public class RewardPackage
	{
		public string title;
		public List<VipRewardTemplate> rewards = new List<VipRewardTemplate>();
	}

	[SerializeField]
	UILabel m_LabelTitle;

	[SerializeField]
	GameObject m_RewardContent;

	List<RewardPackage> m_Packages = new List<RewardPackage>();
	List<UI_VipIcon> m_Icons = new List<UI_VipIcon>();
	Action m_OnComplete;
	int m_Index;

	public void Init()
	{
		m_Packages.Clear();
		m_OnComplete = null;
		m_Index = 0;
		gameObject.SetActive(false);
	}

	public void Open(List<RewardPackage> packages, Action onComplete, bool isPresent)
	{
		m_Packages = packages;
		m_OnComplete = onComplete;
		m_Index = 0;
		gameObject.SetActive(true);
		ShowPackage();
	}

	public void CleanAssets()
	{
		foreach (UI_VipIcon icon in m_Icons)
		{
			if (icon != null)
			{
				Destroy(icon.gameObject);
			}
		}
		m_Icons.Clear();
	}

	void ShowPackage()
	{
		CleanAssets();
		RewardPackage package = m_Packages[m_Index];
		m_LabelTitle.text = package.title;
		for (int i = 0; i < package.rewards.Count; i++)
		{
			UI_VipIcon icon = CNFeatureManager.I.AppendUI<UI_VipIcon>("UI_VipIcon", m_RewardContent.transform, null);
			icon.transform.localPosition = new Vector3(-210 + (i % UI_VipDetailPage.COLUMN_NUM) * 140, -65 - (i / UI_VipDetailPage.COLUMN_NUM) * 140, 0f);
			icon.Open(package.rewards[i], false, null);
			m_Icons.Add(icon);
		}
	}

	void OnButton(GameObject buttonObj)
	{
		m_Index++;
		if (m_Index < m_Packages.Count)
		{
			ShowPackage();
			return;
		}
		gameObject.SetActive(false);
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
	}
}
