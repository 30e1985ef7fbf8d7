/*
 * Closes the open UI, replaces the current world, area, location, quest and generated-quest data
 * with new empty Param objects, and then runs the global soft reset.
 */
using UnityEngine;
using System;
using XeSys;

public class UI_Reset : UIController
{
	public override void Open( Action<bool> onComplete )
	{
		//--------------
		//一旦UIをすべて非表示にする
		//--------------
		if( Singleton<OutGameManager>.I.Menu != null )
		{
			Singleton<OutGameManager>.I.Menu.CloseAll();
		}
		Singleton<UIManager>.I.CommonUI.CloseAll();
		
		//--------------
		//GlobalDataを全クリアする
		//--------------
		Singleton<GlobalDataManager>.I.m_CurrentWorld = new WorldModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentArea = new AreaModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentLocation = new LocationModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentQuest = new QuestModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
		
		//--------------
		//外部へ完了処理
		//--------------
		if( onComplete != null )
		{
			// The caller is notified before FrontalCollider is cleared and before SoftReset runs,
			// so the callback sees the emptied current data but not the reset state.
			onComplete( true );
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		//--------------
		//Data初期化
		//--------------
		Singleton<GlobalDataManager>.I.SoftReset();
	}
}
