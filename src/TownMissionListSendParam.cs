/*
 * Request body for the mission list: which page to fetch, and whether to fetch the log instead.
 */
using UnityEngine;
using MiniJSON;
using Network;

/// <summary>
/// タウンミッション、リスト取得のリクエストパラメータ.
/// </summary>
public class TownMissionListSendParam
{
    public int page;
    public bool isLog;
}
