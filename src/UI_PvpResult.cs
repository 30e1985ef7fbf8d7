/*
 * Shows the animated result screen after a PvP match. Open stores the outcome, resets the panels,
 * resolves a bust image for each returned card from the player's stock cards and loads those
 * images asynchronously. When loading finishes, the callback starts the Open_Impl coroutine.
 * Open_Impl then plays its phases in order: the win/lose banner, the rank panel, the optional
 * rank-up effect, the companion list, the counted-up rewards and the drop grid. Between phases it
 * polls the shared next_wait flag. Tween and effect completion callbacks clear that flag, and so
 * does the background button in OnButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using XeSys;

public class UI_PvpResult : MonoBehaviour
{
#region SerializeField
	[SerializeField] GameObject		m_cWinObj;
	[SerializeField] GameObject		m_cLoseObj;

	[SerializeField] GameObject		m_cRandkParent;
	[SerializeField] GameObject		m_cRankUpParent;
	[SerializeField] GameObject		m_cRankNoneParent;
	[SerializeField] UILabel		m_cLabelRankNow;
	[SerializeField] UILabel		m_cLabelRankBefore;
	[SerializeField] GameObject		m_cRankBefore;
	[SerializeField] UILabel		m_cLabelRankAfter;
	[SerializeField] GameObject		m_cRankAfter;
	
	[SerializeField] UILabel		m_cLabelGold;
	[SerializeField] GameObject		m_cGold;
	[SerializeField] UILabel		m_cLabelSoul;
	[SerializeField] GameObject		m_cSoul;
	[SerializeField] UILabel		m_cLabelArena;
	[SerializeField] GameObject		m_cArena;

	[SerializeField] GameObject		m_cDropParent;
	[SerializeField] GameObject		m_cDropItemParent;
	[SerializeField] UISprite		m_cBackground;

	[SerializeField] GameObject							m_cCharacterParent;
	[SerializeField] List<GameObject>					m_lstResultCharaListItemParents;
	[SerializeField] List<UI_ResultLoveListItem>		m_lstResultLoveListItems;

	[SerializeField] GameObject						m_cButton;
#endregion

#region member variable
	/// <summary>
	/// Server result for this match. Open must set it before Open_Impl reads it.
	/// </summary>
	PvpCompleteModel.Param							result = null;
	/// <summary>
	/// Rank before the match. Comparisons with result.pvp_user_status.pvp_rank treat a smaller new
	/// number as a rank-up; for example, 15 before and 9 after takes the rank-up branch.
	/// </summary>
	private int										m_iNowPvpRank = 0;

	private bool									m_bIsWin = false;
	enum STATE_RESULT
	{
		START = 0,
		RANK,
		GOLD,
		SOUL,
		DROP,
		LOVE,
	}
	/// <summary>
	/// Within this class, state is only set to START and then advanced once to RANK.
	/// </summary>
	STATE_RESULT state = STATE_RESULT.START;
	private List<UI_ResultDropItem.DropItemInfo>	m_lstDropItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	private List<UI_ResultDropItem>					m_lstResultDropItems = new List<UI_ResultDropItem>();

	private List<string>							m_lstCharaImagePaths = new List<string>();
	private List<Texture2D>							m_lstCharaImages = new List<Texture2D>();
	
	/// <summary>
	/// Shared gate for every phase wait in Open_Impl. A phase sets it true, a completion callback
	/// or the background button clears it, and the coroutine polls it each fixed update.
	/// </summary>
	bool											next_wait = false;
#endregion

#region property
#endregion
	
#region public method
	/// <summary>
	/// Parents this object under the UI root, resets its position and scale, and hides every panel
	/// that later phases reveal. The animation itself starts only in the image-load callback.
	/// </summary>
	public void Open( bool iswin, int pvp_rank, PvpCompleteModel.Param res )
	{
		m_bIsWin = iswin;
		m_iNowPvpRank = pvp_rank;
		result = res;
		this.transform.parent = Singleton<UIManager>.I.UIRoot.transform;
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;
		m_cRankUpParent.SetActive(false);
		m_cRankNoneParent.SetActive(false);
		m_cRankBefore.SetActive(false);
		m_cRankAfter.SetActive(false);
		m_cGold.SetActive(false);
		m_cSoul.SetActive(false);
		m_cArena.SetActive(false);
		m_cDropParent.SetActive(false);
		m_cCharacterParent.SetActive(false);
		m_cButton.SetActive(false);

		m_lstCharaImagePaths.Clear();
		// Adds one path per returned card, in result.user_card order, so image index i later
		// matches card i. A card with no stock match gets an empty path.
		foreach( QuestCompleteModel.UserCard card in result.user_card )	// ボスを消去する前の情報を使いたい
		{
			var	selected_list = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where( c => c.ucId == card.before.ucId );
			var	path = selected_list.Count() <= 0 ? string.Empty : selected_list.First().GetImagePath( CardModel.Param.ImageKind.Bust );
			m_lstCharaImagePaths.Add( path );
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest( m_lstCharaImagePaths, this,
		delegate( AssetsModel retAssets ) {
			m_lstCharaImages.Clear();
			foreach( string path in m_lstCharaImagePaths )
			{
				// The callback looks up each loaded asset by its path and keeps the list order.
				// This lets Open_Impl pass m_lstCharaImages[i] together with result.user_card[i].
				m_lstCharaImages.Add( retAssets.results[path].asset as Texture2D );
			}
			StartCoroutine( Open_Impl() );
		},
		true/* request.isSkip */, false, true );
	}
	
	IEnumerator Open_Impl()
	{
		// 最初から進んでしまうのを防止する
		System.Action		func_to_advance_phase = delegate() {
			next_wait = false;
		};
		
		state = STATE_RESULT.START;
		
		//--------------
		//外部よりパラメータを取得して、表示をセットアップする
		//--------------
		state++;
		next_wait = false;
		// Stays true only when every returned card either has no stock match or passes
		// isMajorCharacter(). The first card that fails both tests sets it false.
		bool	Only_broken = true;	// ボスを撃破したか
		for( int i = 0; i < result.user_card.Count; i++ )	// ボスを消去する前の情報を使いたい
		{
			var c = result.user_card[i];
			var	selected_list = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where( _c => _c.ucId == c.before.ucId );
			// FirstOrDefault() gives null when no stock card matches, which the null check on the
			// next line skips.
			var card = selected_list.FirstOrDefault();
			if( (card == null) || card.isMajorCharacter() )	continue;
			Only_broken = false;
			break;
		}
		// In that case the background is resized and the drop area is moved down by 70. The
		// companion list is also skipped further below.
		if( Only_broken )	// ボスを撃破していない場合
		{
			//--------------
			//結果表示パターンとして、ボスを撃破していない場合ドロップエリアを大きくしたものの位置調整
			//戦闘時はボス戦スキップの場合はないのでボスを監禁したパターンで確認
			//--------------
			m_cBackground.height = 430;
			m_cDropParent.transform.localPosition = new Vector3(0,-70,0);
		}
		yield return new WaitForFixedUpdate();
		
		//--------------
		//WIN/LOSEのエフェクトを表示する
		//--------------
		if( m_bIsWin )
		{
			m_cWinObj.SetActive(true);
			m_cLoseObj.SetActive(false);
			next_wait = true;
			System.Action action = delegate(){
				next_wait = false;
			};
			Vector3 Pos		= m_cWinObj.transform.localPosition;
			Vector3 PosFrom	= m_cWinObj.transform.localPosition + Vector3.up * 320f;
			// MoveFrom animates the banner in from 320 units above over one second. The oncomplete
			// action clears next_wait and ends the loop below.
			iTween.MoveFrom( m_cWinObj, iTween.Hash("position", PosFrom, "time", 1.0f, "oncomplete", action) );
			while( next_wait )
			{
				yield return new WaitForFixedUpdate();
			}
			// Resets the banner to the position captured before the tween started.
			m_cWinObj.transform.localPosition = Pos;// 位置を戻す
		}
		else
		{
			m_cWinObj.SetActive(false);
			m_cLoseObj.SetActive(true);
			next_wait = true;
			System.Action action = delegate(){
				next_wait = false;
			};
			Vector3 Pos		= m_cLoseObj.transform.localPosition;
			Vector3 PosFrom	= m_cLoseObj.transform.localPosition + Vector3.up * 320f;
			iTween.MoveFrom( m_cLoseObj, iTween.Hash("position", PosFrom, "time", 1.0f, "oncomplete", action) );
			while( next_wait )
			{
				yield return new WaitForFixedUpdate();
			}
			m_cLoseObj.transform.localPosition = Pos;// 位置を戻す
		}

		//--------------
		//ランキングを表示する
		//--------------
		if( m_iNowPvpRank > result.pvp_user_status.pvp_rank )
		{
			m_cRankUpParent.SetActive(true);
			m_cRankNoneParent.SetActive(false);
			
			m_cLabelRankAfter.color = Color.red;
			m_cRankBefore.SetActive( true );
			m_cLabelRankBefore.text = string.Empty + m_iNowPvpRank;
			m_cRankAfter.SetActive( true );
			m_cLabelRankAfter.text = string.Empty + m_iNowPvpRank;
			
			next_wait = true;
			System.Action action = delegate(){
				next_wait = false;
			};
			Vector3 Pos		= m_cRankUpParent.transform.localPosition;
			Vector3 PosFrom	= m_cRankUpParent.transform.localPosition + Vector3.right * 1280f;
			// Slides the panel in from 1280 units to the right over half a second. The shared wait
			// loop after this if/else covers both branches.
			iTween.MoveFrom( m_cRankUpParent, iTween.Hash("position", PosFrom, "time", 0.5f, "oncomplete", action) );
			
		}
		else
		{
			m_cRankUpParent.SetActive(false);
			m_cRankNoneParent.SetActive(true);

			m_cLabelRankNow.text = string.Empty + result.pvp_user_status.pvp_rank;
			
			next_wait = true;
			System.Action action = delegate(){
				next_wait = false;
			};
			Vector3 Pos		= m_cRankNoneParent.transform.localPosition;
			Vector3 PosFrom	= m_cRankNoneParent.transform.localPosition + Vector3.right * 1280f;
			iTween.MoveFrom( m_cRankNoneParent, iTween.Hash("position", PosFrom, "time", 0.5f, "oncomplete", action) );
		}
		while( next_wait )
		{
			yield return new WaitForFixedUpdate();
		}
		// パターン毎の後処理
		if( m_iNowPvpRank > result.pvp_user_status.pvp_rank )
		{
			m_cLabelRankAfter.text = string.Empty + result.pvp_user_status.pvp_rank;
		}
		else
		{
			m_cLabelRankNow.text = string.Empty + result.pvp_user_status.pvp_rank;
		}

		//--------------
		//ランキングアップであれば、SEと演出を被せる
		//--------------
		if( m_iNowPvpRank > result.pvp_user_status.pvp_rank )
		{
			Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Rankup ,false);
			var			prefab = Resources.Load("Resources_CN/Logo/Prefabs/logo_PaiMingUP")as GameObject;
			GameObject	instance = Instantiate(prefab) as GameObject;
			UI_PvpRankUp	p = instance.GetComponent<UI_PvpRankUp>();

			p.transform.parent = this.transform;
			p.transform.localPosition = Vector3.zero;
			p.transform.localScale = Vector3.one;
			// The effect's completion callback both releases the wait and destroys the instance.
			// next_wait is set after the callback is assigned. When there is no rank-up, next_wait
			// is already false, so the loop below does not wait.
			p.m_cOnComplete = ( delegate()
			{
				next_wait = false;
				Destroy(instance);
			});
			next_wait = true;
		}
		while( next_wait )
		{
			yield return new WaitForFixedUpdate();
		}
		//--------------
		//仲間の一覧を表示する
		//--------------
		if( !Only_broken )	// + ボスを撃破した場合
		{
			m_cCharacterParent.SetActive(true);
			// Hides every slot first, so that only filled slots and padding slots show afterwards.
			for( int l = 0; l < m_lstResultCharaListItemParents.Count; l++ )
			{
				// リストを消灯する
				m_lstResultCharaListItemParents[l].SetActive( false );
			}
			// l_index counts the slots actually filled. It can fall behind i, which is why images
			// are indexed by i and slots by l_index.
			int	l_index = 0;
			for( int i = 0; i < result.user_card.Count; i++ )	// ボスを消去する前の情報を使いたい
			{
				var	c = result.user_card[i];
				var	selected_list = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where( _c => _c.ucId == c.before.ucId );
				var	card = selected_list.FirstOrDefault();
				// Cards with no stock match, and cards whose cId is one of these two values, take
				// no slot.
				if( (card == null) || (card.cId == 10100000) || (card.cId == 20600000) )	continue;	// ボスは無視（モブキャラは表示する）
				m_lstResultCharaListItemParents[l_index].SetActive(true);
				m_lstResultLoveListItems[l_index].SetupCard( card, c, m_lstCharaImages[i] );	// 01
				m_lstResultLoveListItems[l_index].Open(null);			// 02
				// When the card's love level went up, this plays a jingle and opens an OK dialog.
				// The coroutine does not wait for the dialog to close.
				if( c.after.loveLevel > c.before.loveLevel )
				{
					string	text = string.Empty;
					text += string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_FRIENDLY_NAME),
						m_lstResultLoveListItems[l_index].m_Card.name );
					text += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_MORE_FRIENDLY);
					text += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_SUGGEST_TOWN);
					Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Levelup_love, false/* loop */ );
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK, text, ( ret ) =>
						{
						}
					);
				}
				l_index++;
				Only_broken = false;
			}
			// 余ったリストに空の欄を表示する
			for( int l = l_index; l < m_lstResultLoveListItems.Count; l++ )
			{
				m_lstResultCharaListItemParents[l].SetActive(true);
				m_lstResultLoveListItems[l].SetupNobody();
			}
			// short wait
			yield return new WaitForSeconds(1.0f);
		}
		//--------------
		//報酬表示する
		//--------------
		{
			//--------------
			//獲得物を表示
			//--------------
			System.Action<float> action = (val) =>
			{
				// val runs from 0 to 1 over one second, so each label counts up. For example, a
				// money_reward of 500 shows 250 at val 0.5. The cast to int truncates the value.
				m_cLabelGold.text = string.Empty + (int)Mathf.Lerp( 0, result.money_reward, val );
				m_cLabelSoul.text = string.Empty + (int)Mathf.Lerp( 0, result.soul_reward, val );
				m_cLabelArena.text = string.Empty + (int)Mathf.Lerp( 0, result.arena_point_reward, val );
			};
			m_cDropParent.SetActive(true);
			m_cGold.SetActive(true);
			m_cLabelGold.text = string.Empty + result.money_reward;
			m_cSoul.SetActive(true);
			m_cLabelSoul.text = string.Empty + result.soul_reward;
			m_cArena.SetActive(true);
			m_cLabelArena.text = string.Empty + result.arena_point_reward;
			next_wait = true;
			iTween.ValueTo( this.gameObject, iTween.Hash(
				"name", "gold_soul", "from",0, "to", 1, "time", 1,
				"onupdate", action,
				"oncomplete", func_to_advance_phase ) );
			while( next_wait )
			{
				yield return new WaitForFixedUpdate();
			}
			// After the count-up, the labels are written again with the exact totals.
			m_cLabelGold.text = string.Empty + result.money_reward;
			m_cLabelSoul.text = string.Empty + result.soul_reward;
			m_cLabelArena.text = string.Empty + result.arena_point_reward;
			
			//--------------
			//獲得物用の枠線を表示
			//--------------
			for( int r = 0; r < 3; r++ )
			{
				for( int c = 0; c < 8; c++ )
				{
					var			prefab = Resources.Load("UI/Prefabs/UI_ResultDropItem")as GameObject;
					GameObject	instance = Instantiate(prefab) as GameObject;

					instance.transform.parent = m_cDropItemParent.transform;
					instance.transform.localScale = Vector3.one;
					instance.transform.localPosition = Vector3.down * 80.0f * r + Vector3.right * 80.0f * c;
				}
			}
			
			// The button becomes visible only after every phase has finished.
			m_cButton.SetActive(true);
			yield return null;
		}
	}
#endregion

#region private method
	/// <summary>
	/// Dispatches on the clicked object's name. Names that match neither case are ignored.
	/// </summary>
	private void	OnButton( GameObject obj )
	{
		switch( obj.name )
		{
		case	"Button Player Next":
			{
				// Destroys the parent object of the PvpManager and sets
				// Challenge_List.isEnterPvpFight before switching to the Area scene.
				GameObject.Destroy( Singleton<PvpManager>.I.transform.parent.gameObject );
				Challenge_List.isEnterPvpFight = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);	// リ・挑戦
			}
			break;
		case	"Button (BG)":	// Only broken
			// Releases whatever phase wait is active at that moment.
			next_wait = false;
			break;
		}
	}
#endregion
}
