using UnityEngine;
using Spine;
using System;
using System.Collections.Generic;
using AISystem.AI;
using UI.Common;
using dbg = DebugXml.Logger;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class CompleteQuest : BaseAction
	{
		/// <summary>事前条件のみのクリアを行うか</summary>
		public bool isSimple = false;


		public CompleteQuest()
		{
		}

		#region implemented abstract members of BaseAction

		public override void OnEnter()
		{
			// In the download scene the quest is regenerated through the server instead of being
			// completed on the stage.
			if (GlobalDataManager.I.DL_DownloadScene)
			{
				RequestQuest();
			}
			else 
			{
				if (isSimple)
				{
					StageManager.I.CompleteMissionSimple();
				}
				else
				{
					StageManager.I.CompleteMission();
				}
			}

			Finish();
		}

		#endregion



		/// <summary>
		/// Requests a newly generated quest and, on success, rebuilds the current deck from the
		/// returned units and moves on to the in-game scene.
		/// </summary>
		public static void RequestQuest()
		{
			// Blocks input with the front collider until the response arrives; both result
			// branches clear it first.
			UIManager.I.CommonUI.FrontalCollider = true;

			//再生成の場合はサーバ通信を行わない。
			NetworkManager.I.m_IsOnlineMode = false;
			NetworkManager.I.Request<DownLoadQuestGenerateModel>("ajax/randquest/genrandquest",
				delegate(DownLoadQuestGenerateModel ret)
				{
					UIManager.I.CommonUI.FrontalCollider = false;

					if (ret.Error == Error.None)
					{
						GlobalDataManager.I.m_CurrentGeneratedQuest = ret.result.questinfo;
		
						GlobalDataManager.I.m_Player.CurrentDeck = new DeckModel.Param();
						DeckModel.Param deck = GlobalDataManager.I.m_Player.CurrentDeck;
						deck.units = new List<UnitModel.Param> ();
						for (int i=0; i<ret.result.units.Count; ++i)
						{
							UnitModel.Param unitParam = ret.result.units[i];
							// Each unit's order is set to its index in the response, so the deck
							// keeps the server's order.
							unitParam.order = i;
							deck.units.Add (unitParam);
						}
						
						GlobalDataManager.I.m_HelperInfo = null;

						//リソースを全て削除
						ResourceManager.I.CheckRemoveAllAsset(false);

						//画面遷移開始
						SceneManager.ChangeOutGame (OutGameManager.Scene.GoToInGame);
					}
					else
					{
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo,ret.Error , delegate(Dialog.Result sel) {
							if(sel == Dialog.Result.Yes)
							{
								// Answering Yes retries the whole request, including the input
								// block; No goes to the fatal scene.
								RequestQuest();
							}
							else
							{
								SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
							}
						});
					}
				},
				string.Empty,
				0,
				false);
		}


	}
}
