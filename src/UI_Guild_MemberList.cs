/*
 * Shows the player's guild members in a scrolling list backed by a pool of seven reused rows. Open
 * resets the scroll state and creates the pool once. A coroutine then fetches the members, sorts
 * them by position and binds the first rows. LateUpdate watches the list root's height and, at
 * each 160-unit step, RefreshMemberList moves rows from one end of the pool to the other and
 * rebinds them. Clicking a row opens a detail dialog: a transfer reorders the list locally, a
 * forced quit slides the row out and closes the gap, and a normal quit reloads the guild scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public class UI_Guild_MemberList : MonoBehaviour
{
	/// <summary>
	/// Vertical spacing in local units between neighbouring rows, and also the scroll distance that
	/// moves the pool by one row.
	/// </summary>
	private const float ITEM_INTERVAL = 160f;

	/// <summary>
	/// Pool size; member lists of this length or shorter never recycle rows.
	/// </summary>
	private const int MAX_ITEM = 7;

	private const int MAX_ITEM_SHOW = 5;

	[SerializeField]
	private Transform m_ListRoot;

	[SerializeField]
	private UIGrid m_ListGrid;

	[SerializeField]
	private Transform m_DragCollider;

	private UI_Guild_HomePage m_HomePageParent;

	private Action m_OnClose;

	/// <summary>
	/// The player's own entry, matched by user id; it stays null when absent or when no list came
	/// back.
	/// </summary>
	private GuildMemberModel m_MemberMe;

	/// <summary>
	/// Number of rows the pool has been advanced past the top of the member list.
	/// </summary>
	private int m_Offset;

	/// <summary>
	/// List root height at the last refresh, stored as a multiple of ITEM_INTERVAL.
	/// </summary>
	private float m_LastRefreshPos;

	/// <summary>
	/// World position of the drag collider captured on open and restored after refreshes and local
	/// reopens.
	/// </summary>
	private Vector3 m_DragPos;

	private List<GuildMemberModel> m_MemberList = new List<GuildMemberModel>();

	/// <summary>
	/// Pool rows in their on-screen order, top first; recycling rotates the list to keep that
	/// order.
	/// </summary>
	private List<UI_Guild_MemberItem> m_PreLoadItem = new List<UI_Guild_MemberItem>();

	public void Open(UI_Guild_HomePage parent, Action onOpen = null, Action onClose = null)
	{
		m_Offset = 0;
		m_LastRefreshPos = 0f;
		m_HomePageParent = parent;
		m_OnClose = onClose;
		m_ListRoot.localPosition = Vector3.zero;
		m_DragPos = m_DragCollider.position;
		// The pool must exist before the coroutine binds rows, since SetupMemberList indexes into
		// it.
		PreLoadItem();
		m_MemberMe = null;
		StartCoroutine(Open_Impl(onOpen));
	}

	private IEnumerator Open_Impl(Action onOpen)
	{
		GuildMemberList ret = null;
		GuildMemberList.SenderParam param = new GuildMemberList.SenderParam();
		param.guildId = Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId;
		// The callback only stores the response; the code below runs once the request has
		// finished.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine("ajax/guild/listmember", param, delegate(GuildMemberList r)
		{
			ret = r;
		}, string.Empty, 0));
		if ((Error)ret.error != Error.NONE)
		{
			// Any error shows a dialog whose OK switches to the fatal scene.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (Error)ret.error, delegate
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
			});
			yield break;
		}
		m_MemberList = ret.result;
		if (m_MemberList != null)
		{
			m_MemberMe = m_MemberList.Find((GuildMemberModel i) => i.guildInfo.userId == Singleton<GlobalDataManager>.I.m_Player.info.id);
		}
		SetupMemberList();
		CheckSelfGuildInfo();
		if (onOpen != null)
		{
			onOpen();
		}
	}

	/// <summary>
	/// Rebinds the in-memory list without a server request, putting scroll state and row positions
	/// back to their opening values first.
	/// </summary>
	private void ReopenWithoutSync()
	{
		m_Offset = 0;
		m_LastRefreshPos = 0f;
		m_ListRoot.localPosition = Vector3.zero;
		m_DragCollider.position = m_DragPos;
		InitPlaceItem();
		SetupMemberList();
	}

	private void CheckSelfGuildInfo()
	{
		if (m_MemberMe == null)
		{
			return;
		}
		GuildModel.Info selfStatus = Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus;
		bool changed = false;
		// Only a change of position counts; when it differs, the whole cached status is replaced
		// with the server's entry and the home page is notified.
		if (selfStatus.position != m_MemberMe.guildInfo.position)
		{
			Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus = m_MemberMe.guildInfo;
			changed = true;
		}
		if (changed)
		{
			m_HomePageParent.NotifyGuildInfoChanged();
		}
	}

	private void SetupMemberList()
	{
		if (m_MemberList == null || m_MemberList.Count <= 0)
		{
			return;
		}
		// Sorts by descending position, so after a transfer the member at position 1 moves above
		// members at 0.
		m_MemberList.Sort((GuildMemberModel x, GuildMemberModel y) => (x.guildInfo.position > y.guildInfo.position) ? (-1) : ((x.guildInfo.position < y.guildInfo.position) ? 1 : 0));
		// Binds and shows only the first min(count, 7) rows.
		for (int i = 0; i < Mathf.Min(m_MemberList.Count, MAX_ITEM); i++)
		{
			UI_Guild_MemberItem memberItem = m_PreLoadItem[i];
			GuildMemberModel memberInfo = m_MemberList[i];
			memberItem.CreateItem(memberInfo, OnClickItem);
			memberItem.gameObject.SetActive(true);
		}
	}

	private void LateUpdate()
	{
		float y = m_ListRoot.localPosition.y;
		if (y >= m_LastRefreshPos + ITEM_INTERVAL || y <= m_LastRefreshPos - ITEM_INTERVAL)
		{
			float moved = y - m_LastRefreshPos;
			// Example: with the last refresh at 0, offset 0 and the root at y = 350, floor(350 /
			// 160) = 2 gives offset 2 and a new reference height of 320; at y = -200 the sign
			// gives -1.
			int offset = Math.Sign(moved) * Mathf.FloorToInt(Mathf.Abs(moved) / ITEM_INTERVAL) + m_Offset;
			if (offset != m_Offset)
			{
				RefreshMemberList(offset);
				m_LastRefreshPos = offset * ITEM_INTERVAL;
			}
		}
	}

	public void OnButton(GameObject gObj)
	{
		if (!(gObj.name == "Button Back"))
		{
			if (gObj.name == "Button Change View")
			{
				ChangeViewType();
			}
		}
		else if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	private void PreLoadItem()
	{
		// Starts from the current pool size, so reopening creates no extra rows; new rows stay
		// hidden until bound.
		for (int i = m_PreLoadItem.Count; i < MAX_ITEM; i++)
		{
			GameObject itemObject = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Guild/UI_Guild_MemberItem", m_ListGrid.transform);
			itemObject.SetActive(false);
			m_PreLoadItem.Add(itemObject.GetComponent<UI_Guild_MemberItem>());
		}
		InitPlaceItem();
	}

	private void InitPlaceItem()
	{
		for (int i = 0; i < MAX_ITEM; i++)
		{
			UI_Guild_MemberItem memberItem = m_PreLoadItem[i];
			// Rows start from Vector3.one, so row i sits at y = 1 - i * 160 (row 3 at -479) with x
			// at 1.
			Vector3 position = Vector3.one;
			position.y -= i * ITEM_INTERVAL;
			memberItem.transform.localPosition = position;
			memberItem.transform.localScale = Vector3.one;
		}
	}

	private void ChangeViewType()
	{
		for (int i = 0; i < MAX_ITEM; i++)
		{
			UI_Guild_MemberItem memberItem = m_PreLoadItem[i];
			// The bool test skips pool entries whose Unity object has been destroyed.
			if ((bool)memberItem)
			{
				memberItem.ChangeInfoType();
			}
		}
	}

	private void RefreshMemberList(int itemOffset)
	{
		if (m_MemberList == null || m_MemberList.Count <= MAX_ITEM)
		{
			return;
		}
		int count = m_PreLoadItem.Count;
		if (count <= 0)
		{
			return;
		}
		if (itemOffset == m_Offset)
		{
			return;
		}
		// Clamped to 0 through Count - MAX_ITEM + 1, so with 10 members the offset stays within 0
		// to 4.
		int newOffset = Math.Max(0, Mathf.Min(itemOffset, m_MemberList.Count - MAX_ITEM + 1));
		int endIndex = Math.Min(m_MemberList.Count + 1, newOffset + MAX_ITEM);
		if (newOffset == m_Offset)
		{
			return;
		}
		// The shift is taken from the clamped offset, so rows recycled here match newOffset - m_Offset.
		int shift = newOffset - m_Offset;
		if (shift >= 0)
		{
			// Each forward step moves the top row one interval below the current bottom row,
			// appends it, and binds the member at lastIndex - shift.
			if (itemOffset > 1)
			{
				int lastIndex = Math.Max(0, endIndex - 1);
				while (shift > 0)
				{
					UI_Guild_MemberItem row = m_PreLoadItem[0];
					GuildMemberModel memberInfo = m_MemberList[lastIndex - shift];
					m_PreLoadItem.RemoveAt(0);
					Vector3 localPosition = m_PreLoadItem[m_PreLoadItem.Count - 1].transform.localPosition;
					localPosition.y -= ITEM_INTERVAL;
					row.transform.localPosition = localPosition;
					m_PreLoadItem.Add(row);
					row.CreateItem(memberInfo, OnClickItem);
					shift--;
				}
			}
		}
		else if (shift < 0 && m_Offset > 1)
		{
			// Each backward step moves the bottom row one interval above the current top row,
			// inserts it first, and binds the member at prevIndex - (shift + 1).
			int prevIndex = Math.Max(0, newOffset - 1);
			while (shift < 0)
			{
				UI_Guild_MemberItem row = m_PreLoadItem[m_PreLoadItem.Count - 1];
				GuildMemberModel memberInfo = m_MemberList[prevIndex - (shift + 1)];
				m_PreLoadItem.RemoveAt(m_PreLoadItem.Count - 1);
				Vector3 localPosition = m_PreLoadItem[0].transform.localPosition;
				localPosition.y += ITEM_INTERVAL;
				row.transform.localPosition = localPosition;
				m_PreLoadItem.Insert(0, row);
				row.CreateItem(memberInfo, OnClickItem);
				shift++;
			}
		}
		m_DragCollider.position = m_DragPos;
		m_Offset = newOffset;
	}

	public void OnClickItem(UI_Guild_MemberItem item)
	{
		// The two callbacks report the result of a leadership transfer and of a quit.
		m_HomePageParent.OpenMemberDetailDialog(item.m_FriendInfo, UI_Guild_MemberDetail.UseType.Detail, 45, null, delegate(Error error)
		{
			OnTransferComplete(item, error);
		}, delegate(bool force, Error error)
		{
			OnQuitComplete(item, force, error);
		}, null, "0");
	}

	private void OnTransferComplete(UI_Guild_MemberItem item, Error error)
	{
		if (error == Error.NONE)
		{
			// On success the roles swap locally: the target gets position 1 and the player 0, then
			// the list is re-sorted and rebound.
			item.m_MemberInfo.guildInfo.position = 1;
			if (m_MemberMe != null)
			{
				m_MemberMe.guildInfo.position = 0;
			}
			ReopenWithoutSync();
		}
		else if (error == Error.ERR_GUILD_TARGET_NOT_EXIST)
		{
			// A target that no longer exists is removed as if kicked out.
			KickOutMember(item);
		}
	}

	private void OnQuitComplete(UI_Guild_MemberItem item, bool force, Error error)
	{
		if (!force)
		{
			// A normal quit leaves the guild room and reloads the guild scene; a forced one only
			// removes the row.
			Singleton<GameCommunication>.I.LeaveGuildRoom();
			SceneManager.ChangeOutGame(OutGameManager.Scene.Guild);
		}
		else
		{
			KickOutMember(item);
		}
	}

	private void KickOutMember(UI_Guild_MemberItem item)
	{
		// Runs after the slide-out finishes, then removes the member and closes the gap.
		Action oncomplete = delegate
		{
			int rowIndex = m_PreLoadItem.IndexOf(item);
			int memberIndex = m_MemberList.IndexOf(item.m_MemberInfo);
			// When the last member leaves, that member is dropped and the row is hidden.
			if (memberIndex == m_MemberList.Count - 1)
			{
				m_MemberList.RemoveAt(memberIndex);
				item.gameObject.SetActive(false);
			}
			else
			{
				UI_Guild_MemberItem row = null;
				Vector3 localPosition = Vector3.zero;
				// For the last visible row, the row returns to x 0 and is rebound in place to the
				// next member.
				if (rowIndex == GetAvailableItemCount() - 1)
				{
					localPosition = item.transform.localPosition;
					localPosition.x = 0f;
					item.transform.localPosition = localPosition;
					item.CreateItem(m_MemberList[memberIndex + 1], OnClickItem);
					m_MemberList.RemoveAt(memberIndex);
				}
				else
				{
					// Example: rows show members 0 to 6 and member 2 leaves. Rows 3 to 6 move up,
					// memberIndex goes from 2 to 6 and then to 5 after removal, and the recycled
					// row binds m_MemberList[6], formerly member 7.
					for (int i = rowIndex + 1; i < GetAvailableItemCount(); i++)
					{
						row = m_PreLoadItem[i];
						localPosition = row.transform.localPosition;
						localPosition.y += ITEM_INTERVAL;
						row.transform.localPosition = localPosition;
						memberIndex++;
					}
					m_PreLoadItem.RemoveAt(rowIndex);
					m_MemberList.Remove(item.m_MemberInfo);
					memberIndex--;
					// The row goes back after the remaining active rows. localPosition still holds
					// the last shifted row's new position, so the row lands one interval below it
					// with that row's x, which undoes the slide.
					m_PreLoadItem.Insert(GetAvailableItemCount(), item);
					localPosition.y -= ITEM_INTERVAL;
					item.transform.localPosition = localPosition;
					if (memberIndex < m_MemberList.Count - 1)
					{
						item.CreateItem(m_MemberList[memberIndex + 1], OnClickItem);
					}
					else
					{
						item.gameObject.SetActive(false);
					}
				}
			}
		};
		// Slides the row 800 units left in local space over 0.3 seconds before oncomplete runs.
		iTween.MoveTo(item.gameObject, iTween.Hash("x", -800f, "time", 0.3f, "islocal", true, "oncomplete", oncomplete));
	}

	private int GetAvailableItemCount()
	{
		int i;
		// Counts active rows from the top of the pool and stops at the first inactive one.
		for (i = 0; i < m_PreLoadItem.Count && m_PreLoadItem[i].gameObject.active; i++)
		{
		}
		return i;
	}
}
