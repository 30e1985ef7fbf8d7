/*
 * Shows one collapsible ranking list for one rank type. Open fills the header and wires a
 * StepAsyncScroll to three callbacks here, which create item prefabs, fill each item and page rank
 * data from the server. Equal scores in each fetched page are merged to one rank before display.
 * The expand button or a click on the root switches between ExpandRankList and FoldRankList. These
 * tween the list and the player's own row and then notify m_OnExpand or m_OnFold.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_Point_SingleRankItem : MonoBehaviour
{
	[SerializeField]
	private Refer.RankListType		m_RankType;
	[SerializeField]
	private StepAsyncScroll			m_Scroll;
	[SerializeField]
	private GameObject				m_ItemRoot;
	[SerializeField]
	private UILabel					m_LabelName;
	[SerializeField]
	private GameObject				m_BtnExpand;
	[SerializeField]
	private UI_Point_Item			m_MyRankItem;
	[SerializeField]
	private UIDragScrollView		m_InnerScrollDragView;
	
	public Action<UI_Point_SingleRankItem> m_OnExpand;
	public Action<UI_Point_SingleRankItem> m_OnFold;
	private bool	m_IsExpand;
	/// <summary>
	/// True from the start of an expand or fold until the item-root tween's oncomplete runs;
	/// OnButton ignores toggles while it is set.
	/// </summary>
	private bool 	m_IsTweening;
	
	public UIDragScrollView InnerScrollDragView
	{
		get
		{
			return m_InnerScrollDragView;
		}
	}
	
	public void Open(
		Refer.RankListType type, 
		Action<UI_Point_SingleRankItem> onExpand, 
		Action<UI_Point_SingleRankItem> OnFold,
		Action openComplete)
	{
		m_RankType = type;
		m_IsExpand = false;
		m_LabelName.text = UI_Point.GetRankNameByType(m_RankType);
		m_Scroll.SyncGroupNum = 3;
		m_Scroll.Open<UI_Point_Item, PointRankItemModel>(
			CreatePointItem
			, RefreshPointRankList, AsyncRankList, 
			() => { 
				if (openComplete != null)
				{
					openComplete();
				}
				// The player's own row is filled once the scroll reports open, then hidden until
				// ExpandRankList shows it.
				m_MyRankItem.Open(GlobalDataManager.I.m_Player, m_RankType);
				m_MyRankItem.gameObject.SetActive(false);
			});
		m_Scroll.DisableStepAsync();
	}
	
	public void Start()
	{
		// The list stays hidden until first expanded; FoldRankList hides it again once its tween
		// ends.
		m_Scroll.gameObject.SetActive(false);
	}
	
	private UI_Point_Item CreatePointItem()
	{
		GameObject obj = CNFeatureManager.I.InstantiateWithParent(
			"Resources_CN/UI/Prefabs/Point/UI_Point_Item",
			m_ItemRoot.transform);
		//attach with sync scroll
		UI_Point_Item item = obj.GetComponent<UI_Point_Item>();
		item.ScrollView = m_Scroll.ScrollView;
		return item;
	}
	
	private void RefreshPointRankList(UI_Point_Item item, PointRankItemModel data)
	{
		if (item == null)
		{
			return;
		}
		if (data == null)
		{
			return;
		}
		item.Open(data, m_RankType);
	}
		
	private void AsyncRankList(StepAsyncScroll.AsyncCompleted<PointRankItemModel> onAsyncCompleted, int rankBase, int num)
	{
		// Blocks UI input while the request is in flight; both response branches clear it.
		UIManager.I.CommonUI.FrontalCollider = true;
		PointRankModel.SenderParam param = new PointRankModel.SenderParam();
		param.rankBase = rankBase;
		param.rankNum = num;
		param.rankType = (int)m_RankType;
		NetworkManager.I.Request<PointRankModel.SenderParam, PointRankModel>(
			"/ajax/ranking/listuser",
			param,
			(ret) => {
				UIManager.I.CommonUI.FrontalCollider = false;
				if (ret.Error == App.Network.Error.None)
				{
					ret.result.SetupPointRankItems(m_RankType);
					ResortForSameRankScore(ret.result.userPointList);
					if (onAsyncCompleted != null)
					{
						onAsyncCompleted(ret.result.userPointList);
					}
				}
				else
				{
					UIManager.I.CommonUI.OpenDialog(				
						Dialog.Type.OK,
						(App.Network.Error)ret.error);
					if (onAsyncCompleted != null)
					{
						// On error the scroll still gets its callback, but with null instead of a
						// list.
						onAsyncCompleted(null);
					}
				}
			});
	}
	
	/// <summary>
	/// Walks the list in order and copies the previous entry's rank onto any entry whose point
	/// count equals the previous one's. Because the previous entry may itself have been rewritten,
	/// a run of ties shares its first rank: points 500, 500, 500, 400 with ranks 1, 2, 3, 4 become
	/// 1, 1, 1, 4. Only neighbouring entries are compared, and lists of zero or one entry are left
	/// alone.
	/// </summary>
	private void ResortForSameRankScore(List<PointRankItemModel> pointdList)
	{
		if (pointdList == null ||
		    pointdList.Count <= 1)
		{
			return;
		}
		PointRankItemModel previews = null;
		foreach(PointRankItemModel pointModel in pointdList)
		{
			if (previews == null)
			{
				previews = pointModel;
				continue;
			}
			if (pointModel.pointInfo.pointNum == previews.pointInfo.pointNum)
			{
				//reset rank info with previews player
				pointModel.pointInfo.pointRank = previews.pointInfo.pointRank;
			}
			previews = pointModel;
		}
	}
	
	public void ExpandRankList()
	{
		m_IsTweening = true;
		m_Scroll.gameObject.SetActive(true);
		Action onFinish = ()=>{
			//UIの位置を戻す
			m_ItemRoot.transform.localPosition = new Vector3(0, 280, 0);
			m_Scroll.ResetScroll();
			m_IsTweening = false;	
		};
		// MoveFrom puts the item root at local y 900 and slides it back to its current position
		// over 0.5 s. When that ends, onFinish snaps it to (0, 280, 0) and resets the scroll.
		iTween.MoveFrom(
		    m_ItemRoot, 
		    iTween.Hash("y", 900, "islocal", true, "oncomplete", onFinish, "time", 0.5f));
		m_MyRankItem.gameObject.SetActive(true);
		iTween.MoveFrom(
		    m_MyRankItem.gameObject, 
		    iTween.Hash("y", 900, "islocal", true, "time", 0.5f));
		iTween.RotateTo(
		    m_BtnExpand, 
		    iTween.Hash(
			"target", m_BtnExpand, 
			"rotation", new Vector3(0.0f, 0.0f, 90), "time", 0.5f));
		if (m_OnExpand != null)
		{
			m_OnExpand(this);
		}
		m_IsExpand = true;
	}
	
	public void FoldRankList()
	{
		m_IsTweening = true;
		//collider need to disable when tweener start.
		//avoid other view scroll event catch after fold tween start.
		Action onFinish = ()=>{
			//UIの位置を戻す
			m_ItemRoot.transform.localPosition = new Vector3(0, 280, 0);
			m_Scroll.gameObject.SetActive(false);
			m_IsTweening = false;	
		};
		// Slides the item root to local y 750 in 0.4 s; the scroll is hidden only in onFinish,
		// after the slide ends.
		iTween.MoveTo(
		    m_ItemRoot, 
		    iTween.Hash("y", 750, "islocal", true, "oncomplete", onFinish, "time", 0.4f));
		
		//fit to wrong scroll position after screen resize
		Transform myRankTrans = m_MyRankItem.transform;
		UIWidget widget = m_MyRankItem.GetComponent<UIWidget>();
		Vector3 fromPos = myRankTrans.localPosition;
		Vector3 toPos = new Vector3(fromPos.x, 450, fromPos.z);
		// Driven from 0 to 1 over 0.2 s: at factor 0.5 the row is half transparent and halfway
		// from its start toward local y 450.
		Action<float> fold = (factor)=>{
			widget.alpha = Mathf.Lerp(1.0f, 0, factor);
			myRankTrans.localPosition = Vector3.Lerp(fromPos, toPos, factor);
		};
		Action foldComplete = () => {
			m_MyRankItem.gameObject.SetActive(false);
			//UIの位置を戻す
			myRankTrans.localPosition = Vector3.zero;
			widget.alpha = 1.0f;
		};
		iTween.ValueTo(
			m_MyRankItem.gameObject,
			iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.2f, "onupdate", fold, "oncomplete", foldComplete));
		
		//close btn rotate back
		iTween.RotateTo(
		    m_BtnExpand, 
		    iTween.Hash(
			"target", m_BtnExpand, 
			"rotation", new Vector3(0.0f, 0.0f, -90), "time", 0.5f));
		if (m_OnFold != null)
		{
			m_OnFold(this);
		}
		m_IsExpand = false;
	}
	
	private void ViewBonus()
	{
		UI_Point.OpenPointBonus(m_RankType);
	}
	
	public void OnButton(GameObject gObj)
	{
		switch (gObj.name)
		{
		case "Button (Expand)":
			if (m_IsTweening) return;
			if (m_IsExpand)
			{
				FoldRankList();
			}
			else
			{
				ExpandRankList();
			}
			break;
		case "Button (View Rank Bonus)":
			ViewBonus();
			break;
		}
		// A click on the root object itself also toggles. If the same click already matched the
		// expand button, m_IsTweening is set and this second toggle is skipped.
		if (gObj.Equals(gameObject))
		{
			if (m_IsTweening) return;
			if (m_IsExpand)
			{
				FoldRankList();
			}
			else
			{
				ExpandRankList();
			}
		}
	}
}
